using System.IO;
using System.Linq;
using System.Windows.Forms;
using TORLARA;
using Xunit;

namespace Torlara.Tests
{
	/// <summary>The make-file screen (frmMakeFile), opened from the menu for the billing month 令和8年12月.</summary>
	public class MakeFileTests
	{
		/// <summary>A record as the edit screen saves it (destination 1), and one for destination 2.</summary>
		internal static readonly string[] Records =
		{
			"1,06130012,50812,1,,,1,1,1234,5678,ヤマダ　ハナコ,4020510,39,5081120,1,1,6,1,100000,0,0,300000,50000,10000,10000,12000,0,0,482000,482000,",
			"2,00138016,50812,1,,,2,1,5,6,スズキ　ハナコ,4030101,40,5081125,1,1,7,1,100000,0,0,300000,50000,10000,10000,12000,0,0,482000,464000,",
		};

		internal static frmMakeFile Open(Program85 program)
		{
			program.Start();
			frmMenu menu = program.Form<frmMenu>();
			program.Call(() =>
			{
				Program85.Get<ComboBox>(menu, "cmbSeikyuNen").SelectedValue = "08";
				Program85.Get<ComboBox>(menu, "cmbSeikyuTuki").SelectedValue = "12";
				return 0;
			});
			program.Post(() => Program85.Get<Button>(menu, "btnMakeFile").PerformClick());
			return program.Form<frmMakeFile>();
		}

		[Fact]
		public void FileOfTheDestinationIsWritten()
		{
			using (Program85 program = new Program85())
			{
				program.Write(EditTests.RezeptFile, Records);
				frmMakeFile make = Open(program);
				Assert.Equal("11234567.UKE", program.Call(() => Program85.Get<TextBox>(make, "txtFileName").Text));
				Assert.Equal("1", program.Call(() => Program85.Get<Label>(make, "lblKensu").Text));
				program.Post(() => Program85.Get<Button>(make, "btnHozon").PerformClick());
				Assert.Equal("請求データ（令和08年12月分）を作成しました。", program.Message("請求データ"));

				// control row, count row, the destination's one record, end row
				string[] lines = program.Read("SeikyuData/202612/11234567.UKE");
				Assert.Equal(4, lines.Length);
				Assert.StartsWith("1,1,1,0,2,1311234567,0021300001,", lines[0]);
				Assert.Equal("2,2,7111,50812,1311234567,0021300001,1,1,482000", lines[1]);
				Assert.Equal("2,3,7121," + Records[0].Substring(2), lines[2]);
				Assert.Equal("3,4", lines[3]);
			}
		}

		[Fact]
		public void NoRecordsOfTheDestinationLeaveNothingToSave()
		{
			using (Program85 program = new Program85())
			{
				program.Write(EditTests.RezeptFile, Records[1]);
				frmMakeFile make = Open(program);
				Assert.Equal("0", program.Call(() => Program85.Get<Label>(make, "lblKensu").Text));
				Assert.False(program.Call(() => Program85.Get<Button>(make, "btnHozon").Enabled));
				Assert.Contains("対象のデータが0件です。", program.Call(() => Program85.Get<RichTextBox>(make, "rtbMessage").Text));
			}
		}

		[Fact]
		public void ARecordThatCannotBeReadLeavesNothingToSave()
		{
			using (Program85 program = new Program85())
			{
				// the second record's birth count is no number
				program.Write(EditTests.RezeptFile, Records[0], Records[0].Replace(",1,1,6,1,", ",1,x,6,1,"));
				frmMakeFile make = Open(program);
				Assert.False(program.Call(() => Program85.Get<Button>(make, "btnHozon").Enabled));
			}
		}
	}
}
