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

		[Fact]
		public void MedicalInformationIsCheckedAndRegisteredAtTheFirstStart()
		{
			using (Program85 program = new Program85(medicalInfo: false))
			{
				program.Start();
				frmMedicalInfo info = program.Form<frmMedicalInfo>();
				string Kakutei(string bunbenKikan)
				{
					program.Call(() =>
					{
						Program85.Get<ComboBox>(info, "cmbFuken").SelectedValue = "13";
						Program85.Get<ComboBox>(info, "cmbKabetu").SelectedValue = "1";
						Program85.Get<TextBox>(info, "txtKikanCD").Text = "1234567";
						Program85.Get<TextBox>(info, "txtKikanName").Text = "テスト産院";
						Program85.Get<TextBox>(info, "txtBunbenKikancd").Text = bunbenKikan;
						Program85.Get<RichTextBox>(info, "rtbMessage").Text = "";
						return 0;
					});
					program.Post(() => Program85.Get<Button>(info, "btnKakutei").PerformClick());
					string text = "";
					for (int i = 0; i < 50 && text == "" && !info.IsDisposed; i++)
					{
						System.Threading.Thread.Sleep(100);
						text = program.Call(() => Program85.Get<RichTextBox>(info, "rtbMessage").Text);
					}
					return text;
				}
				// the delivery facility number's own rules: 00, a kind 1-3, the prefecture
				Assert.Contains("分娩機関管理番号の1～2桁目は00を入力してください。", Kakutei("0141300001"));
				Assert.Contains("分娩機関管理番号の4～5桁目は都道府県コードを入力してください。", Kakutei("0022700001"));
				Assert.False(File.Exists(Path.Combine(program.Folder, "MedicalInfo/MedicalInfo.csv")));

				Kakutei("0021300001");
				Assert.Equal("医療機関等基本情報を作成しました。", program.Message("医療機関等基本情報を作成"));
				Assert.Equal(new[] { "'都道府県コード,医療機関等コード,科別,分娩機関管理番号,医療機関等名称", "13,1234567,1,0021300001,テスト産院" },
					program.Read("MedicalInfo/MedicalInfo.csv"));
				frmMenu menu = program.Form<frmMenu>();
				for (int i = 0; i < 50 && !program.Call(() => Program85.Get<Button>(menu, "btnNewEntry").Enabled); i++)
					System.Threading.Thread.Sleep(100);
				Assert.True(program.Call(() => Program85.Get<Button>(menu, "btnNewEntry").Enabled));
				Assert.Equal("テスト産院", Publics.Share.WM.Util.CommWMInfo.IryoKikanName);
			}
		}
	}
}
