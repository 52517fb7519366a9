/*
 * End-to-end tests that run the plug-in inside the stub host FrontHost against stub platforms
 * listening on loopback addresses 127.0.0.x. Each test gets its own configuration directory,
 * either with a file of manual IPs or with no file, and then drives the host through Execute and
 * the platforms through Place and Collect. The tests run one at a time because every Host
 * overwrites the static PluginContext services.
 */
using FrontHost;
using IssueAreaPlatform;
using LazyCache;
using Plugin.App.Models;
using Plugin.App.Services.Configs;
using Plugin.App.Wpf.ViewModels;
using Resto.Front.Api;
using Serilog.Core;
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
	public sealed class PluginTests
	{
		/// <summary>
		/// Запускает плагин в FrontHost; без файла конфигурации включено автоматическое обнаружение
		/// </summary>
		internal static Host Start(string[]? manualIps, string keyboardInput = "")
		{
			Assert.True(NetworkInterface.GetAllNetworkInterfaces().All(item => item.NetworkInterfaceType == NetworkInterfaceType.Loopback),
				"Тесты запускаются только в сетевом пространстве с одним loopback (unshare -n)");
			// A new GUID-named directory per test keeps one test's saved configuration and log
			// away from the others; the host reports this directory as its configs path.
			var configs = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
			if(manualIps is not null)
			{
				// This is the same file name that the last test reads back after Save.
				using var stream = File.Create(Path.Combine(configs, "issue_area_config.xml"));
				new XmlSerializer(typeof(IssueAreaConfig)).Serialize(stream, new IssueAreaConfig { ManualIps = manualIps.ToList() });
			}

			// PIN 1111 is an administrator and PIN 2222 is not; each line of keyboardInput answers
			// one ShowKeyboard call, in order.
			return new Host(configs, new[] { "1111:admin", "2222" }, new StringReader(keyboardInput));
		}

		internal static void WaitFor(Func<bool> condition)
		{
			// Polls every 200 ms for up to 20 s, which spans several three-second polling ticks;
			// the final assert reports a condition that is still false.
			var deadline = DateTime.Now.AddSeconds(20);
			while(!condition() && DateTime.Now < deadline)
			{
				Thread.Sleep(200);
			}

			Assert.True(condition());
		}

		[Fact]
		public void CookedOrderTakesOneFreePlatform()
		{
			using var first = new Platform("127.0.0.2");
			using var second = new Platform("127.0.0.3");
			using var host = Start(new[] { "127.0.0.2", "127.0.0.3" });

			// The second cooked event for order 12 must not take the other platform. The checks
			// run without WaitFor, so the platform has to be written before Execute returns.
			host.Execute("cooked 12");
			host.Execute("cooked 12");

			Assert.Equal("12", first.OrderNumber);
			Assert.Equal("", second.OrderNumber);
		}

		[Fact]
		public void CollectedOrderPlatformIsCleared()
		{
			using var platform = new Platform("127.0.0.4");
			using var host = Start(new[] { "127.0.0.4" });
			host.Execute("cooked 21");
			platform.Place();

			// Collect only moves LastActivation; clearing the order happens on a polling tick,
			// hence WaitFor.
			platform.Collect();

			WaitFor(() => platform.OrderNumber == "");
		}

		[Fact]
		public void QueuedOrderTakesPlatformFreedByCollection()
		{
			using var platform = new Platform("127.0.0.5");
			using var host = Start(new[] { "127.0.0.5" });
			host.Execute("cooked 31");
			// With one platform, order 32 waits in the queue and should be sent there once the
			// platform is freed by the collection.
			host.Execute("cooked 32");
			Assert.Equal("31", platform.OrderNumber);
			platform.Place();

			platform.Collect();

			WaitFor(() => platform.OrderNumber == "32");
		}

		[Fact]
		public void AutomaticDetectionFindsPlatformsOnLoopback()
		{
			using var platform = new Platform("127.0.0.6");
			using var host = Start(null);

			// No config file means automatic detection, so the platform is only known after a
			// tick; cooked 41 is sent again on every poll until it lands.
			WaitFor(() => host.Execute("cooked 41") && platform.OrderNumber == "41");
		}

		[Fact]
		public void OrderChangedOnAnotherTerminalIsNotReserved()
		{
			using var platform = new Platform("127.0.0.7");
			using var host = Start(new[] { "127.0.0.7" });

			// GetOrderId maps 51 to the same Guid both times, and changed marks order 51 as last
			// changed on a new terminal Id, never the host's own, so order 51 should not be
			// reserved and 52 gets the platform.
			host.Execute("changed 51");
			host.Execute("cooked 51");
			host.Execute("cooked 52");

			Assert.Equal("52", platform.OrderNumber);
		}

		[Fact]
		public void PlatformThatDoesNotAnswerIsSkipped()
		{
			using var platform = new Platform("127.0.0.9");
			using var host = Start(new[] { "127.0.0.8", "127.0.0.9" });

			host.Execute("cooked 61");

			Assert.Equal("61", platform.OrderNumber);
		}

		[Fact]
		public void MenuOpensConfiguratorOnlyForAdministratorPin()
		{
			using var host = Start(null, "0000\n2222\n1111\n");
			var log = Path.Combine(host.GetConfigsDirectoryPath(), "issue_area.log");

			// неверный и не администраторский пин-коды получают уведомление, пин-код администратора - окно конфигурации
			foreach(var notifications in new[] { 1, 2, 2 })
			{
				host.Execute("menu");
				// FileShare.ReadWrite lets the test read the log without needing exclusive access
				// to a file the plug-in may still be writing.
				using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
				// PINs 0000 (unknown) and 2222 (not an administrator) each add one notification,
				// while 1111 adds none, giving cumulative counts of 1, 2 and 2.
				Assert.Equal(notifications, Regex.Matches(reader.ReadToEnd(), "Уведомление").Count);
			}
		}

		[Fact]
		public void ConfiguratorSavesEditedConfiguration()
		{
			using var host = Start(null, "127.0.0.9\n\n127.0.0.10\n");
			var service = new IssueAreaConfigurationService(PluginContext.Integration, new CachingService(), Logger.None);
			var viewModel = new IssueAreaConfiguratorViewModel(host, service) { AutoIpsEnabled = false };
			viewModel.AddManualIp();
			viewModel.AddManualIp();
			viewModel.AddManualIp();
			viewModel.RemoveManualIp("127.0.0.10");

			viewModel.Save();

			using var stream = File.OpenRead(Path.Combine(host.GetConfigsDirectoryPath(), "issue_area_config.xml"));
			var saved = (IssueAreaConfig)new XmlSerializer(typeof(IssueAreaConfig)).Deserialize(stream);
			Assert.False(saved.AutoIpsEnabled);
			Assert.Equal(new[] { "127.0.0.9" }, saved.ManualIps);
			// A new CachingService starts empty, so Get loads from the file that Save wrote
			// instead of reusing the first service's cache.
			var current = new IssueAreaConfigurationService(PluginContext.Integration, new CachingService(), Logger.None).Get();
			Assert.Equal(new[] { "127.0.0.9" }, current.GetParsedIps().Select(ip => ip!.ToString()));
		}
	}
}
