using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpAdvanceTools;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools.Indicator;
using Xunit;

namespace SlpMain.Tests
{
	public class IndicatorTests
	{
		[Fact]
		public void IndicatorScreensSaveAndShowTheirRecords()
		{
			using (MainWindow main = new MainWindow())
			{
				// two indicators beside the UNI-7, one weighing, one blending
				main.Run(() =>
				{
					theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Add(new SlpIz7000ScaleDef { m_nId = 2, m_sName = "Scale2" });
					theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Add(new SlpIz7000ScaleDef { m_nId = 3, m_sName = "Scale3", m_nScaleSpecification = ScaleSpecification.Blend });
					theApp.theSetup.UpdateSupportedFunctions();
				});
				// the menu follows the setup once it is refreshed
				Assert.DoesNotContain("IndicatorItem", main.Functions());
				main.Open("Refresh Setup Data");
				Assert.Contains("IndicatorItem", main.Functions());

				var screens = new[]
				{
					("IndicatorItem", SlpDataTableId.IzItem), ("IndicatorBlend", SlpDataTableId.IzBlend),
					("IndicatorManufacturer", SlpDataTableId.IzManufacturer), ("IndicatorTare", SlpDataTableId.IzTare),
					("IndicatorFree1", SlpDataTableId.IzFreeMsg1), ("IndicatorFree5", SlpDataTableId.IzFreeMsg5),
					("IndicatorInstruction", SlpDataTableId.IzInstruction), ("IndicatorOperator", SlpDataTableId.IzOperator),
				};
				foreach (var (sFunction, nTableId) in screens)
				{
					Form list = main.Open(sFunction);
					main.Click(list, "Add");
					main.Click(main.Active(), "Save");
					int n = main.Read(nTableId).Rows.Count;
					Assert.True(n == 1, sFunction + " " + n + " " + string.Join("|", main.m_aShown));
				}
				Assert.Empty(main.m_aShown);

				// the item list report shows the item saved
				ItemForm items = Assert.IsType<ItemForm>(main.Open("IndicatorItemList"));
				Assert.Equal(1, main.Run(() => items.m_dataTable.Rows.Count));

				// the production totals list the indicators' records of the dates chosen
				main.Run(() =>
				{
					ArrayList aRecord = new ArrayList { DateTime.Today, DateTime.Now, 2, "LOT7" };
					ArrayList aModified, aDeleted;
					Assert.Equal(SlpErrCode.OK, main.Client.SubmitRecordAddsIzProd(SlpProdTableId.IzTransaction, new ArrayList { 0, 1, 2, 3 },
						new ArrayList { aRecord }, new ArrayList(), out aModified, out aDeleted));
				});
				ProductionTotalsForm totals = Assert.IsType<ProductionTotalsForm>(main.Open("IndicatorProductionTotals"));
				DataRow row = main.Run(() => totals.m_dataTable.Rows.Cast<DataRow>().Single());
				Assert.Equal("LOT7", row["Lot"]);
				main.Run(() => { totals.m_dateFrom.Value = totals.m_dateTo.Value = DateTime.Today.AddDays(-1); totals.ShowRecords(); });
				Assert.Equal(0, main.Run(() => totals.m_dataTable.Rows.Count));
				Assert.Empty(main.m_aShown);
			}
		}

		[Fact]
		public void SetupUtilityHelpAndAbout()
		{
			using (MainWindow main = new MainWindow())
			{
				try
				{
					// the setup utility is a function of the lite version
					main.Run(() => { theApp.m_bIsLiteVersion = true; });
					main.Open("Refresh Setup Data");
					Assert.Contains("Setup Utility", main.Functions());

					// a value that is no number is refused, a number is saved
					int nCalls = 0;
					bool bBusy = false;
					// the dialog's work runs after the answer, so that the message it shows is answered too
					main.m_dialog = dlg =>
					{
						if (!(dlg is SetupUtility) || bBusy)
							return bBusy;
						bBusy = true;
						dlg.BeginInvoke((Action)(() =>
						{
							DataGridView grid = MainWindow.Controls(dlg).OfType<DataGridView>().Single();
							grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "m_nStartDayOfWeek").Cells[1].Value = nCalls++ == 0 ? "x" : "3";
							dlg.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
							if (nCalls > 1)
								dlg.Close();
							bBusy = false;
						}));
						return true;
					};
					main.Open("Setup Utility");
					Assert.Equal(2, nCalls);
					Assert.Equal(new[] { "MsgOutOfRange m_nStartDayOfWeek" }, main.m_aShown);
					Assert.Equal(3, main.Run(() => theApp.theSetup.m_GeneralSettings.m_nStartDayOfWeek));
				}
				finally
				{
					theApp.m_bIsLiteVersion = false;
				}
				main.m_aShown.Clear();

				AboutSetupUtil about = Assert.IsType<AboutSetupUtil>(main.Open("About SLP-V"));
				Assert.Contains(main.Run(() => MainWindow.Controls(about).OfType<Label>().Select(l => l.Text).ToList()), s => s.StartsWith("Version "));

				// the help file is opened through Windows' HTML Help, which Mono does not have: nothing shows, nothing fails
				main.Open("Help");
				Assert.Empty(main.m_aShown);
			}
		}
	}
}
