using Client.IssueArea.Models;
using System.Net;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис коммуникации с платформой
    /// </summary>
    public interface ICommunicationService
    {
        /// <summary>
        /// Очищает платформу
        /// </summary>
        void ClearPlatform(IPAddress ipAddress);
        /// <summary>
        /// Опрашивает платформу
        /// </summary>
        PlatformResponse? GetPlatformInfo(IPAddress ipAddress, bool extendedLogging = true);
        /// <summary>
        /// Записывает данные на платформу
        /// </summary>
        bool SetPlatformInfo(IPAddress ipAddress, string orderNumber, string text);
    }
}
