using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Xunit;

namespace SlpMain.Tests
{
	public class MessageTests
	{
		[Fact]
		public void MessageScreensSaveTheirTexts()
		{
			using (MainWindow main = new MainWindow())
			{
				var screens = new[]
				{
					("Extra Message1", SlpDataTableId.ExtraMsg1), ("Free Message1", SlpDataTableId.FreeMsg1),
					("Coupon", SlpDataTableId.Coupon), ("Comment", SlpDataTableId.Comment),
					("Storage Temperature", SlpDataTableId.StoreTemp),
					("Storage Instructions", SlpDataTableId.StoreInstruct), ("Origin", SlpDataTableId.Origin),
					("POP Message", SlpDataTableId.PopMsg), ("Free Message Name", SlpDataTableId.FreeMsgName),
				};
				foreach (var (sFunction, nTableId) in screens)
				{
					Form list = main.Open(sFunction);
					main.Click(list, "Add");
					Form record = main.Active();
					main.Edit(record, "Message_No", "1");
					main.Edit(record, "DescText", sFunction + " text");
					main.Click(record, "Save");
					System.Data.DataRow row = main.Read(nTableId).Rows.Find(1);
					Assert.True(row != null, sFunction + " " + string.Join("|", main.m_aShown));
					Assert.Equal(sFunction + " text", row["DescText"]);
				}
				// the advertisement (scroll) messages
				Form scroll = main.Open("Advertisement Messages");
				main.Click(scroll, "Add");
				main.Click(main.Active(), "Save");
				Assert.Equal(1, main.Read(SlpDataTableId.ScrollMsg).Rows.Count);

				// a message number the table does not hold is refused
				Form extra = main.Open("Extra Message1");
				main.Click(extra, "Add");
				main.Edit(main.Active(), "Message_No", "0");
				main.Click(main.Active(), "Save");
				Assert.Equal(new[] { "Message_No 0 is out of range." }, main.m_aShown);
			}
		}
	}
}
