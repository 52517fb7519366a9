/*
 * Opens plugin windows and notifications as modal dialogs on a fresh STA thread while the calling
 * thread waits. ShowDialog resolves the view model from the scope and finds the window type by
 * name. Both kinds of window copy the theme resources from ResourceService before they are shown.
 */
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using Serilog;
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Plugin.Sdk.Wpf.Services
{
	/// <inheritdoc />
	public sealed class DialogService : IDialogService
	{
		private readonly ILifetimeScope _scope;
		private readonly ILogger _logger;

		public DialogService(ILifetimeScope scope, ILogger logger)
		{
			_scope = scope;
			_logger = logger;
		}

		/// <inheritdoc />
		public void ShowDialog<TViewModel>(ProcessAttachingType attachingType, Rect screen, params Parameter[] parameters) where TViewModel : class
		{
			_logger.Information("Открывается окно {ViewModel} ({AttachingType})", typeof(TViewModel).Name, attachingType);
			var viewModel = _scope.Resolve<TViewModel>(parameters);
			// Replace changes every "ViewModel" in the full name, so
			// Plugin.App.Wpf.ViewModels.IssueAreaConfiguratorViewModel maps to
			// Plugin.App.Wpf.Views.IssueAreaConfiguratorView; passing true makes a missing type
			// throw here.
			var viewType = typeof(TViewModel).Assembly.GetType(typeof(TViewModel).FullName!.Replace("ViewModel", "View"), true);
			RunOnUiThread(() => ShowWindow(viewType, viewModel, screen));
		}

		/// <inheritdoc />
		public void ShowNotification(string title, string message, string buttonText)
		{
			_logger.Information("Уведомление {Title}: {Message}", title, message);
			RunOnUiThread(() => ShowNotificationWindow(title, message, buttonText));
		}

		private void ShowWindow(Type viewType, object viewModel, Rect screen)
		{
			var window = (Window)Activator.CreateInstance(viewType);
			AddResources(window);
			window.DataContext = viewModel;
			// Manual placement makes the window cover exactly the given rectangle.
			window.WindowStartupLocation = WindowStartupLocation.Manual;
			window.Left = screen.Left;
			window.Top = screen.Top;
			window.Width = screen.Width;
			window.Height = screen.Height;
			// ShowDialog blocks until the window closes, which keeps this thread, and therefore
			// the caller, waiting.
			window.ShowDialog();
		}

		private void ShowNotificationWindow(string title, string message, string buttonText)
		{
			var button = new Button { Content = buttonText, IsCancel = true, Padding = new Thickness(20, 10, 20, 10) };
			var panel = new StackPanel { Margin = new Thickness(20) };
			panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 20) });
			panel.Children.Add(button);
			var window = new Window { Title = title, Content = panel, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
			AddResources(window);
			// Resource references resolve against the keys just added, so the window takes the
			// theme brushes.
			window.SetResourceReference(Control.BackgroundProperty, "BackgroundBrush");
			window.SetResourceReference(Control.ForegroundProperty, "ForegroundBrush");
			window.ShowDialog();
		}

		private void AddResources(Window window)
		{
			foreach(var resource in _scope.Resolve<ResourceService>().Resources)
			{
				window.Resources[resource.Key] = resource.Value;
			}
		}

		/// <summary>
		/// Выполняет действие в собственном STA-потоке и ждёт его; ошибка потока передаётся вызывающему
		/// </summary>
		private static void RunOnUiThread(Action action)
		{
			Exception? error = null;
			var thread = new Thread(() =>
			{
				try
				{
					action();
				}
				catch(Exception ex)
				{
					error = ex;
				}
			});
			// WPF windows need an STA thread, and each call gets a thread of its own.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if(error is not null)
			{
				// Rethrowing through ExceptionDispatchInfo keeps the stack trace that the
				// exception had on the window thread.
				ExceptionDispatchInfo.Capture(error).Throw();
			}
		}
	}
}
