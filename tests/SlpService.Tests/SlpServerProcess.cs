using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Tests;

namespace SlpService.Tests
{
	/// <summary>
	/// The SLP server as its service program runs it: SlpService.exe under mono-service, in a
	/// working folder that holds the shipped setup (Setup.ser, its database moved to the SQL Server
	/// stand-in) and PortNo.slp with a free port of this machine. Stopped as a service is (SIGTERM).
	/// </summary>
	public sealed class SlpServerProcess : IDisposable
	{
		public readonly SqlServerStandIn m_sql = new SqlServerStandIn();
		public readonly string m_sDirectory;
		public readonly int m_nPort;
		private readonly Process m_process;
		private SlpClient m_client;

		public SlpServerProcess()
		{
			// the server's folder as installed: the program with its setup beside it
			m_sDirectory = Path.Combine(m_sql.m_sWorkDirectory, "Server");
			Directory.CreateDirectory(m_sDirectory);
			foreach (string sFile in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SlpService")))
				File.Copy(sFile, Path.Combine(m_sDirectory, Path.GetFileName(sFile)));
			theApp.m_EventLog = new SlpEventLog();
			SlpSetup setup = new SlpSetup();
			if (!setup.Load(Path.Combine(m_sDirectory, "Setup.ser")))
				throw new InvalidOperationException("the shipped Setup.ser did not load");
			setup.m_dbSettings.GetSingleFileDbDef().m_sDataSource = m_sql.m_sDataSource;
			setup.Save(Path.Combine(m_sDirectory, "Setup.ser"));

			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			m_nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			File.WriteAllText(Path.Combine(m_sDirectory, "PortNo.slp"), m_nPort.ToString());

			string sExe = Path.Combine(m_sDirectory, "SlpService.exe");
			ProcessStartInfo info = new ProcessStartInfo("mono-service", string.Format("--no-daemon \"-l:{0}\" \"-d:{1}\" \"{2}\"",
				Path.Combine(m_sql.m_sWorkDirectory, "SlpService.lock"), m_sDirectory, sExe));
			info.UseShellExecute = false;
			m_process = Process.Start(info);
			// the server is up once its channel takes connections
			for (int i = 0; i < 300; i++)
			{
				if (m_process.HasExited)
					throw new InvalidOperationException("the server ended at its start, exit code " + m_process.ExitCode);
				try
				{
					using (TcpClient probeClient = new TcpClient())
					{
						probeClient.Connect(IPAddress.Loopback, m_nPort);
					}
					WaitForTheStopWatch();
					return;
				}
				catch (SocketException)
				{
					Thread.Sleep(200);
				}
			}
			Dispose();
			throw new InvalidOperationException("the server did not open its port");
		}

		/// <summary>
		/// mono-service watches for the service's stop (SIGTERM) only once its OnStart has returned: a
		/// stop sent sooner ends the process without OnStop, or is lost. Waits until its main thread
		/// has its SIGTERM watch (SigCgt) and waits for it (in poll), as a started service does.
		/// </summary>
		private void WaitForTheStopWatch()
		{
			string sProcess = "/proc/" + m_process.Id + "/";
			for (int i = 0; i < 1500; i++)
			{
				string sCaught = Array.Find(File.ReadAllLines(sProcess + "status"), s => s.StartsWith("SigCgt:"));
				if ((Convert.ToUInt64(sCaught.Substring(7).Trim(), 16) & (1UL << (SIGTERM - 1))) != 0 && File.ReadAllText(sProcess + "wchan").Contains("poll"))
					return;
				Thread.Sleep(20);
			}
			Dispose();
			throw new InvalidOperationException("the server did not wait for its stop");
		}

		/// <summary>
		/// A client in remote mode, its client setup (SlpMain.cfg) naming this machine's server, as
		/// the scale driver loads it; one per process, since remoting keeps its first server address.
		/// </summary>
		public SlpClient Client
		{
			get
			{
				if (m_client == null)
				{
					string sSetupFile = WriteClientSetup(m_sql.m_sWorkDirectory);
					SlpClient client = new SlpClient();
					Check(ClientUtils.CheckClientSetup(client, sSetupFile));
					Check(client.LoadSetup(sSetupFile));
					SlpUserInfo userInfo;
					Check(client.WinFormPreLoginInitialize(out userInfo));
					// Logged in as the setup utility is (no database opened yet), the client writes
					// the setup through the server: a scale (the data a setup offers follows its
					// scales), then the database settings as they are, which has the server make
					// the catalogs they name. Then it opens the database.
					Check(client.UserLogin("Administrator", "", true, true));
					object scaleSettings;
					Check(client.GetSetupObject(SlpSetupType.ScaleSettings, true, out scaleSettings));
					((SlpScaleSettings)scaleSettings).m_aScaleDefs.Add(new SlpScaleDef { m_nId = 1, m_sName = "Scale1", m_nModel = SlpScaleModel.UNI7, m_bIsEnabled = false });
					Check(client.PutSetupObject(SlpSetupType.ScaleSettings, scaleSettings));
					object dbSettings;
					Check(client.GetSetupObject(SlpSetupType.dbSettings, true, out dbSettings));
					Check(client.PutSetupObject(SlpSetupType.dbSettings, dbSettings));
					Check(client.InitializeDb());
					m_client = client;
				}
				return m_client;
			}
		}

		/// <summary>
		/// The client setup the client writes (SlpClient.Save), in remote mode on this server.
		/// </summary>
		public string WriteClientSetup(string sDirectory)
		{
			SlpClient setup = new SlpClient();
			setup.m_sServerHost = "127.0.0.1";
			setup.m_nServerPort = m_nPort;
			setup.m_bIsRemoteServer = true;
			setup.m_sSetupFile = Path.Combine(sDirectory, "SlpMain.cfg");
			if (!setup.Save())
				throw new InvalidOperationException("SlpMain.cfg was not written");
			return setup.m_sSetupFile;
		}

		private static void Check(SlpErrCode nErrCode)
		{
			if (nErrCode != SlpErrCode.OK)
				throw new InvalidOperationException("the client got " + nErrCode);
		}

		private const int SIGTERM = 15;

		[DllImport("libc", SetLastError = true)]
		private static extern int kill(int pid, int sig);

		/// <summary>
		/// Stops the service as a service manager does (mono-service ends it on SIGTERM); true once
		/// the process has ended.
		/// </summary>
		public bool Stop()
		{
			if (!m_process.HasExited)
				kill(m_process.Id, SIGTERM);
			return m_process.WaitForExit(30000);
		}

		public void Dispose()
		{
			if (!Stop())
				m_process.Kill();
			m_process.Dispose();
			m_sql.Dispose();
		}
	}
}
