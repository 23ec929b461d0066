using System.Data;
using System.Windows.Forms;
using Teltavik.Slp.ScaleDb;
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
				Form screen = main.Open("Add/Modify/Delete PLUs");
				Assert.IsType<PluListForm>(screen);
				System.Console.WriteLine(string.Join(",", main.Functions()));
			}
		}
	}
}
