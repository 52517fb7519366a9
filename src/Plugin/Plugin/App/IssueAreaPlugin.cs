/*
 * Builds the plugin's Autofac container when the host creates the plugin, and disposes it when the
 * plugin is disposed. It registers a file logger in the configs directory, a cache, the host
 * services and the platform client first. Then it registers each type it could load from the
 * assembly, and [Precreation] types become singletons that are created as soon as the container is
 * built.
 */
using Autofac;
using Client.IssueArea;
using LazyCache;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.App.Services.Configs;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Services;
using Resto.Front.Api;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Plugin.App
{
	/// <summary>
	/// Плагин зон выдачи заказов, его создаёт iikoFront
	/// </summary>
	public sealed class IssueAreaPlugin : IFrontPlugin
	{
		private readonly IContainer _container;

		public IssueAreaPlugin()
		{
			var logger = new LoggerConfiguration()
				.WriteTo.File(Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), "issue_area.log"))
				.CreateLogger();
			Type[] types;
			try
			{
				types = typeof(IssueAreaPlugin).Assembly.GetTypes();
			}
			catch(ReflectionTypeLoadException ex)
			{
				// без WPF (под Mono) окна плагина не загружаются, остальные типы регистрируются
				types = ex.Types.Where(type => type is not null).ToArray();
			}

			var builder = new ContainerBuilder();
			builder.RegisterInstance(logger).As<ILogger>();
			builder.RegisterInstance(new CachingService()).As<IAppCache>();
			builder.RegisterInstance(PluginContext.Operations);
			builder.RegisterInstance(PluginContext.Notifications);
			builder.RegisterInstance(PluginContext.Integration);
			builder.RegisterType<PlatformClient>().AsImplementedInterfaces().SingleInstance();
			builder.RegisterType<IssueAreaConfigurationService>().As<BaseConfigurationService<IssueAreaConfig>>();
			builder.RegisterType<IssueAreaResourceService>().As<ResourceService>().SingleInstance();
			// Types without [Precreation] get a new instance on each resolve, both as themselves
			// and as their interfaces.
			builder.RegisterTypes(types)
				.Where(type => !type.IsDefined(typeof(PrecreationAttribute), false))
				.AsSelf()
				.AsImplementedInterfaces();
			// обработчики [Precreation] создаются при запуске
			builder.RegisterTypes(types)
				.Where(type => type.IsDefined(typeof(PrecreationAttribute), false))
				.SingleInstance()
				.AutoActivate();
			// Building activates the [Precreation] types, so their constructors run here, before
			// the start message is logged.
			_container = builder.Build();
			logger.Information("Плагин зон выдачи запущен");
		}

		/// <inheritdoc />
		public void Dispose()
		{
			// Disposing the container also disposes the disposable instances it owns, the logger
			// included.
			_container.Dispose();
		}
	}
}
