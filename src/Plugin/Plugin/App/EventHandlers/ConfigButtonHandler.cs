/*
 * Adds a button to the host's plugins menu that opens the issue-area configuration window, and
 * keeps that button registered until the handler is disposed. When the button is pressed, the
 * callback hands the view manager from its argument tuple to the view service. Any exception from
 * the dialog is logged and not rethrown.
 */
using JetBrains.Annotations;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive.Disposables;

namespace Plugin.App.EventHandlers
{
	/// <inheritdoc />
	[Precreation]
	public sealed class ConfigButtonHandler : IEventsHandler
	{
		private readonly IDisposable _subscription;
		private readonly IOperationService _operations;
		private readonly ILogger _logger;
		private readonly IViewService _viewService;

		/// <inheritdoc />
		[UsedImplicitly]
		public ConfigButtonHandler(IOperationService operations, ILogger logger, IViewService viewService)
		{
			_operations = operations;
			_logger = logger;
			_viewService = viewService;

			// The menu registration returns an IDisposable. It is kept in a composite so that
			// Dispose can remove the button again.
			CompositeDisposable disposables = new();
			disposables.Add(_operations.AddButtonToPluginsMenu("Конфигурация плагина зон выдачи", OpenConfigurator));

			_subscription = disposables;
		}

		/// <summary>
		/// The callback receives a view manager and a receipt printer. Only the first item, the
		/// view manager, is used.
		/// </summary>
		private void OpenConfigurator((IViewManager, IReceiptPrinter) arg)
		{
			try
			{
				_viewService.ShowIssueAreaConfiguration(arg.Item1);
			}
			catch(Exception ex)
			{
				// Swallowing the exception after logging it keeps a failing dialog from
				// propagating into the host's menu handling.
				_logger.Error(ex, ex.Message);
			}
		}

		/// <inheritdoc />
		public void Dispose()
		{
			_subscription.Dispose();
			GC.SuppressFinalize(this);
		}
	}
}
