using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.Sdk.Wpf.Extensions
{
	public static class ViewManagerExtension
	{
		/// <summary>
		/// Запрашивает пин-код; true только для пин-кода администратора
		/// </summary>
		public static bool CheckAdminPermission(this IViewManager viewManager)
		{
			var pin = viewManager.ShowKeyboard("Введите пин-код администратора", true);
			return !string.IsNullOrEmpty(pin) && PluginContext.Operations.IsAdministrator(pin!);
		}
	}
}
