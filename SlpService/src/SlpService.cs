// Written for the build: the SLP server's Windows service, SlpService.exe, that SlpConfig installs
// as Slp5Service (MT800Service in the Silk version) and whose state the tray host (SlpServerHost)
// reads. Its start is theApp.Start (setup, scales, the remoting channel and the server objects),
// its stop theApp.Stop. Under Mono it runs with mono-service.
using System;
using System.ServiceProcess;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.SlpApp;

namespace SlpService
{
	public class SlpService : ServiceBase
	{
		// The scheduled operations of the server's setup, run in the server's process.
		private readonly Scheduler m_scheduler = new Scheduler();

		public SlpService()
		{
			ServiceName = theApp.IsSilkVersion() ? "MT800Service" : "Slp5Service";
			CanStop = true;
			CanShutdown = true;
		}

		protected override void OnStart(string[] args)
		{
			// A server that did not start leaves the service stopped; the reason is in ServerLog.txt.
			if (!theApp.Start())
			{
				throw new InvalidOperationException("The SLP server did not start.");
			}
			m_scheduler.Start();
		}

		protected override void OnStop()
		{
			m_scheduler.Stop();
			theApp.Stop();
		}

		protected override void OnShutdown()
		{
			m_scheduler.Stop();
			theApp.Stop();
		}

		static void Main()
		{
			ServiceBase.Run(new SlpService());
		}
	}
}
