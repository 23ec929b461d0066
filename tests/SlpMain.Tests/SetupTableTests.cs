using System.Data;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Xunit;

namespace SlpMain.Tests
{
	public class SetupTableTests
	{
		[Fact]
		public void SetupScreensSaveTheirRecords()
		{
			using (MainWindow main = new MainWindow())
			{
				// an operator, named, then a second one refused under the same number
				Form list = main.Open("Operators");
				main.Click(list, "Add");
				Form record = main.Active();
				main.Edit(record, "OperatorName", "Anna");
				main.Click(record, "Save");
				Assert.Equal("Anna", main.Read(SlpDataTableId.Operators).Rows.Find(1)["OperatorName"]);
				main.Click(list, "Add");
				record = main.Active();
				main.Edit(record, "Operator_No", "1");
				main.Click(record, "Save");
				Assert.Equal(new[] { "Operator_No 1 already exists." }, main.m_aShown);

				// each setup table's screen adds a record with the table's defaults
				var screens = new[]
				{
					("Store Setting", SlpDataTableId.StoreSettings), ("Department Names", SlpDataTableId.DeptName),
					("Group Names", SlpDataTableId.GroupName), ("Unit Type", SlpDataTableId.UnitType),
					("Currency", SlpDataTableId.Currency), ("Tax", SlpDataTableId.Tax),
					("Scheme Table", SlpDataTableId.Scheme), ("Gen Table", SlpDataTableId.Gen),
					("Lookup Table", SlpDataTableId.Lookup), ("Cooking Time", SlpDataTableId.CookingTime),
					("Stamp Price", SlpDataTableId.CouponPrice),
					("Exchange Rate", SlpDataTableId.ExchangeRate), ("EU Allergen Settings", SlpDataTableId.Allergen),
					("Receipt Description", SlpDataTableId.ReceiptDescription),
				};
				foreach (var (sFunction, nTableId) in screens)
				{
					list = main.Open(sFunction);
					main.Click(list, "Add");
					main.Click(main.Active(), "Save");
					int n = main.Read(nTableId).Rows.Count;
					Assert.True(n == 1, sFunction + " " + n + " " + string.Join("|", main.m_aShown));
				}
				// a traceability lot under the number typed
				list = main.Open("Traceability Data");
				main.Click(list, "Add");
				main.Edit(main.Active(), "LotNo", "L100");
				main.Click(main.Active(), "Save");
				Assert.NotNull(main.Read(SlpDataTableId.Traceability).Rows.Find("L100"));
				Assert.Single(main.m_aShown);
			}
		}
	}
}
