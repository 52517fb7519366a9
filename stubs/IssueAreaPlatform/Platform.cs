// Stand-in for the issue-area platform device: a shelf with a display, reached over HTTP on port 80 of its IP.
// It serves GET and POST /api/platform as PlatformClient speaks them, prints its display whenever it changes,
// and typed commands play the physical side: a bag placed on it, the order collected by the customer.
using Client.IssueArea.Enums;
using Client.IssueArea.Models;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;

namespace IssueAreaPlatform
{
	/// <summary>
	/// Платформа зоны выдачи: IssueAreaPlatform &lt;ip&gt;...
	/// </summary>
	public sealed class Platform : IDisposable
	{
		private static readonly JsonSerializerOptions _jsonOptions = new(JsonSerializerDefaults.Web);
		private readonly HttpListener _listener = new();
		private readonly PlatformResponse _state = new() { LastActivation = DateTime.Now };
		private string _text = string.Empty;

		public Platform(string ip)
		{
			Ip = ip;
			_listener.Prefixes.Add($"http://{ip}:80/api/platform/");
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string Ip { get; }

		/// <summary>
		/// Номер заказа на дисплее
		/// </summary>
		public string OrderNumber
		{
			get
			{
				lock(_state)
				{
					return _state.OrderNumber;
				}
			}
		}

		/// <summary>
		/// На платформу поставили пакет с заказом
		/// </summary>
		public void Place() => Change(() => _state.State = PlatformState.Occupied);

		/// <summary>
		/// Клиент активировал платформу и забрал заказ
		/// </summary>
		public void Collect() => Change(() => _state.LastActivation = DateTime.Now);

		public void Dispose() => _listener.Close();

		private void Serve()
		{
			while(true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch(Exception)
				{
					return; // платформа выключена
				}

				if(context.Request.HttpMethod == "POST")
				{
					var param = JsonSerializer.Deserialize<PlatformParam>(new StreamReader(context.Request.InputStream).ReadToEnd(), _jsonOptions)!;
					Change(() =>
					{
						_state.OrderNumber = param.OrderNumber;
						_text = param.Text;
						if(param.OrderNumber == string.Empty)
						{
							_state.State = PlatformState.Free;
						}
					});
				}

				byte[] body;
				lock(_state)
				{
					body = JsonSerializer.SerializeToUtf8Bytes(_state, _jsonOptions);
				}

				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		private void Change(Action change)
		{
			lock(_state)
			{
				change();
				Console.WriteLine($"[{Ip}] заказ: '{_state.OrderNumber}' {_text} | {_state.State}, активация {_state.LastActivation:HH:mm:ss.fff}");
			}
		}

		public static void Main(string[] args)
		{
			var platforms = args.Select(ip => new Platform(ip)).ToDictionary(platform => platform.Ip);
			Console.WriteLine("Команды: place <ip> (пакет поставлен), collect <ip> (заказ забран), quit");
			string? command;
			while((command = Console.ReadLine()) is not null && command != "quit")
			{
				var words = command.Split(' ');
				if(words.Length == 2 && platforms.TryGetValue(words[1], out var platform))
				{
					if(words[0] == "place")
					{
						platform.Place();
					}
					else if(words[0] == "collect")
					{
						platform.Collect();
					}
				}
			}

			foreach(var platform in platforms.Values)
			{
				platform.Dispose();
			}
		}
	}
}
