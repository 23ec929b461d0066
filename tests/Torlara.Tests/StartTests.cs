using System.IO;
using System.Linq;
using System.Windows.Forms;
using TORLARA;
using Xunit;

namespace Torlara.Tests
{
	public class StartTests
	{
		[Fact]
		public void MenuOpensAndASecondStartIsRefused()
		{
			using (Program85 program = new Program85())
			{
				program.Start();
				frmMenu menu = program.Form<frmMenu>();
				// the medical information file was read and the billing month offered
				Assert.True(program.Call(() => Program85.Get<Button>(menu, "btnSearch").Enabled));
				Assert.Equal("テスト産院", Publics.Share.WM.Util.CommWMInfo.IryoKikanName);
				Assert.NotEqual("", program.Call(() => Program85.Get<ComboBox>(menu, "cmbSeikyuTuki").Text));
				Assert.Empty(program.Shown);

				using (Program85 second = Program85.StartAgain(program))
				{
					Assert.Equal("既にプログラムが起動しています。", second.Message("既に"));
					Assert.True(second.Ended());
				}
				Assert.True(program.Call(() => menu.Visible));
				string log = Directory.GetFiles(Path.Combine(program.Folder, "log"), "*.log", SearchOption.AllDirectories).Single();
				Assert.Contains("MWMA0001I", File.ReadAllText(log, Program85.SJIS));
			}
		}

		[Fact]
		public void WithoutTheMedicalInformationFileTheClaimButtonsStayOff()
		{
			using (Program85 program = new Program85(medicalInfo: false))
			{
				program.Start();
				program.Message("医療機関等基本情報が登録されていません。");
				// the registration screen opens first; closed without saving, the menu offers no claims
				frmMedicalInfo info = program.Form<frmMedicalInfo>();
				program.Call(() => { info.Close(); return 0; });
				frmMenu menu = program.Form<frmMenu>();
				for (int i = 0; i < 50 && program.Call(() => Program85.Get<RichTextBox>(menu, "rtbMessage").Text) == ""; i++)
					System.Threading.Thread.Sleep(100);
				Assert.False(program.Call(() => Program85.Get<Button>(menu, "btnNewEntry").Enabled));
				Assert.False(program.Call(() => Program85.Get<Button>(menu, "btnSearch").Enabled));
				Assert.True(program.Call(() => Program85.Get<Button>(menu, "btnMedicalInfo").Enabled));
				Assert.Contains("医療機関等基本情報を登録してください。", program.Call(() => Program85.Get<RichTextBox>(menu, "rtbMessage").Text));
			}
		}
	}
}
