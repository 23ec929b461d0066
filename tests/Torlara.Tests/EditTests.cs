using System.IO;
using System.Linq;
using System.Windows.Forms;
using Publics.Share.Util;
using TORLARA;
using Xunit;

namespace Torlara.Tests
{
	/// <summary>The edit screen (frmEditData), opened from the menu's new entry button.</summary>
	public class EditTests
	{
		/// <summary>A claim for a normal delivery, as a user types it.</summary>
		internal static void Fill(Program85 program, frmEditData edit, string hokenBango = "06130012")
		{
			program.Call(() =>
			{
				void Combo(string name, string value) => Program85.Get<ComboBox>(edit, name).SelectedValue = value;
				void Text(string name, string value) => Program85.Get<TextBox>(edit, name).Text = value;
				void Num(string name, string value) => Program85.Get<UserTextBox_NumOnly>(edit, name).Value = value;
				Combo("cmbTeisyutsusaki", "1");
				Combo("cmbSeidoKbn", "1");
				Combo("cmbFamilyKbn", "1");
				Text("txtHokenBango", hokenBango);
				Text("txtHiHokensyaKigo", "1234");
				Text("txtHiHokensyaBango", "5678");
				Text("txtNinpuSimei", "ヤマダ　ハナコ");
				Combo("cmbSeinenGengo", "4");
				Num("txtSeinenYear", "2"); Num("txtSeinenMonth", "5"); Num("txtSeinenDay", "10");
				Num("txtZaitaiShu", "39");
				Combo("cmbShusanGengo", "5");
				Num("txtShusanYear", "8"); Num("txtShusanMonth", "11"); Num("txtShusanDay", "20");
				Combo("cmbSizanUm", "1");
				Combo("cmbShussanVol", "1");
				Num("txtNyuinNisu", "6");
				Combo("cmbBunbenKbn", "1");
				Combo("cmbSankaIryoSeido", "1");
				Num("txtNyuinRyou", "100000");
				Num("txtBunbenRyou", "300000");
				Num("txtSinseiKanriHoiku", "50000");
				Num("txtKensaYakzaiRyo", "10000");
				Num("txtSyochTeateRyou", "10000");
				Num("txtSankaIryoHosyo", "12000");
				Num("txtDairiJyuriGaku", "482000");
				return 0;
			});
		}

		internal const string RezeptFile = "RezeptData/202612/FWBA001_202612_11234567_2.csv";

		/// <summary>Opens the edit screen for a new entry from the menu (billing month 令和8年12月).</summary>
		internal static frmEditData NewEntry(Program85 program)
		{
			program.Start();
			frmMenu menu = program.Form<frmMenu>();
			program.Call(() =>
			{
				Program85.Get<ComboBox>(menu, "cmbSeikyuNen").SelectedValue = "08";
				Program85.Get<ComboBox>(menu, "cmbSeikyuTuki").SelectedValue = "12";
				return 0;
			});
			program.Post(() => Program85.Get<Button>(menu, "btnNewEntry").PerformClick());
			return program.Form<frmEditData>();
		}

		/// <summary>The save button; a refused save asks nothing and shows its errors in the message area.</summary>
		private static string Refused(Program85 program, frmEditData edit)
		{
			program.Call(() => { Program85.Get<Button>(edit, "btnUpdate").PerformClick(); return 0; });
			Assert.DoesNotContain("登録します。よろしいですか？", program.Shown);
			return program.Call(() => Program85.Get<RichTextBox>(edit, "rtbMessage").Text);
		}

		[Fact]
		public void NewEntryIsSaved()
		{
			using (Program85 program = new Program85())
			{
				frmEditData edit = NewEntry(program);
				Fill(program, edit);
				program.Post(() => Program85.Get<Button>(edit, "btnUpdate").PerformClick());
				program.Message("登録します。よろしいですか？");
				Assert.Equal("登録が完了しました。", program.Message("登録が完了"));
				// the claim file of the billing month, one record a line
				string[] fields = program.Read(RezeptFile).Single().Split(',');
				Assert.Equal(new[] { "1", "06130012", "50812", "1" }, fields.Take(4).Select(f => f.Trim()));
				Assert.Equal("ヤマダ　ハナコ", fields[10]);
				Assert.Equal("4020510", fields[11]);
				Assert.Equal("482000", fields[29]);
				// the screen is cleared for the next entry
				Assert.Equal("", program.Call(() => Program85.Get<TextBox>(edit, "txtHokenBango").Text));
			}
		}

		[Fact]
		public void RequiredItemAndClericalCheckRefuseTheSave()
		{
			using (Program85 program = new Program85())
			{
				frmEditData edit = NewEntry(program);
				Fill(program, edit);
				program.Call(() => Program85.Get<UserTextBox_NumOnly>(edit, "txtZaitaiShu").Value = "");
				Assert.Contains("在胎週数が入力されていません。", Refused(program, edit));
				Assert.Equal(System.Drawing.Color.Pink, program.Call(() => Program85.Get<UserTextBox_NumOnly>(edit, "txtZaitaiShu").BackColor));

				// the format is right, but the amount received does not match the lump sum less the costs
				Fill(program, edit);
				program.Call(() => Program85.Get<UserTextBox_NumOnly>(edit, "txtDairiJyuriGaku").Value = "500000");
				Assert.Contains("総括票チェック", Refused(program, edit));
				Assert.False(File.Exists(Path.Combine(program.Folder, RezeptFile)));
			}
		}

		[Fact]
		public void NumberOnlyBoxTakesDigitsOnly()
		{
			UserTextBox_NumOnly box = new UserTextBox_NumOnly();
			System.Reflection.MethodInfo onChar = typeof(UserTextBox_NumOnly).GetMethod("OnChar", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			KeyPressEventArgs letter = new KeyPressEventArgs('a'), digit = new KeyPressEventArgs('7'), back = new KeyPressEventArgs('\b');
			foreach (KeyPressEventArgs e in new[] { letter, digit, back })
				onChar.Invoke(box, new object[] { e });
			Assert.True(letter.Handled);
			Assert.False(digit.Handled);
			Assert.False(back.Handled);
		}
	}
}
