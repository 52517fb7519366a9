using Client.IssueArea.Enums;
using System;

namespace Client.IssueArea.Models
{
	/// <summary>
	/// Состояние платформы
	/// </summary>
	public class PlatformResponse
	{
		public string OrderNumber { get; set; } = string.Empty;
		public PlatformState State { get; set; }
		/// <summary>
		/// Время последней активации платформы клиентом
		/// </summary>
		public DateTime LastActivation { get; set; }
	}
}
