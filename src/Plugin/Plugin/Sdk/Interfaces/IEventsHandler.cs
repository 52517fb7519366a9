using System;

namespace Plugin.Sdk.Interfaces
{
	/// <summary>
	/// Обработчик событий iikoFront, освобождается при выгрузке плагина
	/// </summary>
	public interface IEventsHandler : IDisposable
	{
	}
}
