/*
 * Wraps the platform client so that each method makes one request to a given platform address and
 * reduces the reply to a simple result. A read returns the reply data or null. A write reports
 * success only for HTTP 200. A clear writes an empty order number and text and logs whether it
 * worked. Errors carried in the reply are logged here and not thrown.
 */
using Client.IssueArea.Interfaces;
using Client.IssueArea.Models;
using Plugin.App.Interfaces;
using Serilog;
using System.Net;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public sealed class CommunicationService : ICommunicationService
    {
        private readonly IPlatformClient _client;
        private readonly ILogger _logger;

        public CommunicationService(IPlatformClient client, ILogger logger)
        {
            _client = client;
            _logger = logger;
        }
        /// <inheritdoc />
        public PlatformResponse? GetPlatformInfo(IPAddress ipAddress, bool extendedLogging = true)
        {
            var response = _client.GetInfo(ipAddress, extendedLogging);
            // The error is logged only when extendedLogging is true. The same flag is passed on to
            // the client.
            if(response.ErrorException is not null && extendedLogging)
            {
                _logger.Error("Запрос на получение статуса платформы {IPAddress} вернул ошибку. ErrorMessage: {ErrorMessage}", ipAddress, response.ErrorMessage);
            }

            // A reply without data yields null whether or not an error was logged, so callers skip
            // that platform.
            if(response.Data is null)
            {
                return null;
            }

            return response.Data;
        }
        /// <inheritdoc />
        public bool SetPlatformInfo(IPAddress ipAddress, string orderNumber, string text)
        {
            var param = new PlatformParam()
            {
                OrderNumber = orderNumber,
                Text = text
            };

            var response = _client.SetInfo(ipAddress, param);
            if(response.ErrorException is not null)
            {
                _logger.Error("Запрос на установку данных на платформе {IPAddress} вернул ошибку. ErrorMessage: {ErrorMessage}", ipAddress, response.ErrorMessage);
            }

            // Only HTTP 200 counts as success. Any other status yields false, which makes
            // ReserveManagementService queue the order instead.
            return response.StatusCode switch
            {
                HttpStatusCode.OK => true,
                _ => false
            };
        }

        /// <inheritdoc />
        public void ClearPlatform(IPAddress ipAddress)
        {
            // Clearing is an ordinary write with an empty order number. ReserveManagementService
            // treats a platform reporting an empty order number as free.
            var param = new PlatformParam()
            {
                OrderNumber = string.Empty,
                Text = string.Empty
            };

            var response = _client.SetInfo(ipAddress, param);

            if(response.ErrorException is not null)
            {
                _logger.Error("Запрос на очистку данных с платформы {IPAddress} вернул ошибку. ErrorMessage: {ErrorMessage}", ipAddress, response.ErrorMessage);
            }

            // The status check is separate from the error check above, so a failed request can log
            // both an error and a warning.
            if(response.StatusCode != HttpStatusCode.OK)
            {
                _logger.Warning("Не удалось очистить платформу {IP} от резерва", ipAddress);
            }
            else
            {
                _logger.Information("С платформы {IP} снят резерв", ipAddress);
            }
        }
    }
}
