using System.Windows;

namespace Plugin.Sdk.Wpf.Helpers
{
	public static class ScreenHelper
	{
		/// <summary>
		/// Рабочая область основного экрана
		/// </summary>
		public static Rect GetPrimaryScreen() => SystemParameters.WorkArea;
	}
}
