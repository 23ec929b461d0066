using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Xunit;

namespace SlpMain.Tests
{
	public class PriceTests
	{
		[Fact]
		public void PriceScreensChangePricesBatchPriceChangesAndCampaigns()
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

				// a campaign is added
				Form campaigns = main.Open("Campaigns");
				main.Click(campaigns, "Add");
				main.Edit(main.Active(), "Camp_Name", "Summer");
				main.Click(main.Active(), "Save");
				Assert.Equal("Summer", main.Read(SlpDataTableId.Campaigns).Rows.Find(1)["Camp_Name"]);

				Assert.Single(main.m_aShown);

				// batch mode allowed to the user-less login, as the menu offers it: the server makes a new
				// batch, whose database is a Jet file, which Mono cannot open
				Form batchMode = main.Open("Batch Mode");
				main.Click(batchMode, "Start Batch Mode");
				Assert.Equal("DbOpenError", main.m_aShown.Last());
				Assert.False(main.Run(() => main.Client.IsBatchMode));
			}
		}
	}
}
