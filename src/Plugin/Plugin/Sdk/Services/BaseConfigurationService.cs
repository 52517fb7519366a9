using LazyCache;
using Resto.Front.Api;
using Serilog;
using System.IO;
using System.Xml.Serialization;

namespace Plugin.Sdk.Services
{
	/// <summary>
	/// Конфигурация плагина в XML-файле из папки конфигураций iikoFront
	/// </summary>
	public abstract class BaseConfigurationService<T> where T : class
	{
		private readonly IPluginIntegrationService _integrationService;
		private readonly IAppCache _appCache;
		private readonly ILogger _logger;

		protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
		{
			_integrationService = integrationService;
			_appCache = appCache;
			_logger = logger;
		}

		/// <summary>
		/// Файл, который читается, если нет файла ConfigFileName
		/// </summary>
		protected abstract string BaseConfigFileName { get; }
		/// <summary>
		/// Файл конфигурации
		/// </summary>
		protected abstract string ConfigFileName { get; }
		/// <summary>
		/// Конфигурация, если нет ни одного файла
		/// </summary>
		protected abstract T? GetDefaultConfig();

		/// <summary>
		/// Конфигурация из кэша, иначе из ConfigFileName, BaseConfigFileName или по умолчанию
		/// </summary>
		public T Get() => _appCache.GetOrAdd(GetPath(ConfigFileName), Load);

		/// <summary>
		/// Сохраняет конфигурацию в ConfigFileName и обновляет кэш
		/// </summary>
		public void Save(T config)
		{
			var path = GetPath(ConfigFileName);
			using(var stream = File.Create(path))
			{
				new XmlSerializer(typeof(T)).Serialize(stream, config);
			}

			_appCache.Add(path, config);
			_logger.Information("Конфигурация сохранена в {Path}", path);
		}

		private T Load()
		{
			foreach(var path in new[] { GetPath(ConfigFileName), GetPath(BaseConfigFileName) })
			{
				if(File.Exists(path))
				{
					_logger.Information("Конфигурация загружена из {Path}", path);
					using var stream = File.OpenRead(path);
					return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
				}
			}

			_logger.Information("Файл конфигурации не найден, используется конфигурация по умолчанию");
			return GetDefaultConfig()!;
		}

		private string GetPath(string fileName) => Path.Combine(_integrationService.GetConfigsDirectoryPath(), fileName);
	}
}
