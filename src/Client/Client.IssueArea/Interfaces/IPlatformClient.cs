using Client.IssueArea.Models;
using RestSharp;
using System.Net;

namespace Client.IssueArea.Interfaces
{
	/// <summary>
	/// HTTP-клиент платформы зоны выдачи
	/// </summary>
	public interface IPlatformClient
	{
		/// <summary>
		/// Запрашивает состояние платформы
		/// </summary>
		RestResponse<PlatformResponse> GetInfo(IPAddress ipAddress, bool extendedLogging);
		/// <summary>
		/// Записывает заказ на платформу
		/// </summary>
		RestResponse SetInfo(IPAddress ipAddress, PlatformParam param);
	}
}
