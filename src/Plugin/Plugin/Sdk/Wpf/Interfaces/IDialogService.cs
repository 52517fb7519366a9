using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using System.Windows;

namespace Plugin.Sdk.Wpf.Interfaces
{
	/// <summary>
	/// Сервис окон плагина
	/// </summary>
	public interface IDialogService
	{
		/// <summary>
		/// Показывает модально на экране screen окно модели представления TViewModel, созданной с параметрами parameters
		/// </summary>
		void ShowDialog<TViewModel>(ProcessAttachingType attachingType, Rect screen, params Parameter[] parameters) where TViewModel : class;
		/// <summary>
		/// Показывает уведомление с одной кнопкой
		/// </summary>
		void ShowNotification(string title, string message, string buttonText);
	}
}
