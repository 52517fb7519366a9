using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services
{
    /// <summary>
    /// Сервис ресурсов плагина зон выдачи
    /// </summary>
    public class IssueAreaResourceService : ResourceService
    {
        /// <summary>
        /// Resources load once at construction. This plugin always reports the light theme.
        /// </summary>
        public IssueAreaResourceService()
        {
            Load();
        }

        /// <inheritdoc />
        protected override bool IsDarkTheme => false;
    }
}
