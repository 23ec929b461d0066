using System.Linq;
using System.Windows.Forms;
using TORLARA;
using Xunit;

namespace Torlara.Tests
{
	/// <summary>The search screen (frmSearchData), opened from the menu, over the claim file of 令和8年12月.</summary>
	public class SearchTests
	{
		internal static frmSearchData Open(Program85 program)
		{
			program.Write(EditTests.RezeptFile, MakeFileTests.Records);
			program.Start();
			frmMenu menu = program.Form<frmMenu>();
			program.Post(() => Program85.Get<Button>(menu, "btnSearch").PerformClick());
			frmSearchData search = program.Form<frmSearchData>();
			program.Call(() =>
			{
				Program85.Get<ComboBox>(search, "cmbSeikyuNen").SelectedValue = "08";
				Program85.Get<ComboBox>(search, "cmbSeikyuTuki").SelectedValue = "12";
				return 0;
			});
			return search;
		}

		internal static string Search(Program85 program, frmSearchData search, string from, string to)
		{
			return program.Call(() =>
			{
				Program85.Get<TextBox>(search, "txtHokenshaBangoFrom").Text = from;
				Program85.Get<TextBox>(search, "txtHokenshaBangoTo").Text = to;
				Program85.Get<Button>(search, "btnSearch").PerformClick();
				return Program85.Get<RichTextBox>(search, "rtbMessage").Text;
			});
		}

		[Fact]
		public void SearchListsTheMatchingRows()
		{
			using (Program85 program = new Program85())
			{
				frmSearchData search = Open(program);
				Assert.Equal("", Search(program, search, "", ""));
				Assert.Equal("2", program.Call(() => Program85.Get<Label>(search, "lblHitKensu").Text));

				// insurer number range and destination
				Assert.Equal("", Search(program, search, "06000000", "06999999"));
				string[] names = program.Call(() => Program85.Get<DataGridView>(search, "dgvKekka").Rows.Cast<DataGridViewRow>()
					.Select(r => (string)((System.Data.DataRowView)r.DataBoundItem)["NINPU_SIMEI"]).ToArray());
				Assert.Equal(new[] { "ヤマダ　ハナコ" }, names);
				program.Call(() => Program85.Get<ComboBox>(search, "cmbTeisyutsusaki").SelectedValue = "2");
				Search(program, search, "", "");
				Assert.Equal("1", program.Call(() => Program85.Get<Label>(search, "lblHitKensu").Text));
			}
		}

		[Fact]
		public void WrongConditionsAreRefused()
		{
			using (Program85 program = new Program85())
			{
				frmSearchData search = Open(program);
				Assert.Contains("保険者番号(自)は数字で入力してください。", Search(program, search, "06a", ""));
				Assert.Contains("保険者番号(自)は保険者番号(至)以下で入力してください。", Search(program, search, "06999999", "06000000"));
				program.Call(() => Program85.Get<ComboBox>(search, "cmbSeikyuTuki").SelectedIndex = -1);
				Assert.Equal("MWMA0236E：請求年月に未入力があります。", Search(program, search, "", "").Trim());
				// no claim file for the month
				program.Call(() => Program85.Get<ComboBox>(search, "cmbSeikyuTuki").SelectedValue = "11");
				Assert.Contains("分の電子レセプトデータが存在しません。", Search(program, search, "", ""));
			}
		}

		[Fact]
		public void ChangedRowIsSavedToTheClaimFile()
		{
			using (Program85 program = new Program85())
			{
				frmSearchData search = Open(program);
				Search(program, search, "", "");
				program.Call(() =>
				{
					DataGridView grid = Program85.Get<DataGridView>(search, "dgvKekka");
					grid.ClearSelection();
					grid.Rows[1].Selected = true;
					return 0;
				});
				program.Post(() => Program85.Get<Button>(search, "btnChange").PerformClick());
				frmEditData edit = program.Form<frmEditData>();
				Assert.Equal("00138016", program.Call(() => Program85.Get<TextBox>(edit, "txtHokenBango").Text.Trim()));
				program.Call(() => Program85.Get<TextBox>(edit, "txtHiHokensyaBango").Text = "99");
				program.Post(() => Program85.Get<Button>(edit, "btnUpdate").PerformClick());
				program.Message("更新します。よろしいですか？");
				program.Message("更新が完了しました。");

				string[] lines = program.Read(EditTests.RezeptFile);
				Assert.Equal(MakeFileTests.Records[0], lines[0]);
				string[] changed = lines[1].Split(',');
				Assert.Equal(new[] { "00138016", "5", "99", "スズキ　ハナコ" }, new[] { changed[1].Trim(), changed[8], changed[9], changed[10] });
			}
		}
	}
}
