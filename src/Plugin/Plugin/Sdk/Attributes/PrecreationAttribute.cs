using System;

namespace Plugin.Sdk.Attributes
{
	/// <summary>
	/// Обработчик создаётся при запуске плагина
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PrecreationAttribute : Attribute
	{
	}
}
