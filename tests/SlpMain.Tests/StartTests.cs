using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Teltavik.Slp.SlpApp;
using Xunit;

namespace SlpMain.Tests
{
	/// <summary>
	/// The start of SlpMain as Program.Main joins it: Application.Run of the MainForm, whose Load
	/// checks the client setup (SlpMain.cfg beside the program) and then the licence.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void StartEndsAtTheLicenceCheckAndClosesItsWindow()
		{
			// The client setup ships beside the program. The start reads it at StartupPath, which in a
			// test is the test host's: the shipped bytes are put there first.
			byte[] shipped = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SlpMain.cfg"));
			string sSetupPath = Application.StartupPath + "\\" + "SlpMain.cfg";
			File.WriteAllBytes(sSetupPath, shipped);

			MainForm form = null;
			Exception error = null;
			Thread thread = new Thread(() =>
			{
				try
				{
					form = new MainForm();
					Application.Run(form);
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();

			// A message box (a failed setup check, an error) or the login dialog would hold the
			// start: only the refused licence ends it by itself.
			Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the start waits on a window");
			Assert.Null(error);

			// The client setup check ran on SlpMain.cfg; the licence refused, so the program closed
			// its window and ended, and the setup it loads after the licence (the standalone
			// server's) was never read.
			// The close saves the setup the check loaded, not the client defaults.
			Assert.Equal(sSetupPath, form.m_SlpClient.m_sSetupFile);
			Assert.Equal(shipped, File.ReadAllBytes(sSetupPath));
			Assert.False(form.Visible);
			Assert.Null(theApp.theSetup);
		}
	}
}
