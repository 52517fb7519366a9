namespace Plugin.App.Models
{
    /// <summary>
    /// Информация об отложенном заказе
    /// </summary>
    public class PlatformContent
    {
        /// <summary>
        /// The reservation queue sets only OrderNumber and Text.
        /// </summary>
        public string OrderNumber { get; set; }
        public string Text { get; set; }
        public int Color { get; set; }
        public int Effect { get; set; }
    }
}
