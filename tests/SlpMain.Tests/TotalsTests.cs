using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Xunit;

namespace SlpMain.Tests
{
	public class TotalsTests
	{
		/// <summary>Sets a PLU's totals of today on scale 1 through the adjustment screen.</summary>
		private static void Adjust(MainWindow main, AdjustProdData adjust, int nPluNo, int nQuantity)
		{
			main.Run(() =>
			{
				adjust.m_aValues[1].Value = nPluNo;
				adjust.m_aValues[2].Value = nQuantity;
				adjust.m_aValues[3].Value = 1500;
				adjust.m_aValues[4].Value = 897;
			});
			main.Click(adjust, "Save");
		}

		private static DataTable Totals(MainWindow main)
		{
			return main.Run(() =>
			{
				Teltavik.Slp.ScaleDb.SlpDbTable table;
				DataTable dt;
				Assert.Equal(SlpErrCode.OK, main.Client.GetProdDataTable(SlpProdTableId.PluProd, out table, out dt));
				return dt;
			});
		}

		[Fact]
		public void TotalsAdjustedShowAndAreDeleted()
		{
			using (MainWindow main = new MainWindow())
			{
				// a PLU's totals set, then set again: one record with the last values
				AdjustProdData adjust = Assert.IsType<AdjustProdData>(main.Open("Adjust Production Totals"));
				Adjust(main, adjust, 7, 3);
				Adjust(main, adjust, 7, 5);
				// a PLU number out of range is refused
				Adjust(main, adjust, 0, 1);
				Assert.Equal(new[] { "Plu_No 0 is out of range." }, main.m_aShown);
				main.m_aShown.Clear();

				ProdTotalsForm totals = Assert.IsType<PluProdForm>(main.Open("PLU Total"));
				DataRow row = main.Run(() => totals.m_dataTable.Rows.Cast<DataRow>().Single());
				Assert.Equal(new object[] { "7", "5", "1500", "897" }, new[] { row["Plu_No"], row["Quantity"], row["Weight"], row["Price"] });
				// the totals of other dates are left out
				main.Run(() => { totals.m_dateFrom.Value = totals.m_dateTo.Value = DateTime.Today.AddDays(1); totals.ShowRecords(); });
				Assert.Equal(0, main.Run(() => totals.m_dataTable.Rows.Count));
				Assert.Empty(main.m_aShown);

				// the totals deleted from the database once the question is answered OK; a cancel keeps them
				main.Open("Delete Totals From Database");
				Assert.Equal(new[] { "MsgAskDelDbProd" }, main.m_aShown);
				Assert.Equal(1, Totals(main).Rows.Count);
				main.m_bConfirm = true;
				main.Open("Delete Totals From Database");
				Assert.Equal(0, Totals(main).Rows.Count);
			}
		}

		[Fact]
		public void RecordsDeletedByRange()
		{
			using (MainWindow main = new MainWindow())
			{
				// three PLUs, imported as the scheduled import does
				string sFile = System.IO.Path.Combine(main.m_server.m_sWorkDirectory, "Plus.csv");
				System.IO.File.WriteAllLines(sFile, new[] { "Plu_No,UnitPrice", "1,100", "2,200", "3,300" });
				main.Run(() =>
				{
					SlpSetupImport import = new SlpSetupImport { m_sFilePath = sFile, m_nImportData = (int)SlpDataTableId.PLU, m_bSendToScales = false };
					int nReqId;
					System.Collections.ArrayList aScaleIds, aCmds;
					Assert.Equal(SlpErrCode.OK, new Teltavik.Slp.AppLogic.TextImport(main.Client, import).DoImport(out nReqId, null, false, out aScaleIds, out aCmds));
				});
				DeleteRange delete = Assert.IsType<DeleteRange>(main.Open("Delete Records"));
				// a range that ends before it starts is refused
				main.Run(() => { delete.m_numStart.Value = 2; delete.m_numEnd.Value = 1; });
				main.Click(delete, "Delete");
				Assert.Equal(new[] { "2 to 1 is no valid range." }, main.m_aShown);
				Assert.Equal(3, main.Read(SlpDataTableId.PLU).Rows.Count);
				main.Run(() => { delete.m_numStart.Value = 1; delete.m_numEnd.Value = 2; });
				main.Click(delete, "Delete");
				Assert.Equal(new object[] { 3 }, main.Read(SlpDataTableId.PLU).Rows.Cast<DataRow>().Select(r => r["Plu_No"]));
			}
		}
	}
}
