using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
	/// The Operations menu's scale screens against the scale stand-in (stubs/ScaleStandIn): one
	/// AC4000 scale on 127.0.0.1 at the stand-in's port, set up as the setup utility does (scale
	/// settings, then applied to the scales).
	/// </summary>
	public class ScaleTests : IClassFixture<ScaleTests.Setup>
	{
		/// <summary>
		/// The scale stand-in, holding hourly totals (hour, quantity, weight, price), and the main
		/// window with the scale set up.
		/// </summary>
		public sealed class Setup : IDisposable
		{
			internal readonly Scale m_scale = new Scale();
			internal readonly MainWindow m_main;

			public Setup()
			{
				File.WriteAllLines(Path.Combine(m_scale.m_sDataDir, "32.txt"), new[] { "0,3,1500,897," });
				try
				{
					m_main = new MainWindow();
					SetUpScale(m_main, m_scale);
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
			}
		}

		private readonly Scale scale;
		private readonly MainWindow main;

		public ScaleTests(Setup setup)
		{
			scale = setup.m_scale;
			main = setup.m_main;
		}

		/// <summary>The scale stand-in as a process of its own on a free port, its tables in a folder.</summary>
		internal sealed class Scale : IDisposable
		{
			public readonly int m_nPort;
			public readonly string m_sDataDir = Path.Combine(Path.GetTempPath(), "ScaleStandIn" + Guid.NewGuid().ToString("N"));
			private readonly Process m_process;

			public Scale()
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				m_nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				Directory.CreateDirectory(m_sDataDir);
				string sExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScaleStandIn", "ScaleStandIn.exe");
				ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", sExe, m_nPort, m_sDataDir));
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

		/// <summary>The scale of the setup: an AC4000 at the stand-in, enabled, as the setup utility saves it.</summary>
		private static void SetUpScale(MainWindow main, Scale scale)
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
			{
				string sBefore = DateTime.Now.ToString("yyyyMMddHHmm");
				RunToEnd(main, "Update Date and Time on Scale");
				string sClock = Assert.Single(scale.Table(3012));
				Assert.True(string.CompareOrdinal(sClock, sBefore) >= 0 && string.CompareOrdinal(sClock, DateTime.Now.ToString("yyyyMMddHHmm")) <= 0, sClock);
			}
		}

		[Fact]
		public void TotalsComeIntoTheDatabaseAndLeaveTheScale()
		{
			{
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
		}

		/// <summary>The rows of the network status list: name, id, status, enabled, connected.</summary>
		private static string[][] StatusRows(MainWindow main, Form screen)
		{
			return main.Run(() => MainWindow.Controls(screen).OfType<ListView>().Where(l => l.Visible)
				.SelectMany(l => l.Items.Cast<ListViewItem>())
				.Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray());
		}

		[Fact]
		public void NetworkStatusShowsTheScaleOnline()
		{
			Form screen = Assert.IsType<ScaleCommsMonitor>(main.Open("Scale Network Status"));
			string[] row = null;
			for (int i = 0; i < 100 && (row == null || row[4] != SlpUtils.GetYesNoString(true)); i++)
			{
				Thread.Sleep(100);
				row = StatusRows(main, screen).SingleOrDefault();
			}
			Assert.Equal(new[] { "Scale1", "1", SlpUtils.GetYesNoString(true), SlpUtils.GetYesNoString(true) },
				new[] { row[0], row[1], row[3], row[4] });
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
			// the PLU records as the scale keeps them, each with its PLU number among its fields
			string[] aRecords = scale.Table(1);
			Assert.Equal(2, aRecords.Length);
			Assert.Contains("11", aRecords[0].Split(','));
			Assert.Contains("12", aRecords[1].Split(','));
		}
	}
}
