using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Xunit;

namespace SlpMain.Tests
{
	public class PresetTests
	{
		[Fact]
		public void PresetAndImageScreensSaveTheirRecords()
		{
			using (MainWindow main = new MainWindow())
			{
				var presets = new[]
				{
					("Keyboard Presets", SlpDataTableId.Keyboard, "Name"), ("Memo Presets", SlpDataTableId.MemoPresets, "Name"),
					("SR Presets", SlpDataTableId.SrPresets, "Name"), ("UNI-7 Presets", SlpDataTableId.Uni7Presets, "Name"),
					("Category Presets", SlpDataTableId.CategoryPresets, "Name"),
					("SR Images", SlpDataTableId.SrKeyImage, "ImageName"), ("UNI-7 Images", SlpDataTableId.Uni7KeyImage, "ImageName"),
				};
				foreach (var (sFunction, nTableId, sName) in presets)
				{
					Form list = main.Open(sFunction);
					main.Click(list, "Add");
					main.Edit(main.Active(), sName, sFunction);
					main.Click(main.Active(), "Save");
					Assert.Equal(sFunction, main.Read(nTableId).Rows[0][sName]);
				}
				Assert.Empty(main.m_aShown);
			}
		}
	}
}
