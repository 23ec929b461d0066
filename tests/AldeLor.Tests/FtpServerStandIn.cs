using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AldeLor.Tests
{
	/// <summary>
	/// A scale's FTP server for the tests: on a free port of 127.0.0.1, one user, files held in
	/// memory, passive mode, only the commands the driver sends. Stored is called after each STOR,
	/// as the scale would then write its answer file.
	/// </summary>
	public sealed class FtpServerStandIn : IDisposable
	{
		public readonly int m_nPort;
		public readonly ConcurrentDictionary<string, byte[]> m_files = new ConcurrentDictionary<string, byte[]>();
		public Action<string> Stored;
		private readonly TcpListener m_listener;

		public FtpServerStandIn(string sUser, string sPassword)
		{
			m_listener = new TcpListener(IPAddress.Loopback, 0);
			m_listener.Start();
			m_nPort = ((IPEndPoint)m_listener.LocalEndpoint).Port;
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient client = m_listener.AcceptTcpClient();
						new Thread(() => Serve(client, sUser, sPassword)) { IsBackground = true }.Start();
					}
				}
				catch (SocketException)
				{
				}
			}) { IsBackground = true }.Start();
		}

		private void Serve(TcpClient client, string sUser, string sPassword)
		{
			using (client)
			using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
			using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
			{
				writer.WriteLine("220 ready");
				string sUserGiven = null;
				bool bLoggedIn = false;
				TcpListener data = null;
				string sLine;
				while ((sLine = reader.ReadLine()) != null)
				{
					int nSpace = sLine.IndexOf(' ');
					string sCmd = (nSpace < 0 ? sLine : sLine.Substring(0, nSpace)).ToUpperInvariant();
					string sArg = nSpace < 0 ? string.Empty : sLine.Substring(nSpace + 1).TrimStart('/');
					byte[] content;
					if (sCmd == "USER")
					{
						sUserGiven = sArg;
						writer.WriteLine("331 password");
					}
					else if (sCmd == "PASS")
					{
						bLoggedIn = sUserGiven == sUser && sArg == sPassword;
						writer.WriteLine(bLoggedIn ? "230 logged in" : "530 login incorrect");
					}
					else if (sCmd == "QUIT")
					{
						writer.WriteLine("221 bye");
						break;
					}
					else if (!bLoggedIn)
						writer.WriteLine("530 not logged in");
					else if (sCmd == "PWD")
						writer.WriteLine("257 \"/\"");
					else if (sCmd == "TYPE" || sCmd == "CWD")
						writer.WriteLine("200 ok");
					else if (sCmd == "PASV")
					{
						data = new TcpListener(IPAddress.Loopback, 0);
						data.Start();
						int nDataPort = ((IPEndPoint)data.LocalEndpoint).Port;
						writer.WriteLine("227 passive (127,0,0,1,{0},{1})", nDataPort / 256, nDataPort % 256);
					}
					else if (sCmd == "SIZE")
						writer.WriteLine(m_files.TryGetValue(sArg, out content) ? "213 " + content.Length : "550 no file");
					else if (sCmd == "DELE")
						writer.WriteLine(m_files.TryRemove(sArg, out content) ? "250 deleted" : "550 no file");
					else if ((sCmd == "STOR" || sCmd == "RETR") && data != null)
					{
						if (sCmd == "RETR" && !m_files.TryGetValue(sArg, out content))
						{
							writer.WriteLine("550 no file");
							continue;
						}
						writer.WriteLine("150 data");
						using (TcpClient dataClient = data.AcceptTcpClient())
						{
							if (sCmd == "RETR")
								dataClient.GetStream().Write(m_files[sArg], 0, m_files[sArg].Length);
							else
							{
								MemoryStream received = new MemoryStream();
								dataClient.GetStream().CopyTo(received);
								m_files[sArg] = received.ToArray();
							}
						}
						data.Stop();
						data = null;
						writer.WriteLine("226 done");
						if (sCmd == "STOR" && Stored != null)
							Stored(sArg);
					}
					else
						writer.WriteLine("502 not implemented");
				}
				if (data != null)
					data.Stop();
			}
		}

		public void Dispose()
		{
			m_listener.Stop();
		}
	}
}
