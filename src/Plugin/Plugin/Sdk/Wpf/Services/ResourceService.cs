using System.Collections.Generic;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Services
{
	/// <summary>
	/// Ресурсы темы для окон плагина
	/// </summary>
	public abstract class ResourceService
	{
		/// <summary>
		/// Ресурсы по ключам, которые используют окна
		/// </summary>
		public Dictionary<string, object> Resources { get; } = new();

		/// <summary>
		/// Тёмная ли тема
		/// </summary>
		protected abstract bool IsDarkTheme { get; }

		/// <summary>
		/// Загружает ресурсы темы
		/// </summary>
		protected void Load()
		{
			Resources["BackgroundBrush"] = IsDarkTheme ? Brushes.Black : Brushes.White;
			Resources["ForegroundBrush"] = IsDarkTheme ? Brushes.White : Brushes.Black;
			Resources["AccentBrush"] = Brushes.SteelBlue;
		}
	}
}
