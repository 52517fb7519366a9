/*
 * Reads and writes the state of a platform over HTTP at a fixed path on its IP address. GetInfo
 * fetches the state as JSON, and SetInfo posts order data as JSON.
 */
using Client.IssueArea.Interfaces;
using Client.IssueArea.Models;
using RestSharp;
using Serilog;
using System;
using System.Net;

namespace Client.IssueArea
{
	/// <inheritdoc />
	public sealed class PlatformClient : IPlatformClient
	{
		/// <summary>
		/// One shared client serves every request, and each request is limited to two seconds.
		/// </summary>
		private readonly RestClient _client = new(new RestClientOptions { Timeout = TimeSpan.FromSeconds(2) });
		private readonly ILogger _logger;

		public PlatformClient(ILogger logger)
		{
			_logger = logger;
		}

		/// <inheritdoc />
		public RestResponse<PlatformResponse> GetInfo(IPAddress ipAddress, bool extendedLogging)
		{
			var response = _client.ExecuteGet<PlatformResponse>(new RestRequest(GetUrl(ipAddress)));
			if(extendedLogging)
			{
				_logger.Debug("Платформа {IPAddress} ответила {StatusCode}: {Content}", ipAddress, response.StatusCode, response.Content);
			}

			return response;
		}

		/// <inheritdoc />
		public RestResponse SetInfo(IPAddress ipAddress, PlatformParam param)
		{
			return _client.ExecutePost(new RestRequest(GetUrl(ipAddress)).AddJsonBody(param));
		}

		private static string GetUrl(IPAddress ipAddress) => $"http://{ipAddress}/api/platform";
	}
}
