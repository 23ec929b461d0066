using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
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
			List<string> shown = new List<string>();
			Thread thread = new Thread(() =>
			{
				try
				{
					form = new MainForm();
					// The message boxes run their own loop on this thread; a timer of the thread
					// records each one's text and closes it, as a user pressing OK would.
					using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
					{
						timer.Tick += (s, e) => CloseMessageBoxes(form, shown);
						timer.Start();
						Application.Run(form);
					}
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();

			// The login dialog would hold the start: only the refused licence ends it by itself.
			Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the start waits on a window");
			Assert.Null(error);

			// The licence check told the user of its refusal, once, and nothing else was shown.
			string text = Assert.Single(shown);
			Assert.StartsWith(SlpUtils.GetErrorMessage(SlpErrCode.OperationNotAllowed), text);

			// The client setup check ran on SlpMain.cfg; the licence refused, so the program closed
			// its window and ended, and the setup it loads after the licence (the standalone
			// server's) was never read.
			// The close saves the setup the check loaded, not the client defaults.
			Assert.Equal(sSetupPath, form.m_SlpClient.m_sSetupFile);
			Assert.Equal(shipped, File.ReadAllBytes(sSetupPath));
			Assert.False(form.Visible);
			Assert.Null(theApp.theSetup);
		}

		// The program's message boxes are forms of Mono's WinForms, which keeps the text in the
		// field msgbox_text.
		private static void CloseMessageBoxes(Form main, List<string> shown)
		{
			foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>()))
			{
				FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (f != main && text != null && f.Visible)
				{
					shown.Add((string)text.GetValue(f));
					f.Close();
				}
			}
		}
	}
}
