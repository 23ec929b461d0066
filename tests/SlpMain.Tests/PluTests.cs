using System.Data;
using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Xunit;

namespace SlpMain.Tests
{
	public class PluTests
	{
		[Fact]
		public void PluScreenAddsModifiesAndDeletesPlus()
		{
			using (MainWindow main = new MainWindow())
			{
				Form list = main.Open("Add/Modify/Delete PLUs");
				Assert.IsType<PluListForm>(list);

				// add: the sub-screen offers the first unused number
				main.Click(list, "Add");
				Form plu = main.Active();
				Assert.Equal("1", main.Value(plu, "Plu_No"));
				main.Edit(plu, "Plu_No", "1234");
				main.Edit(plu, "UnitPrice", "250");
				main.Click(plu, "Save");
				DataRow saved = main.Read(SlpDataTableId.PLU).Rows.Find(1234);
				Assert.Equal(250, saved["UnitPrice"]);

				// modify the selected PLU
				main.Click(list, "Modify");
				plu = main.Active();
				main.Edit(plu, "UnitPrice", "300");
				main.Click(plu, "Save");
				Assert.Equal(300, main.Read(SlpDataTableId.PLU).Rows.Find(1234)["UnitPrice"]);

				// refused: a number out of range, a number in use, no number; nothing is saved
				main.Click(list, "Add");
				plu = main.Active();
				foreach (string sNo in new[] { "0", "1234", "" })
				{
					main.Edit(plu, "Plu_No", sNo);
					main.Click(plu, "Save");
				}
				Assert.Equal(new[] { "Plu_No 0 is out of range.", "Plu_No 1234 already exists.", "Please enter the Plu_No." }, main.m_aShown);
				Assert.Same(plu, main.Active());
				main.Click(plu, "Cancel");
				Assert.Equal(1, main.Read(SlpDataTableId.PLU).Rows.Count);

				// delete
				main.Click(list, "Delete");
				Assert.Equal(0, main.Read(SlpDataTableId.PLU).Rows.Count);
			}
		}
	}
}
