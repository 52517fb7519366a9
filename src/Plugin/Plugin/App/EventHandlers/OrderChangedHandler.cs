/*
 * Watches order and kitchen-order update notifications and turns cooked dishes into platform
 * reservations. An order updated from another terminal has its id put into the shared cache, and
 * kitchen updates for an order so marked are ignored. For the remaining orders, each item that
 * reaches Processed with a positive cooking time triggers one SetReserve call with the kitchen
 * order number. The item id is then cached for eight hours so that repeated updates do not reserve
 * again. Both subscriptions live in one composite that Dispose releases.
 */
using JetBrains.Annotations;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Plugin.App.EventHandlers
{
	/// <inheritdoc />
	[Precreation]
	public sealed class OrderChangedHandler : IEventsHandler
	{
		private readonly IDisposable _subscription;
		private readonly INotificationService _notificationService;
		private readonly IOperationService _operationService;
		private readonly IReserveManagementService _reserveManagementService;
		private readonly ILogger _logger;
		private readonly IAppCache _appCache;

		/// <inheritdoc />
		[UsedImplicitly]
		public OrderChangedHandler(INotificationService notificationService, IReserveManagementService reserveManagementService, IOperationService operationService, ILogger logger, IAppCache appCache)
		{
			_notificationService = notificationService;
			_reserveManagementService = reserveManagementService;
			_operationService = operationService;
			_logger = logger;
			_appCache = appCache;

			CompositeDisposable disposables = new();

			// наблюдатель за изменением заказов в заведении
			disposables.Add(_notificationService.OrderChanged.Where(args => (args.EventType == EntityEventType.Updated))
											   .Subscribe(args => OnOrderChanged(args)));
			// наблюдатель за приготовлениями блюд.
			disposables.Add(_notificationService.KitchenOrderChanged.Where(args => (args.EventType == EntityEventType.Updated))
																	.Subscribe(args => OnKitchenOrderChanged(args)));
			_subscription = disposables;
		}

		private void OnKitchenOrderChanged(EntityChangedEventArgs<IKitchenOrder> args)
		{
			if(args.Entity is IDeliveryOrder)
			{
				return;
			}

			// The key is the base order id as a string, the same key OnOrderChanged adds. Any
			// cached value, including the empty string stored there, stops processing of the whole
			// kitchen order.
			if(_appCache.TryGetValue<object>(args.Entity.BaseOrderId.ToString(), out _))
			{
				return;
			}

			try
			{
				// A single update may carry several newly processed items, and each one is handled
				// on its own.
				foreach(var orderItem in args.Entity.Items)
				{
					if(orderItem.ProcessingStatus == KitchenOrderItemProcessingStatus.Processed && orderItem.CookingTime.HasValue)
					{
						// A zero or negative cooking time is skipped. The CookedItem key makes
						// each item count once, so a later update that repeats the Processed
						// status is ignored while the entry lives.
						if(orderItem.CookingTime.Value > TimeSpan.Zero && _appCache.TryGetValue<KitchenOrderItemProcessingStatus>(GetKey(orderItem.Id), out _) == false)
						{
							var productName = string.Empty;
							// The branches differ only in what they log: the product name for
							// plain items, the primary component's product for compound items, and
							// the item id otherwise.
							if(orderItem is IKitchenOrderProductItem productItem)
							{
								_logger.Information("Блюдо {ProductName} заказа {OrderNumber}:{OrderId} получило статус приготовлено", productItem.Product.Name, args.Entity.Number, args.Entity.Id);
							}
							else if(orderItem is IKitchenOrderCompoundItem compound)
							{
								_logger.Information("Блюдо {ProductName} заказа {OrderNumber}:{OrderId} получило статус приготовлено", compound.PrimaryComponent.Product.Name, args.Entity.Number, args.Entity.Id);
							}
							else
							{
								_logger.Information("Блюдо {Id} заказа {OrderNumber}:{OrderId} получило статус приготовлено", orderItem.Id, args.Entity.Number, args.Entity.Id);
							}

							// The kitchen order number, as a string, is the reservation key.
							// SetReserve itself rejects an order already waiting in its queue.
							_reserveManagementService.SetReserve(args.Entity.Number.ToString(), productName);
							// The item is recorded only after SetReserve returns. If SetReserve
							// throws, the catch logs the error, the item stays unrecorded, and a
							// later update can try it again.
							_appCache.Add(GetKey(orderItem.Id), orderItem.ProcessingStatus, TimeSpan.FromHours(8));
						}
					}
				}
			}
			catch(Exception ex)
			{
				_logger.Error(ex, ex.Message);
			}
		}

		private void OnOrderChanged(EntityChangedEventArgs<IOrder> args)
		{
			//Костыль от бага в Front (сохраняет предыдущее значение даже если оно другое)
			var currentTerminal = _operationService.GetHostTerminal();
			// Only changes made from a terminal other than the host terminal mark the order. Edits
			// made on this terminal leave kitchen updates active.
			if(args.Entity.LastChangedTerminalId != currentTerminal.Id)
			{
				// GetOrAdd stores the empty string only when the key is absent. An existing mark
				// is kept as it is.
				_appCache.GetOrAdd(args.Entity.Id.ToString(), () => { return string.Empty; });
			}
		}

		/// <summary>
		/// The prefix keeps item entries apart from the bare order-id entries stored in the same
		/// cache.
		/// </summary>
		private string GetKey(Guid itemId) => $"CookedItem-{itemId}";

		/// <inheritdoc />
		public void Dispose()
		{
			// Disposing the composite ends both the order and the kitchen-order subscriptions.
			_subscription.Dispose();
			GC.SuppressFinalize(this);
		}
	}
}
