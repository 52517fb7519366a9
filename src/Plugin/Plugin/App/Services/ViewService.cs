/*
 * Opens the issue-area configuration dialog for users who pass the view manager's admin check.
 * Everyone else sees a notification that an administrator PIN is needed.
 */
using Autofac;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Interfaces;
using Resto.Front.Api.UI;
using System.Windows;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public class ViewService : IViewService
    {
        private readonly IDialogService _dialogService;
        /// <inheritdoc />
        public ViewService(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        /// <inheritdoc />
        public void ShowIssueAreaConfiguration(IViewManager viewManager)
        {
            if(viewManager.CheckAdminPermission())
            {
                // The view manager is passed as a named parameter "viewManager", so the view
                // model's constructor parameter must carry that exact name. The dialog opens on
                // the primary screen in the UI attach mode.
                _dialogService.ShowDialog<IssueAreaConfiguratorViewModel>(
                    ProcessAttachingType.UI,
                    ScreenHelper.GetPrimaryScreen(),
                    new NamedParameter("viewManager", viewManager));
            }
            else
            {
                // No dialog is opened here. The notification only tells the user an admin PIN is
                // needed and offers a way back.
                _dialogService.ShowNotification("Ошибка", "Для сохранения данных необходимо использовать пин код пользователя с правами администратора.", "Назад");
            }
        }
    }
}
