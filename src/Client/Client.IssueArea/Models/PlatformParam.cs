namespace Client.IssueArea.Models
{
	/// <summary>
	/// Данные, записываемые на платформу
	/// </summary>
	public class PlatformParam
	{
		public string OrderNumber { get; set; } = string.Empty;
		public string Text { get; set; } = string.Empty;
	}
}
