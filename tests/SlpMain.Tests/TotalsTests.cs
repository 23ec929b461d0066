using System.Data;
using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Xunit;

namespace SlpMain.Tests
{
	public class TotalsTests
	{
		[Fact]
		public void TotalsAndRecordDeletionScreensWork()
		{
			using (MainWindow main = new MainWindow())
			{
				Form plus = main.Open("Add/Modify/Delete PLUs");
				for (int i = 0; i < 3; i++)
				{
					main.Click(plus, "Add");
					main.Click(main.Active(), "Save");
				}

				// PLUs 1 to 2 deleted; a range backwards is refused
				Form delete = main.Open("Delete Records");
				foreach (string[] range in new[] { new[] { "2", "1" }, new[] { "1", "2" } })
				{
					main.Run(() =>
					{
						MainWindow.Controls(delete).OfType<TextBox>().Single(t => t.Name == "Start").Text = range[0];
						MainWindow.Controls(delete).OfType<TextBox>().Single(t => t.Name == "End").Text = range[1];
					});
					main.Click(delete, "Delete");
				}
				Assert.Equal(new object[] { 3 }, main.Read(SlpDataTableId.PLU).Rows.Cast<DataRow>().Select(r => r["Plu_No"]));
				Assert.Equal(new[] { "Please enter a valid range of record numbers." }, main.m_aShown);

				// the PLU totals listed from the database, then deleted there
				Form totals = main.Open("PLU Total");
				Assert.Equal(0, main.Run(() => MainWindow.Controls(totals).OfType<DataGridView>().Single().Rows.Count));
				main.m_bConfirm = true;
				main.Open("Delete Totals From Database");
				Assert.Equal(2, main.m_aShown.Count);
			}
		}
	}
}
