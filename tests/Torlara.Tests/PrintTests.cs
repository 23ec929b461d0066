using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using TORLARA;
using UglyToad.PdfPig;
using Xunit;

namespace Torlara.Tests
{
	/// <summary>Print on the search screen: the list report rptRezeptList to Report/LWBA001.pdf.</summary>
	public class PrintTests
	{
		[Fact]
		public void PrintIsRefusedUnlicensedAndWritesNoFile()
		{
			using (Program85 program = new Program85())
			{
				frmSearchData search = SearchTests.Open(program);
				SearchTests.Search(program, search, "", "");
				string text = program.Call(() =>
				{
					Program85.Get<Button>(search, "btnPrint").PerformClick();
					return Program85.Get<RichTextBox>(search, "rtbMessage").Text;
				});
				// the report library's licence check refuses the run; the screen says the list was not output
				Assert.Contains("入出明細一覧表の出力に失敗しました。", text);
				Assert.False(File.Exists(Path.Combine(program.Folder, "Report", "LWBA001.pdf")));
			}
		}

		/// <summary>A header box of the report (the designer's internal field).</summary>
		private static void Set(rptRezeptList rpt, string field, string text) =>
			((GrapeCity.ActiveReports.SectionReportModel.TextBox)typeof(rptRezeptList)
				.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rpt)).Text = text;

		[Fact]
		public void ListedRowsAndHeaderArePrintedToPdfBehindTheLicenceCheck()
		{
			using (Program85 program = new Program85())
			{
				frmSearchData search = SearchTests.Open(program);
				SearchTests.Search(program, search, "06000000", "06999999");
				string pdfFile = Path.Combine(program.Folder, "Report", "LWBA001.pdf");
				program.Call(() =>
				{
					// the report as btnPrint_Click builds it, run and exported behind the licence checks
					rptRezeptList rpt = new rptRezeptList();
					Set(rpt, "txtSeikyuYm", search.searchCondition.SearchSeikyu);
					Set(rpt, "txtHospitalName", Publics.Share.WM.Util.CommWMInfo.IryoKikanName);
					Set(rpt, "txtHokenNoFrom", "06000000");
					Set(rpt, "txtHokenNoTo", "06999999");
					rpt.DataSource = frmSearchData.DvRezeptData;
					rpt.DataMember = "REZEPT_DATA_TABLE";
					typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(rpt, new object[] { false });
					Directory.CreateDirectory(Path.GetDirectoryName(pdfFile));
					using (FileStream fs = File.Create(pdfFile))
						typeof(PdfExport).GetMethod("ExportCore", BindingFlags.Instance | BindingFlags.NonPublic)
							.Invoke(new PdfExport(), new object[] { rpt.Document, fs, null });
					return 0;
				});
				using (PdfDocument pdf = PdfDocument.Open(pdfFile))
				{
					string text = string.Concat(pdf.GetPages().Select(p => p.Text));
					// header: the insurer number range; the listed row: insurer, symbol and number, amounts
					// (Japanese text has no glyphs here: no font stands for the layout's ＭＳ ゴシック)
					Assert.Contains("06000000", text);
					Assert.Contains("06999999", text);
					Assert.Contains("0613001212345678", text);
					Assert.Contains("482000", text);
					Assert.DoesNotContain("00138016", text);
				}
			}
		}
	}
}
