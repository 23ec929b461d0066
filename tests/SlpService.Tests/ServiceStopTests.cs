using System.IO;
using System.Net;
using System.Net.Sockets;
using Teltavik.Slp.Resource;
using Xunit;

namespace SlpService.Tests
{
	public class ServiceStopTests
	{
		/// <summary>
		/// The service's stop is the server's: the channel closes and the server logs its stop.
		/// </summary>
		[Fact]
		public void StoppingTheServiceStopsTheServer()
		{
			using (SlpServerProcess server = new SlpServerProcess())
			{
				Assert.True(server.Stop());
				Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, server.m_nPort));
				Assert.Contains(ResourceManage.GetString("LogStopServer"), File.ReadAllText(Path.Combine(server.m_sDirectory, "ServerLog.txt")));
			}
		}
	}
}
