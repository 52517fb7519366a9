/*
 * Code-behind for the configuration window: its buttons forward to the view model placed in
 * DataContext, and saving closes the window with a true dialog result.
 */
using Plugin.App.Wpf.ViewModels;
using System.Windows;

namespace Plugin.App.Wpf.Views
{
	/// <summary>
	/// Окно конфигурации плагина зон выдачи
	/// </summary>
	public partial class IssueAreaConfiguratorView : Window
	{
		public IssueAreaConfiguratorView()
		{
			InitializeComponent();
		}

		private IssueAreaConfiguratorViewModel ViewModel => (IssueAreaConfiguratorViewModel)DataContext;

		private void OnAdd(object sender, RoutedEventArgs e) => ViewModel.AddManualIp();

		/// <summary>
		/// Each remove button carries its IP address in Tag.
		/// </summary>
		private void OnRemove(object sender, RoutedEventArgs e) => ViewModel.RemoveManualIp((string)((FrameworkElement)sender).Tag);

		private void OnSave(object sender, RoutedEventArgs e)
		{
			ViewModel.Save();
			DialogResult = true;
		}
	}
}
