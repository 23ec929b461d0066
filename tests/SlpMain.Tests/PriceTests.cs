using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Xunit;

namespace SlpMain.Tests
{
	public class PriceTests
	{
		[Fact]
		public void PriceScreensChangePricesAndBatchPriceChanges()
		{
			using (MainWindow main = new MainWindow())
			{
				Form plus = main.Open("Add/Modify/Delete PLUs");
				main.Click(plus, "Add");
				main.Click(main.Active(), "Save");

				// the PLU's unit price changed in the list; a price that is no number is refused
				Form prices = main.Open("Price Changes");
				main.Run(() =>
				{
					DataGridView grid = MainWindow.Controls(prices).OfType<DataGridView>().Single();
					// typed into the cell, as a user does
					foreach (string sPrice in new[] { "abc", "480" })
					{
						grid.CurrentCell = grid.Rows[0].Cells[2];
						grid.BeginEdit(true);
						grid.EditingControl.Text = sPrice;
						grid.EndEdit();
					}
				});
				main.Click(prices, "Save");
				Assert.Equal(480, main.Read(SlpDataTableId.PLU).Rows.Find(1)["UnitPrice"]);
				Assert.Equal(new[] { "The value of UnitPrice is not valid." }, main.m_aShown);

				// a batch price change is added
				Form batches = main.Open("Batch Price Changes");
				main.Click(batches, "Add");
				main.Click(main.Active(), "Save");
				Assert.Equal(1, main.Read(SlpDataTableId.PriceChanges).Rows.Count);

				Assert.Single(main.m_aShown);
			}
		}
	}
}
