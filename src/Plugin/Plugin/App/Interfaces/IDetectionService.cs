using System.Collections.Generic;
using System.Net;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис обнаружения платформ
    /// </summary>
    public interface IDetectionService
    {
        /// <summary>
        /// Заполняет список платформ в сети
        /// </summary>
        List<IPAddress> GetPlatformIPList();
    }
}
