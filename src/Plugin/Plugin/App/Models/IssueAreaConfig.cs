using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Plugin.App.Models
{
    /// <summary>
    /// Конфигурация плагина
    /// </summary>
    public class IssueAreaConfig
    {
        /// <summary>
        /// Стоит ли находить платформы в сети
        /// </summary>
        public bool AutoIpsEnabled { get; set; }

        /// <summary>
        /// Список IP платформ (заполняется при ручном вводе)
        /// </summary>
        public List<string>? ManualIps { get; set; }

        /// <summary>
        /// Список IP платформ (заполняется при автоматическом вводе)
        /// </summary>
        public List<string>? AutoIps { get; set; }

        /// <summary>
        /// Синтаксический парсинг ip адресов устройств из конфигурации
        /// </summary>
        /// <returns>Список IP адресов. Если база содержит невалидный ip адрес - он не будет зарегистрирован в плагине</returns>
        public List<IPAddress> GetParsedIps()
        {
            // The flag selects exactly one list, and the other is ignored even if filled. The
            // selected list must be non-null; the default config sets both lists to empty.
            if(AutoIpsEnabled)
            {
                return AutoIps!.Where(ip => IPAddress.TryParse(ip, out _)).Select(ip => IPAddress.Parse(ip)).ToList();
            }
            else
            {
                return ManualIps!.Where(ip => IPAddress.TryParse(ip, out _)).Select(ip => IPAddress.Parse(ip)).ToList();
            }
        }
    }
}
