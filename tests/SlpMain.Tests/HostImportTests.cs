using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;
using Xunit;

namespace SlpMain.Tests
{
	/// <summary>Import Host Data from the menu, with the scales of ScaleTests.</summary>
	public class HostImportTests : IClassFixture<ScaleTests.Setup>
	{
		private readonly ScaleTests.Setup setup;

		public HostImportTests(ScaleTests.Setup setup)
		{
			this.setup = setup;
		}

		/// <summary>
		/// Runs Import Host Data for the customer code on the file, typed into the menu's file dialog: its folder first
		/// (the dialog may start in a folder that is gone), then its name. The imported file's backup goes to the work folder.
		/// </summary>
		private void ImportHostFile(string sCustCode, string sFile)
		{
			MainWindow main = setup.m_main;
			main.Run(() =>
			{
				theApp.theSetup.m_GeneralSettings.m_sCustomerCode = sCustCode;
				theApp.theSetup.m_GeneralSettings.m_sBackupDir = main.m_server.m_sWorkDirectory;
				main.Call("ImportXml");
			});
			bool bTyped = false;
			main.m_dialog = dlg =>
			{
				// an import's progress starts on the activation a window manager gives it (none under Xvfb)
				if (dlg is ImportProgressShow)
				{
					typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { EventArgs.Empty });
					return true;
				}
				ComboBox name = MainWindow.Controls(dlg).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
				Button open = MainWindow.Controls(dlg).OfType<Button>().FirstOrDefault(b => b.Text == "Open");
				if (name == null || open == null || bTyped)
					return bTyped;
				bTyped = true;
				dlg.BeginInvoke((Action)(() =>
				{
					name.Text = Path.GetDirectoryName(sFile);
					open.PerformClick();
					name.Text = sFile;
					open.PerformClick();
				}));
				return true;
			};
			main.m_aShown.Clear();
			main.Open("Import Host Data");
			main.m_dialog = null;
			Assert.Equal(new[] { "Process Completed." }, main.m_aShown);
		}

		/// <summary>The stored PLUs as number:price:description lines.</summary>
		private string[] StoredPlus(params int[] aPluNos)
		{
			DataTable dt = setup.m_main.Read(SlpDataTableId.PLU);
			return aPluNos.Select(n => dt.Rows.Find(n)).Select(r => r == null ? null
				: r["Plu_No"] + ":" + r["UnitPrice"] + ":" + SlpDescTextUtils.GetAsText(r["DescText"] as string).Replace("\r\n", "|")).ToArray();
		}

		/// <summary>Waits for the PLUs on the AC4000 and the UNI-7.</summary>
		private void AssertSent(params string[] aPluNos)
		{
			foreach (ScaleTests.Scale scale in new[] { setup.m_scale, setup.m_uni7 })
			{
				for (int i = 0; i < 100 && !aPluNos.All(n => scale.Table(1).Any(r => r.Split(',').Contains(n))); i++)
					Thread.Sleep(100);
				foreach (string sPluNo in aPluNos)
					Assert.Contains(scale.Table(1), r => r.Split(',').Contains(sPluNo));
			}
		}

		[Fact]
		public void SylaVikHostFileStoresAndSendsThePlus()
		{
			// the column titles, then a line a PLU: its number, price and description lines
			string sFile = Path.Combine(setup.m_main.m_server.m_sWorkDirectory, "SylaVik.csv");
			File.WriteAllLines(sFile, new[] { "Cmd,Plu_No,UnitPrice,DescLarge,DescSmall1", "A,6101,1299,Lamb,Chops", "A,6102,899,Beef mince," });
			ImportHostFile("SYLAVIK", sFile);
			Assert.Equal(new[] { "6101:1299:Lamb|Chops", "6102:899:Beef mince" }, StoredPlus(6101, 6102));
			AssertSent("6101", "6102");
		}

		[Fact]
		public void AveioentHostFileStoresAndSendsPlusAboveTheOldLimit()
		{
			// PLU number, description, ..., unit price: numbers above the 255 the setup's PLU fields hold
			string sFile = Path.Combine(setup.m_main.m_server.m_sWorkDirectory, "plu20261216101500.txt");
			File.WriteAllLines(sFile, new[] { "5701|Rye bread|0|000350|2|1|0|0|1|1", "5702|Sourdough|0|000420|1|1|0|0|1|1" });
			ImportHostFile("AVEIOENT", sFile);
			Assert.Equal(new[] { "5701:350:Rye bread", "5702:420:Sourdough" }, StoredPlus(5701, 5702));
			AssertSent("5701", "5702");
		}

		[Fact]
		public void CaldaTixHostFileStoresAndSendsThePlusWithTheirDescriptions()
		{
			string sFile = Path.Combine(setup.m_main.m_server.m_sWorkDirectory, "CaldaTix.csv");
			File.WriteAllLines(sFile, new[] { "Plu_No,UnitPrice,Tare,DescText", "5101,1299,5,Oolong tea", "5102,899,0,Green tea" });
			ImportHostFile("CALDATIX", sFile);
			Assert.Equal(new[] { "5101:1299:Oolong tea", "5102:899:Green tea" }, StoredPlus(5101, 5102));
			AssertSent("5101", "5102");
		}
	}
}
