/*
 * Places ready orders onto issue platforms addressed by IP. SetReserve puts an order on a free
 * platform or appends it to a queue. RefreshReserves moves the head of the queue onto a free
 * platform. ClearReserves releases platforms whose order was collected, detected when a platform's
 * LastActivation differs from the value recorded when the order was placed. The queue and the
 * activation map are static, so all instances share them. SetReserve and RefreshReserves serialize
 * on the queue lock.
 */
using Client.IssueArea.Enums;
using Client.IssueArea.Models;
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public sealed class ReserveManagementService : IReserveManagementService
    {
        private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;
        private readonly ICommunicationService _communicationService;
        private readonly ILogger _logger;

        /// <summary>
        /// Количество проходов цикла, в которых не удалось получить IP адреса
        /// </summary>
        private int noConnectionCounter;

        /// <summary>
        /// A FIFO of orders waiting for a free platform. The queue also serves as the lock object.
        /// </summary>
        private static readonly Queue<PlatformContent> _queue = new();
        /// <summary>
        /// The LastActivation value read from each platform just before the last order was written
        /// to it. It is the baseline ClearReserves compares against.
        /// </summary>
        private static readonly Dictionary<IPAddress, DateTime> _lastActivationTimes = new();

        public ReserveManagementService(BaseConfigurationService<IssueAreaConfig> configurationService,
                                        ICommunicationService communicationService,
                                        ILogger logger)
        {
            _configurationService = configurationService;
            _communicationService = communicationService;
            _logger = logger;
            noConnectionCounter = 0;
        }

        /// <inheritdoc />
        public void SetReserve(string orderNumber, string text)
        {
            // The lock keeps SetReserve and RefreshReserves from interleaving on the queue and the
            // activation map.
            lock(_queue)
            {
                if(_queue.Any(x => x.OrderNumber == orderNumber))
                {
                    _logger.Information("Заказ {OrderNumber} уже находится в очереди", orderNumber);
                    return;
                }

                // The configuration is read on every call, so IP list changes take effect on the
                // next reservation.
                var ips = _configurationService.Get().GetParsedIps(); 
                if(!ips.Any())
                {
                    _logger.Information("Не найдено доступных платформ, заказ {OrderNumber} пропущен", orderNumber);
                    return;
                }

                IPAddress? platformToSet = null;
                PlatformResponse? platformResponse = null;

                // The scan keeps the first free platform as a candidate but goes on looking for a
                // platform already holding this order. For example, with A free and B holding this
                // order, Occupied and with a changed activation, B is chosen. If B's activation is
                // unchanged, the method returns without writing.
                foreach(var ip in ips)
                {
                    var info = _communicationService.GetPlatformInfo(ip);
                    if(info is null)
                    {
                        continue;
                    }
                    else if(info.OrderNumber == orderNumber)
                    {
                        // An occupied platform holding this order whose activation has moved since
                        // it was recorded gets the order written again. Any other platform holding
                        // this order means it is already placed.
                        if(info.State == PlatformState.Occupied && 
                           info.LastActivation != _lastActivationTimes[ip])
                        {
                            platformToSet = ip;
                            platformResponse = info;
                            break;
                        }
                        else
                        {
                            _logger.Information("Заказ {OrderNumber} уже лежит на платформе", orderNumber);
                            return;
                        }   
                    }
                    else if(info.OrderNumber == string.Empty && platformToSet is null)
                    {
                        platformToSet = ip;
                        platformResponse = info;
                    }   
                }

                // Both a failed write and the absence of a free platform lead to queueing.
                if(platformToSet is not null)
                {
                    var res = _communicationService.SetPlatformInfo(platformToSet, orderNumber, text);
                    if(res is true)
                    {
                        // The stored activation is the one read before the write. platformResponse
                        // is assigned together with platformToSet, so it is set here.
                        _lastActivationTimes.Update(platformToSet, platformResponse!.LastActivation);
                        _logger.Information("Платформа {IP} зарезервирована заказом {OrderNumber}.", platformToSet, orderNumber);
                    }
                    else
                    {
                        _queue.Enqueue(new PlatformContent()
                        {
                            OrderNumber = orderNumber,
                            Text = text
                        });
                        _logger.Information("Заказ {OrderNumber} помещен в очередь", orderNumber);
                    }
                }
                else
                {
                    _queue.Enqueue(new PlatformContent()
                    {
                        OrderNumber = orderNumber,
                        Text = text
                    });
                    _logger.Information("Заказ {OrderNumber} помещен в очередь", orderNumber);
                }
            }
        }

        /// <inheritdoc />
        public void RefreshReserves()
        {
            lock(_queue)
            {
                if(!_queue.Any())
                {
                    return;
                }

                var ips = _configurationService.Get().GetParsedIps();
                if(ips is null || ips.Any() is false)
                {
                    _logger.Error("Установка резерва пропущена, т.к. в конфиге нет доступных IP адресов");
                    return;
                }

                // The loop stops after the first free platform whether or not the write succeeds,
                // so each call places at most one order. With a queue of orders 5 and 7 and two
                // free platforms, one call places 5 and the next call places 7.
                foreach(var ip in ips)
                {
                    var info = _communicationService.GetPlatformInfo(ip, true);
                    if(info is not null && info.OrderNumber == string.Empty)
                    {
                        // The item is peeked and dequeued only on success, so a failed write keeps
                        // the order at the head of the queue.
                        var item = _queue.Peek();
                        var res = _communicationService.SetPlatformInfo(ip, item.OrderNumber, item.Text);
                        if(res is true)
                        {
                            _lastActivationTimes.Update(ip, info.LastActivation);
                            _queue.Dequeue();
                            _logger.Information("Платформа {IP} зарезервирована заказом {OrderNumber}. Заказ удален из очереди", ip, item.OrderNumber);
                        }
                        else
                        {
                            _logger.Warning("Платформу {IP} не удалось зарезервировать заказом {OrderNumber}", ip, item.OrderNumber);
                        }
                        break;
                    }
                }
            }
        }

        /// <inheritdoc />
        public void ClearReserves()
        {
            List<IPAddress> ips = _configurationService.Get().GetParsedIps();
            if(!ips.Any())
            {
                // The counter tracks consecutive calls that found no IPs.
                noConnectionCounter += 1;

                //if we get ips list empty and we have something in queue more than n-threshold 
                //it means that we dont have any available platform to debit even if there are bound orders
                if(noConnectionCounter >= 30)
                {
                    if(_queue.Any())
                    {
                        _queue.Clear();
                        _logger.Information("Очередь очищена, т.к. за продолжительное время не удалось найти доступные для связи платфомры");
                    }

                    // Holding the counter at 29 means every further empty call reaches 30 again
                    // and clears any newly queued orders. For example, after 30 empty calls the
                    // queue is cleared, and call 31 clears again. One call with IPs resets the
                    // counter to 0.
                    noConnectionCounter = 29;
                }

                return;
            }
            noConnectionCounter = 0;

            ips.ForEach(ip =>
            {
                var info = _communicationService.GetPlatformInfo(ip);
                if(info is null)
                {
                    return;
                }

                // if we dont have any processed order from platform, then take current Activation field for further detection
                if(_lastActivationTimes.ContainsKey(ip) is false)
                {
                    // The first time a platform is seen, it is cleared unconditionally and its
                    // current activation becomes the baseline. So any order left on it from before
                    // is removed.
                    _communicationService.ClearPlatform(ip);
                    _lastActivationTimes.Update(ip, info.LastActivation);
                    return;
                }

                // A platform with no order needs no clearing.
                if(info.OrderNumber == string.Empty)
                {
                    return;
                }

                if(info.State == PlatformState.Free)
                {
                    return;
                }

                // platform was Occupied by order, but then called to client and we dont receive Occupy status yet.
                // when client Activated new order the LastActivation field changes it value.
                // clear only in this case to avoid reserve clearing when we cant get response from the platform in time
                if(info.LastActivation == _lastActivationTimes[ip])
                {
                    return;
                }

                // This point is reached only for an occupied platform with an order whose
                // activation differs from the recorded baseline.
                _communicationService.ClearPlatform(ip);
            });
        }
    }
}
