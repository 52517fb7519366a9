// Stand-in for iikoFront's API assembly Resto.Front.Api: only the types and members that the plug-in calls,
// implemented by the stand-in host stubs/FrontHost.
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;

namespace Resto.Front.Api
{
	/// <summary>
	/// Плагин, который создаёт iikoFront
	/// </summary>
	public interface IFrontPlugin : IDisposable
	{
	}

	/// <summary>
	/// Сервисы iikoFront, заполняются хостом до создания плагина
	/// </summary>
	public static class PluginContext
	{
		public static IOperationService Operations { get; set; } = null!;
		public static INotificationService Notifications { get; set; } = null!;
		public static IPluginIntegrationService Integration { get; set; } = null!;
	}

	public interface IOperationService
	{
		/// <summary>
		/// Добавляет кнопку в меню плагинов; Dispose убирает её
		/// </summary>
		IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback);
		ITerminal GetHostTerminal();
		/// <summary>
		/// Принадлежит ли пин-код пользователю с правами администратора
		/// </summary>
		bool IsAdministrator(string pin);
	}

	public interface ITerminal
	{
		Guid Id { get; }
	}

	public interface INotificationService
	{
		IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
		IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged { get; }
	}

	public interface IPluginIntegrationService
	{
		string GetConfigsDirectoryPath();
	}
}

namespace Resto.Front.Api.UI
{
	public interface IViewManager
	{
		/// <summary>
		/// Показывает клавиатуру iikoFront; null, если ввод отменён
		/// </summary>
		string? ShowKeyboard(string title, bool isPassword = false);
	}

	public interface IReceiptPrinter
	{
	}
}

namespace Resto.Front.Api.Data.Common
{
	public enum EntityEventType
	{
		Updated
	}

	public sealed class EntityChangedEventArgs<T>
	{
		public EntityChangedEventArgs(EntityEventType eventType, T entity)
		{
			EventType = eventType;
			Entity = entity;
		}

		public EntityEventType EventType { get; }
		public T Entity { get; }
	}
}

namespace Resto.Front.Api.Data.Orders
{
	public interface IOrder
	{
		Guid Id { get; }
		Guid LastChangedTerminalId { get; }
	}

	public interface IDeliveryOrder : IOrder
	{
	}
}

namespace Resto.Front.Api.Data.Kitchen
{
	public enum KitchenOrderItemProcessingStatus
	{
		Processed
	}

	public interface IKitchenOrder
	{
		Guid Id { get; }
		Guid BaseOrderId { get; }
		int Number { get; }
		IReadOnlyList<IKitchenOrderItem> Items { get; }
	}

	public interface IKitchenOrderItem
	{
		Guid Id { get; }
		KitchenOrderItemProcessingStatus ProcessingStatus { get; }
		TimeSpan? CookingTime { get; }
	}

	public interface IProduct
	{
		string Name { get; }
	}

	public interface IKitchenOrderProductItem : IKitchenOrderItem
	{
		IProduct Product { get; }
	}

	public interface IKitchenOrderCompoundItemComponent
	{
		IProduct Product { get; }
	}

	public interface IKitchenOrderCompoundItem : IKitchenOrderItem
	{
		IKitchenOrderCompoundItemComponent PrimaryComponent { get; }
	}
}
