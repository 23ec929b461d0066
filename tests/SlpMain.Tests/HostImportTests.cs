using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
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

		[Fact]
		public void SylaVikHostFileStoresAndSendsThePlus()
		{
			MainWindow main = setup.m_main;
			// the column titles, then a line a PLU: its number, price and description lines
			string sFile = Path.Combine(main.m_server.m_sWorkDirectory, "SylaVik.csv");
			File.WriteAllLines(sFile, new[] { "Cmd,Plu_No,UnitPrice,DescLarge,DescSmall1", "A,6101,1299,Lamb,Chops", "A,6102,899,Beef mince," });
			main.Run(() => { theApp.theSetup.m_GeneralSettings.m_sCustomerCode = "SYLAVIK"; main.Call("ImportXml"); });
			// the file typed into the menu's file dialog: its folder first (the dialog may start in a
			// folder that is gone), then its name
			bool bTyped = false;
			main.m_dialog = dlg =>
			{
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
			main.Open("Import Host Data");
			main.m_dialog = null;
			Assert.Equal(new[] { "Process Completed." }, main.m_aShown);
			Assert.Equal(new[] { "6101:1299:Lamb|Chops", "6102:899:Beef mince" },
				main.Read(SlpDataTableId.PLU).Rows.Cast<DataRow>().OrderBy(r => (int)r["Plu_No"])
					.Select(r => r["Plu_No"] + ":" + r["UnitPrice"] + ":" + SlpDescTextUtils.GetAsText(r["DescText"] as string).Replace("\r\n", "|")));
			// sent to the AC4000 and the UNI-7
			foreach (ScaleTests.Scale scale in new[] { setup.m_scale, setup.m_uni7 })
			{
				for (int i = 0; i < 100 && !scale.Table(1).Any(r => r.Split(',').Contains("6102")); i++)
					Thread.Sleep(100);
				Assert.Contains(scale.Table(1), r => r.Split(',').Contains("6101"));
				Assert.Contains(scale.Table(1), r => r.Split(',').Contains("6102"));
			}
		}
	}
}
