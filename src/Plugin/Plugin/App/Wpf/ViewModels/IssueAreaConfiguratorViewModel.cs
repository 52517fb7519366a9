using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Plugin.App.Wpf.ViewModels
{
	/// <summary>
	/// Модель окна конфигурации плагина зон выдачи
	/// </summary>
	public sealed class IssueAreaConfiguratorViewModel
	{
		private readonly IViewManager _viewManager;
		private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;

		public IssueAreaConfiguratorViewModel(IViewManager viewManager, BaseConfigurationService<IssueAreaConfig> configurationService)
		{
			_viewManager = viewManager;
			_configurationService = configurationService;
			var config = configurationService.Get();
			AutoIpsEnabled = config.AutoIpsEnabled;
			AutoIps = config.AutoIps?.ToList() ?? new List<string>();
			ManualIps = new ObservableCollection<string>(config.ManualIps ?? new List<string>());
		}

		/// <summary>
		/// Находить ли платформы в сети
		/// </summary>
		public bool AutoIpsEnabled { get; set; }

		/// <summary>
		/// Найденные в сети платформы
		/// </summary>
		public List<string> AutoIps { get; }

		/// <summary>
		/// Платформы, введённые вручную
		/// </summary>
		public ObservableCollection<string> ManualIps { get; }

		/// <summary>
		/// Добавляет IP, введённый на клавиатуре iikoFront; пустой ввод ничего не добавляет
		/// </summary>
		public void AddManualIp()
		{
			var ip = _viewManager.ShowKeyboard("Введите IP адрес платформы");
			if(!string.IsNullOrWhiteSpace(ip))
			{
				ManualIps.Add(ip!);
			}
		}

		public void RemoveManualIp(string ip) => ManualIps.Remove(ip);

		/// <summary>
		/// Сохраняет конфигурацию
		/// </summary>
		public void Save()
		{
			_configurationService.Save(new IssueAreaConfig
			{
				AutoIpsEnabled = AutoIpsEnabled,
				ManualIps = ManualIps.ToList(),
				AutoIps = AutoIps
			});
		}
	}
}
