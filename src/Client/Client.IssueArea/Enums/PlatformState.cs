namespace Client.IssueArea.Enums
{
	/// <summary>
	/// Занятость платформы
	/// </summary>
	public enum PlatformState
	{
		Free,
		Occupied
	}
}
