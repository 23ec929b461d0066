using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SlpService.Tests
{
	public class ServerHostTests
	{
		/// <summary>
		/// The tray host from its Main: Server Status opened from the tray menu, then the menu's Exit ends the
		/// program (its message loop returns); the status window's own Close only hid it.
		/// </summary>
		[Fact]
		public void ExitEndsTheHostAfterServerStatusWasOpened()
		{
			// the folder the host writes its stop trigger into, as installed
			Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Logs"));
			Exception error = null;
			bool bHiddenByClose = false;
			Thread thread = new Thread(() =>
			{
				try
				{
					System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 500 };
					int nTick = 0;
					timer.Tick += (s, e) =>
					{
						nTick++;
						if (nTick == 1)
							SlpServerHost.ServerHost.menuItemServerStatus.PerformClick();
						else if (nTick == 2)
						{
							Form status = FindStatus();
							status.Close();
							bHiddenByClose = !status.IsDisposed && !status.Visible && SlpServerHost.ServerHost.menuItemServerStatus.Enabled;
							SlpServerHost.ServerHost.menuItemServerStatus.PerformClick();
						}
						else if (nTick == 3)
						{
							timer.Stop();
							SlpServerHost.ServerHost.menuItemExit.PerformClick();
						}
					};
					timer.Start();
					typeof(SlpServerHost.ServerHost).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the host still runs after Exit");
			Assert.Null(error);
			Assert.True(bHiddenByClose);
		}

		private static Form FindStatus()
		{
			foreach (Form f in Application.OpenForms)
				if (f is SlpServerHost.ServerStatus)
					return f;
			throw new InvalidOperationException("Server Status is not open");
		}
	}
}
