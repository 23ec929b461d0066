using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Xunit;

namespace SlpMain.Tests
{
	public class PresetTests
	{
		[Fact]
		public void PresetScreensSaveTheirRecords()
		{
			using (MainWindow main = new MainWindow())
			{
				var presets = new[]
				{
					("Keyboard Presets", SlpDataTableId.Keyboard), ("Memo Presets", SlpDataTableId.MemoPresets),
					("SR Presets", SlpDataTableId.SrPresets), ("UNI-7 Presets", SlpDataTableId.Uni7Presets),
				};
				foreach (var (sFunction, nTableId) in presets)
				{
					Form list = main.Open(sFunction);
					main.Click(list, "Add");
					main.Edit(main.Active(), "Name", sFunction);
					main.Click(main.Active(), "Save");
					Assert.Equal(sFunction, main.Read(nTableId).Rows[0]["Name"]);
				}
				Assert.Empty(main.m_aShown);
			}
		}
	}
}
