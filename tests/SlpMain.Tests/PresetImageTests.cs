using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Xunit;

namespace SlpMain.Tests
{
	public class PresetImageTests
	{
		[Fact]
		public void PresetAndImageScreensSaveTheirRecords()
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

				// a small image file, taken through the file dialog
				string sFile = Path.Combine(main.m_server.m_sWorkDirectory, "Logo.png");
				using (Bitmap bitmap = new Bitmap(4, 4))
					bitmap.Save(sFile, ImageFormat.Png);
				main.AnswerFileDialog(sFile);
				var images = new[]
				{
					("Net4 Images", SlpDataTableId.Net4Image), ("UNI-8 Images", SlpDataTableId.Uni8Image), ("UNI-10 Images", SlpDataTableId.Uni10Image),
				};
				foreach (var (sFunction, nTableId) in images)
				{
					main.Click(main.Open(sFunction), "Load Image");
					System.Data.DataRow row = main.Read(nTableId).Rows.Cast<System.Data.DataRow>().Single();
					Assert.Equal("Logo", row["ImageName"]);
					Assert.Equal(File.ReadAllBytes(sFile), row["ImageData"]);
				}
				Assert.Empty(main.m_aShown);
			}
		}
	}
}
