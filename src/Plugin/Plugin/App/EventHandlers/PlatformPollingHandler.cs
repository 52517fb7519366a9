/*
 * Every three seconds, from its creation until Dispose, polls the issue-area platforms. When
 * automatic detection is enabled in the configuration, it first replaces the detected IP list,
 * then asks the reserve service to clear reserves and refresh them. An exception from a tick is
 * caught and logged, so the next tick still runs.
 */
using JetBrains.Annotations;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Serilog;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Plugin.App.EventHandlers
{
	/// <inheritdoc />
	[Precreation]
	public sealed class PlatformPollingHandler : IEventsHandler
	{
		private readonly IDisposable _subscription;
		private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;
		private readonly IDetectionService _detectionService;
		private readonly IReserveManagementService _reserveManagementService;
		private readonly ILogger _logger;

		/// <inheritdoc />
		[UsedImplicitly]
		public PlatformPollingHandler(BaseConfigurationService<IssueAreaConfig> configurationService, IDetectionService detectionService, IReserveManagementService reserveManagementService, ILogger logger)
		{
			_configurationService = configurationService;
			_detectionService = detectionService;
			_reserveManagementService = reserveManagementService;
			_logger = logger;

			// опрос платформ: снятие резервов с забранных заказов и выдача заказов из очереди
			_subscription = Observable.Interval(TimeSpan.FromSeconds(3)).Subscribe(_ => OnTick());
		}

		private void OnTick()
		{
			try
			{
				var config = _configurationService.Get();
				if(config.AutoIpsEnabled)
				{
					// Blocks the tick until the detection scan of every local /24 network has
					// finished, then sets the list on the configuration object returned by Get;
					// the configuration file is not rewritten here.
					config.AutoIps = _detectionService.GetPlatformIPList().Select(ip => ip.ToString()).ToList();
				}

				_reserveManagementService.ClearReserves();
				_reserveManagementService.RefreshReserves();
			}
			catch(Exception ex)
			{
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
