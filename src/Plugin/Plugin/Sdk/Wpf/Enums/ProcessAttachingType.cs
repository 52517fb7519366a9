namespace Plugin.Sdk.Wpf.Enums
{
	/// <summary>
	/// К какому потоку привязывается окно плагина
	/// </summary>
	public enum ProcessAttachingType
	{
		/// <summary>
		/// Собственный UI-поток (STA), вызывающий ждёт закрытия окна
		/// </summary>
		UI
	}
}
