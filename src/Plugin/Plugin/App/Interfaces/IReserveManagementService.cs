namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис управления резервированием
    /// </summary>
    public interface IReserveManagementService
    {
        /// <summary>
        /// Обновляет резерв
        /// </summary>
        void RefreshReserves();
        /// <summary>
        /// Отменяет резервы
        /// </summary>
        void ClearReserves();
        /// <summary>
        /// Резервирует заказ по его номеру
        /// </summary>
        void SetReserve(string orderNumber, string text);
    }
}
