using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Teltavik.Slp.SlpAdvanceTools;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Xunit;

namespace SlpMain.Tests
{
	/// <summary>
	/// The Operations menu's scale screens against the scale stand-in (stubs/ScaleStandIn): an
	/// AC4000, a UNI-7 and an IZ7000 on 127.0.0.1, each at its stand-in's port.
	/// </summary>
	public class ScaleTests : IClassFixture<ScaleTests.Setup>
	{
		/// <summary>
		/// The scale stand-in and the main window with the scale set up.
		/// </summary>
		public sealed class Setup : IDisposable
		{
			internal readonly Scale m_scale = new Scale();
			internal readonly Scale m_uni7 = new Scale("uni7");
			internal readonly Scale m_iz7000 = new Scale("ftp");
			internal readonly MainWindow m_main;

			public Setup()
			{
				try
				{
					m_main = new MainWindow();
					SetUpScale(m_main, m_scale, m_uni7, m_iz7000);
				}
				catch
				{
					Dispose();
					throw;
				}
			}

			public void Dispose()
			{
				if (m_main != null)
					m_main.Dispose();
				m_scale.Dispose();
				m_uni7.Dispose();
				m_iz7000.Dispose();
			}
		}

		private readonly Setup setup;
		private readonly Scale scale;
		private readonly MainWindow main;

		public ScaleTests(Setup setup)
		{
			this.setup = setup;
			scale = setup.m_scale;
			main = setup.m_main;
		}

		/// <summary>The scale stand-in as a process of its own on a free port, its tables in a folder.</summary>
		internal sealed class Scale : IDisposable
		{
			public readonly int m_nPort;
			public readonly string m_sDataDir = Path.Combine(Path.GetTempPath(), "ScaleStandIn" + Guid.NewGuid().ToString("N"));
			private readonly Process m_process;

			public Scale() : this("")
			{
			}

