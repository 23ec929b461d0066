using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Teltavik.Slp.Tests
{
	/// <summary>
	/// The SQL Server stand-in (stubs/SqlServer) as a process of its own on a free port of
	/// 127.0.0.1, with its data in a fresh folder; killed when the tests are done.
	/// </summary>
	public sealed class SqlServerStandIn : IDisposable
	{
		public readonly string m_sDataSource;
		public readonly string m_sWorkDirectory;
		private readonly Process m_process;

		public SqlServerStandIn()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			m_sWorkDirectory = Path.Combine(Path.GetTempPath(), "SlpDbTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_sWorkDirectory);
			string sExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServer", "SqlServer.exe");
			ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", sExe, nPort, Path.Combine(m_sWorkDirectory, "SqlServerData")));
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			m_process = Process.Start(info);
			// the stand-in writes its first line once it listens
			string sLine = m_process.StandardOutput.ReadLine();
			if (sLine == null || !sLine.Contains("listening"))
			{
				string sError = m_process.StandardError.ReadToEnd();
				Dispose();
				throw new InvalidOperationException("SQL Server stand-in did not start: " + sLine + sError);
			}
			m_sDataSource = "127.0.0.1," + nPort;
		}

		public void Dispose()
		{
			if (!m_process.HasExited)
			{
				m_process.Kill();
				m_process.WaitForExit();
			}
			m_process.Dispose();
			// a later stand-in may get this port: the pooled connections to this one are dead
			SqlConnection.ClearAllPools();
			try
			{
				Directory.Delete(m_sWorkDirectory, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
