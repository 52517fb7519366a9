// Stand-in for iikoFront, the host program: it fills PluginContext with its own small services (one terminal,
// its users and PINs, the plug-ins menu, the keyboard, the kitchen), creates the plug-in as iikoFront does,
// and turns typed commands into the host's events.
using Plugin.App;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace FrontHost
{
	/// <summary>
	/// iikoFront с одним терминалом: FrontHost &lt;папка конфигураций&gt; [пин[:admin]]...
	/// </summary>
	public sealed class Host : IOperationService, INotificationService, IPluginIntegrationService, IViewManager, IReceiptPrinter, ITerminal, IDisposable
	{
		private readonly string _configsDirectory;
		private readonly Dictionary<string, bool> _administratorByPin;
		private readonly TextReader _input;
		private readonly Subject<EntityChangedEventArgs<IOrder>> _orderChanged = new();
		private readonly Subject<EntityChangedEventArgs<IKitchenOrder>> _kitchenOrderChanged = new();
		private readonly Dictionary<int, Guid> _orderIds = new();
		private readonly Dictionary<string, Action<(IViewManager, IReceiptPrinter)>> _pluginsMenu = new();
		private readonly IFrontPlugin _plugin;

		public Host(string configsDirectory, IEnumerable<string> users, TextReader input)
		{
			_configsDirectory = configsDirectory;
			_administratorByPin = users.ToDictionary(user => user.Split(':')[0], user => user.EndsWith(":admin"));
			_input = input;
			PluginContext.Operations = this;
			PluginContext.Notifications = this;
			PluginContext.Integration = this;
			_plugin = new IssueAreaPlugin();
		}

		public Guid Id { get; } = Guid.NewGuid();
		public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => _orderChanged;
		public IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged => _kitchenOrderChanged;

		public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback)
		{
			_pluginsMenu.Add(caption, callback);
			return Disposable.Create(() => _pluginsMenu.Remove(caption));
		}

		public ITerminal GetHostTerminal() => this;
		public bool IsAdministrator(string pin) => _administratorByPin.TryGetValue(pin, out var administrator) && administrator;
		public string GetConfigsDirectoryPath() => _configsDirectory;

		/// <summary>
		/// isPassword is ignored in this stub: the title is printed and the next input line is
		/// returned as typed, or null when input runs out, whereas iikoFront's keyboard hides a
		/// password as it is entered.
		/// </summary>
		public string? ShowKeyboard(string title, bool isPassword = false)
		{
			Console.WriteLine(title);
			return _input.ReadLine();
		}

		/// <summary>
		/// Выполняет команду; false для quit
		/// </summary>
		public bool Execute(string command)
		{
			var words = command.Split(' ');
			var number = words.Length > 1 && int.TryParse(words[1], out var parsed) ? parsed : 0;
			switch(words[0])
			{
				case "cooked":
					_kitchenOrderChanged.OnNext(new(EntityEventType.Updated, new KitchenOrder { BaseOrderId = GetOrderId(number), Number = number, Items = new[] { new Dish() } }));
					break;
				case "changed":
					_orderChanged.OnNext(new(EntityEventType.Updated, new Order { Id = GetOrderId(number), LastChangedTerminalId = Guid.NewGuid() }));
					break;
				case "menu":
					foreach(var button in _pluginsMenu.Values.ToList())
					{
						button((this, this));
					}
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("Команды: cooked <номер заказа>, changed <номер заказа>, menu, quit");
					break;
			}

			return true;
		}

		public void Dispose() => _plugin.Dispose();

		public static void Main(string[] args)
		{
			using var host = new Host(args[0], args.Skip(1), Console.In);
			string? command;
			while((command = Console.ReadLine()) is not null && host.Execute(command))
			{
			}
		}

		private Guid GetOrderId(int number)
		{
			if(!_orderIds.TryGetValue(number, out var id))
			{
				_orderIds[number] = id = Guid.NewGuid();
			}

			return id;
		}
	}

	/// <summary>
	/// Заказ, последним изменённый на другом терминале
	/// </summary>
	internal sealed class Order : IOrder
	{
		public Guid Id { get; set; }
		public Guid LastChangedTerminalId { get; set; }
	}

	/// <summary>
	/// Кухонный заказ с новым приготовленным блюдом
	/// </summary>
	internal sealed class KitchenOrder : IKitchenOrder
	{
		public Guid Id { get; } = Guid.NewGuid();
		public Guid BaseOrderId { get; set; }
		public int Number { get; set; }
		public IReadOnlyList<IKitchenOrderItem> Items { get; set; } = Array.Empty<IKitchenOrderItem>();
	}

	internal sealed class Dish : IKitchenOrderProductItem, IProduct
	{
		public Guid Id { get; } = Guid.NewGuid();
		public KitchenOrderItemProcessingStatus ProcessingStatus => KitchenOrderItemProcessingStatus.Processed;
		public TimeSpan? CookingTime => TimeSpan.FromMinutes(5);
		public IProduct Product => this;
		public string Name => "Блюдо";
	}
}