			public Scale(string sModelArg)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				m_nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				Directory.CreateDirectory(m_sDataDir);
				string sExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScaleStandIn", "ScaleStandIn.exe");
				ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\" {3}", sExe, m_nPort, m_sDataDir, sModelArg));
				info.UseShellExecute = false;
				info.RedirectStandardOutput = true;
				m_process = Process.Start(info);
				Assert.Contains("listening", m_process.StandardOutput.ReadLine() ?? "");
			}

			/// <summary>The records the scale keeps of a table.</summary>
			public string[] Table(int nTable)
			{
				string sFile = Path.Combine(m_sDataDir, nTable + ".txt");
				return File.Exists(sFile) ? File.ReadAllLines(sFile) : new string[0];
			}

			public void Dispose()
			{
				if (!m_process.HasExited)
				{
					m_process.Kill();
					m_process.WaitForExit();
				}
				m_process.Dispose();
				Directory.Delete(m_sDataDir, true);
			}
		}

		/// <summary>The scales of the setup, as the setup utility saves and applies them: an AC4000, a UNI-7 and an IZ7000 (its files over FTP), each at its stand-in.</summary>
		private static void SetUpScale(MainWindow main, Scale scale, Scale uni7, Scale iz7000)
		{
			main.Run(() =>
			{
				SlpScaleSettings settings = theApp.theSetup.m_ScaleSettings;
				settings.m_aScaleDefs.Clear();
				Slp4000ScaleDef def = new Slp4000ScaleDef(SlpScaleModel.AC4000);
				def.m_nId = 1;
				def.m_sName = "Scale1";
				def.m_sHostName = "127.0.0.1";
				def.m_nPortNo = scale.m_nPort;
				def.m_bIsEnabled = true;
				settings.m_aScaleDefs.Add(def);
				Slp4000ScaleDef defUni7 = new Slp4000ScaleDef(SlpScaleModel.UNI7);
				defUni7.m_nId = 2;
				defUni7.m_sName = "Scale2";
				defUni7.m_sHostName = "127.0.0.1";
				defUni7.m_nPortNo = uni7.m_nPort;
				defUni7.m_bIsEnabled = true;
				settings.m_aScaleDefs.Add(defUni7);
				SlpIz7000ScaleDef defIz7000 = new SlpIz7000ScaleDef();
				defIz7000.m_nId = 3;
				defIz7000.m_sName = "Scale3";
				defIz7000.m_sHostName = "127.0.0.1";
				defIz7000.m_nPortNo = iz7000.m_nPort;
				defIz7000.m_bIsEnabled = true;
				defIz7000.m_sUserName = "scale";
				defIz7000.m_sPassword = "scale";
				settings.m_aScaleDefs.Add(defIz7000);
				theApp.theSetup.UpdateSupportedFunctions();
				Assert.Equal(SlpErrCode.OK, main.Client.ApplySetupToScales());
			});
		}

		/// <summary>Opens a screen that follows a scale request and waits for the request's end.</summary>
		private static ScaleCommsProgress RunToEnd(MainWindow main, string sFunction)
		{
			ScaleCommsProgress progress = Assert.IsType<ScaleCommsProgress>(main.Open(sFunction));
			for (int i = 0; i < 600 && main.Run(() => progress.m_Result) == SlpScaleCmdStatus.None; i++)
				Thread.Sleep(100);
			Assert.Equal(SlpScaleCmdStatus.Finished, main.Run(() => progress.m_Result));
			return progress;
		}

		[Fact]
		public void DateAndTimeReachTheScale()
		{
			string sBefore = DateTime.Now.ToString("yyyyMMddHHmm");
			RunToEnd(main, "Update Date and Time on Scale");
			// the AC4000's clock command: year, month, day, hour, minute
			string sClock = Assert.Single(scale.Table(3012));
			Assert.True(string.CompareOrdinal(sClock, sBefore) >= 0 && string.CompareOrdinal(sClock, DateTime.Now.ToString("yyyyMMddHHmm")) <= 0, sClock);
		}

		[Fact]
		public void TotalsComeIntoTheDatabaseAndLeaveTheScale()
		{
			// hourly totals the AC4000 holds: hour, quantity, weight, price
			File.WriteAllLines(Path.Combine(scale.m_sDataDir, "32.txt"), new[] { "0,3,1500,897," });
			RunToEnd(main, "Receive and Delete Totals From Scales");
			DataTable hourly = main.Run(() =>
			{
				SlpDbTable table;
				DataTable dt;
				Assert.Equal(SlpErrCode.OK, main.Client.GetProdDataTable(SlpProdTableId.HourlyProd, out table, out dt));
				return dt;
			});
			DataRow row = Assert.Single(hourly.Rows.Cast<DataRow>());
			Assert.Equal(new object[] { 1, 3, 1500, 897 }, new[] { row["ScaleId"], row["Quantity"], row["Weight"], row["Price"] });
			Assert.Empty(scale.Table(32));
		}

		/// <summary>The rows of the network status list: name, id, status, enabled, connected.</summary>
		internal static string[][] StatusRows(MainWindow main, Form screen)
		{
			return main.Run(() => MainWindow.Controls(screen).OfType<ListView>().Where(l => l.Visible)
				.SelectMany(l => l.Items.Cast<ListViewItem>())
				.Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray());
		}

		[Fact]
		public void NetworkStatusShowsTheScalesOnline()
		{
			Form screen = Assert.IsType<ScaleCommsMonitor>(main.Open("Scale Network Status"));
			string sYes = SlpUtils.GetYesNoString(true);
			string[][] rows = null;
			for (int i = 0; i < 100 && (rows == null || rows.Length < 3 || rows.Any(r => r[4] != sYes)); i++)
			{
				Thread.Sleep(100);
				rows = StatusRows(main, screen);
			}
			Assert.Equal(new[] { "Scale1 1 " + sYes + " " + sYes, "Scale2 2 " + sYes + " " + sYes, "Scale3 3 " + sYes + " " + sYes },
				rows.Select(r => string.Join(" ", r[0], r[1], r[3], r[4])).OrderBy(r => r));
		}

		[Fact]
		public void SendAndReceiveSendsThePlusToTheScale()
		{
			main.Run(() =>
			{
				SlpDbTable plus = main.Client.GetTable(SlpDataTableId.PLU);
				DataTable dt;
				Assert.Equal(SlpErrCode.OK, plus.Get(out dt));
				foreach (int nPluNo in new[] { 11, 12 })
				{
					DataRow row = dt.NewRow();
					plus.SetDefaults(row, nPluNo);
					dt.Rows.Add(row);
				}
				Assert.Equal(SlpErrCode.OK, plus.Update(dt));
			});
			Form screen = Assert.IsType<ScaleCommsMonitor>(main.Open("Send & Receive"));
			// the progress dialog follows the request by itself
			main.m_dialog = dlg => dlg is ScaleCommsProgress;
			main.Run(() =>
			{
				ComboBox data = MainWindow.Controls(screen).OfType<ComboBox>().Single();
				data.SelectedItem = main.Client.GetTable(SlpDataTableId.PLU).m_sName;
			});
			main.Click(screen, ResourceManage.GetString("Send"));
			main.m_dialog = null;
			// the PLU records as the AC4000 keeps them, each with its PLU number among its fields
			string[] aRecords = scale.Table(1);
			Assert.Equal(2, aRecords.Length);
			Assert.Contains("11", aRecords[0].Split(','));
			Assert.Contains("12", aRecords[1].Split(','));
		}

		[Fact]
		public void SendAndReceiveSendsTheFreeMessagesToTheIz7000()
		{
			// the FTP driver in the server's Indicator folder, its config's PORT at the IZ7000's stand-in
			string sIndicator = Path.Combine(theApp.m_sWorkDirectory, "Indicator");
			foreach (string sName in new[] { "AldeLor.exe", "AldeLor.exe.config" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sName), Path.Combine(sIndicator, sName), true);
			string sConfig = Path.Combine(sIndicator, "AldeLor.exe.config");
			File.WriteAllText(sConfig, File.ReadAllText(sConfig).Replace("<value>21</value>", "<value>" + setup.m_iz7000.m_nPort + "</value>"));
			main.Run(() =>
			{
				SlpDbTable messages = main.Client.GetTable(SlpDataTableId.IzFreeMsg1);
				DataTable dt;
				Assert.Equal(SlpErrCode.OK, messages.Get(out dt));
				DataRow row = dt.NewRow();
				messages.SetDefaults(row, 21);
				dt.Rows.Add(row);
				Assert.Equal(SlpErrCode.OK, messages.Update(dt));
			});
			Form screen = Assert.IsType<ScaleCommsMonitor>(main.Open("Send & Receive"));
			ScaleCommsProgress progress = null;
			main.m_dialog = dlg => (progress = dlg as ScaleCommsProgress) != null;
			// the IZ7000 chosen in the scale list (the screen stays open for the other tests: their choice is put back after)
			for (int i = 0; i < 100 && StatusRows(main, screen).Length < 3; i++)
				Thread.Sleep(100);
			Func<ListViewItem[]> rows = () => MainWindow.Controls(screen).OfType<ListView>().Where(l => l.Visible).SelectMany(l => l.Items.Cast<ListViewItem>()).ToArray();
			bool[] aWasSelected = main.Run(() => rows().Select(r => r.Selected).ToArray());
			main.Run(() =>
			{
				MainWindow.Controls(screen).OfType<ComboBox>().Single().SelectedItem = main.Client.GetTable(SlpDataTableId.IzFreeMsg1).m_sName;
				foreach (ListViewItem item in rows())
					item.Selected = item.SubItems[1].Text == "3";
			});
			main.Click(screen, ResourceManage.GetString("Send"));
			main.m_dialog = null;
			main.Run(() => { for (int i = 0; i < aWasSelected.Length; i++) rows()[i].Selected = aWasSelected[i]; });
			// the driver took the scale's answer: the request is done, not left to be sent again
			Assert.Equal(SlpScaleCmdStatus.Finished, progress.m_Result);
			// the free message file as the scale keeps it: its header line, then the message, its number first
			string sFile = Assert.Single(Directory.GetFiles(Path.Combine(setup.m_iz7000.m_sDataDir, "ftp"), "FREE1*.CSV"));
			string[] aLines = File.ReadAllLines(sFile).Where(l => l.Length > 0).ToArray();
			Assert.Equal(2, aLines.Length);
			Assert.Equal("21", aLines[1].Split(',')[0].Trim('"'));
		}

		[Fact]
		public void TransactionDataIsAskedOfTheUni7()
		{
			RunToEnd(main, "Receive Transaction Data");
			// the transaction log request (2089), on the UNI-7's 10-byte sub-header
			Assert.Contains("2089 12", File.ReadAllLines(Path.Combine(setup.m_uni7.m_sDataDir, "messages.log")));
		}

		[Fact]
		public void CancelledDeleteLeavesTheTotalsOnTheScale()
		{
			File.WriteAllLines(Path.Combine(scale.m_sDataDir, "32.txt"), new[] { "5,1,100,50," });
			int nShown = main.m_aShown.Count;
			// the question is answered by closing it, as Cancel does
			main.Open("Delete Totals on Scale…");
			Assert.Equal(ResourceManage.GetString("MsgAskDelScaleProd"), Assert.Single(main.m_aShown.Skip(nShown)));
			Thread.Sleep(1000);
			Assert.Equal(new[] { "5,1,100,50," }, scale.Table(32));
			File.Delete(Path.Combine(scale.m_sDataDir, "32.txt"));
		}

		[Fact]
		public void DiagnosticsSendTheThermalValuesShownUnderACommaCulture()
		{
			// the values as the remote diagnostics screen shows them (en-US), sent from a German client
			SlpScaleThermConfig sent = main.Run(() =>
			{
				CultureInfo culture = Thread.CurrentThread.CurrentCulture;
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				try
				{
					using (RemoteDiagnostics screen = new RemoteDiagnostics())
					{
						screen.scaleSts = new SlpScaleSts { m_nModel = SlpScaleModel.UNI7 };
						string[][] aBoxes = { new[] { "txtHeadR", "120" }, new[] { "txtPrintDistance", "1.5" }, new[] { "txtPrintDensity", "5" },
							new[] { "txtLabelLen", "60.5" }, new[] { "txtLableSensor", "12.5" }, new[] { "txtPeerSensor", "3.0" } };
						foreach (string[] box in aBoxes)
							((TextBox)typeof(RemoteDiagnostics).GetField(box[0], BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen)).Text = box[1];
						SlpScaleInfo info = new SlpScaleInfo(2) { m_ThermConfig = new SlpScaleThermConfig() };
						typeof(RemoteDiagnostics).GetMethod("SetSendData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { info });
						return info.m_ThermConfig;
					}
				}
				finally
				{
					Thread.CurrentThread.CurrentCulture = culture;
				}
			});
			// in the scale's units: the print distance times 10,000,000 / 3, the lengths in tenths of a mm
			Assert.Equal(new[] { 120, 5000000, 5, 605, 125, 30 }, new[] { sent.m_nHeadResistance, sent.m_nHeadDist, sent.m_nDensity,
				sent.m_nLabelLen, sent.m_nLabelSensorDist, sent.m_nPeelSensorDist });
		}
	}

	/// <summary>A scale that does not answer: an AC4000 at a port of 127.0.0.1 where nothing listens.</summary>
	public class OfflineScaleTests
	{
		[Fact]
		public void AScaleThatDoesNotAnswerIsShownOfflineAndItsUpdateFails()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			using (MainWindow main = new MainWindow())
			{
				main.Run(() =>
				{
					Slp4000ScaleDef def = new Slp4000ScaleDef(SlpScaleModel.AC4000);
					def.m_nId = 1;
					def.m_sName = "Scale1";
					def.m_sHostName = "127.0.0.1";
					def.m_nPortNo = nPort;
					def.m_bIsEnabled = true;
					theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Clear();
					theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Add(def);
					theApp.theSetup.UpdateSupportedFunctions();
					Assert.Equal(SlpErrCode.OK, main.Client.ApplySetupToScales());
				});
				int nShown = main.m_aShown.Count;
				ScaleCommsProgress progress = Assert.IsType<ScaleCommsProgress>(main.Open("Update Date and Time on Scale"));
				for (int i = 0; i < 600 && main.Run(() => progress.m_Result) == SlpScaleCmdStatus.None; i++)
					Thread.Sleep(100);
				// the request ends in error, and the screen says why (in a message box, closed as OK does)
				for (int i = 0; i < 100 && main.m_aShown.Count == nShown; i++)
					Thread.Sleep(100);
				Assert.Equal(SlpScaleCmdStatus.FinishedWithErrors, main.Run(() => progress.m_Result));
				Assert.Equal(SlpErrCode.ScaleConnectError, main.Run(() => progress.m_nErrorCode));
				Assert.StartsWith(SlpUtils.GetErrorMessage(SlpErrCode.ScaleConnectError), Assert.Single(main.m_aShown.Skip(nShown)));

				// the network status shows it enabled, not connected (the list's own words for it)
				Form screen = Assert.IsType<ScaleCommsMonitor>(main.Open("Scale Network Status"));
				string[][] rows = ScaleTests.StatusRows(main, screen);
				for (int i = 0; i < 100 && rows.Length == 0; i++)
				{
					Thread.Sleep(100);
					rows = ScaleTests.StatusRows(main, screen);
				}
				string[] row = Assert.Single(rows);
				Assert.Equal(new[] { "Scale1", ResourceManage.GetString("Not Connected"), ResourceManage.GetString("YES"), ResourceManage.GetString("NO") },
					new[] { row[0], row[2], row[3], row[4] });
			}
		}
	}
}
