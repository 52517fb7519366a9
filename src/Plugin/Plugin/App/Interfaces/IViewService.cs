using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Opens plugin UI through the front's view manager, which the plugins-menu button supplies.
    /// </summary>
    public interface IViewService
    {
        /// <summary>
        /// Отображает окно конфигурации плагина зон выдачи заказов
        /// </summary>
        void ShowIssueAreaConfiguration(IViewManager viewManager);
    }
}
