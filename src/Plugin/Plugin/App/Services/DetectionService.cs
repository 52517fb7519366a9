using Plugin.App.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Plugin.App.Services
{
	/// <inheritdoc />
	public sealed class DetectionService : IDetectionService
	{
		private readonly ICommunicationService _communicationService;

		public DetectionService(ICommunicationService communicationService)
		{
			_communicationService = communicationService;
		}

		/// <inheritdoc />
		public List<IPAddress> GetPlatformIPList()
		{
			// опрашиваются сети /24 всех локальных IPv4 адресов, включая loopback (его статус под Mono - Unknown)
			var ips = NetworkInterface.GetAllNetworkInterfaces()
				.SelectMany(networkInterface => networkInterface.GetIPProperties().UnicastAddresses)
				.Select(address => address.Address.GetAddressBytes())
				.Where(bytes => bytes.Length == 4)
				.SelectMany(bytes => Enumerable.Range(1, 254).Select(host => new IPAddress(new[] { bytes[0], bytes[1], bytes[2], (byte)host })))
				.Distinct()
				.ToList();
			// каждый адрес опрашивается в своём потоке: синхронные запросы в пуле потоков ждали бы друг друга
			var answered = new bool[ips.Count];
			// Each thread writes only its own slot of answered. Join below makes the writes
			// visible before they are read. For example, loopback alone gives 254 addresses and
			// 254 threads.
			var probes = ips.Select((ip, index) => new Thread(() => answered[index] = _communicationService.GetPlatformInfo(ip, false) is not null) { IsBackground = true }).ToList();
			probes.ForEach(probe => probe.Start());
			probes.ForEach(probe => probe.Join());
			// The result keeps the order of ips. It is empty when nothing answered or there are no
			// IPv4 addresses.
			return ips.Where((ip, index) => answered[index]).ToList();
		}
	}
}
