using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Export.Word.Section;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The Word exports: a section report run over a DataTable (behind the section loop's licence check, as
    /// SecloopTests) exported to RTF by RtfExport, the output read back by a plain RTF scan.
    /// </summary>
    public class ExpwordTests
    {
        private static SectionReport RunSectionReport(int rows, System.Drawing.Image picture = null, bool rightToLeftName = false)
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Price");
            for (int i = 1; i <= rows; i++)
                table.Rows.Add("Car{" + i + "}", (i * 10).ToString());
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform, DataSource = table };
            var detail = (GrapeCity.ActiveReports.SectionReportModel.Detail)report.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
            detail.Height = 0.3f;
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtName", DataField = "Name", Location = new System.Drawing.PointF(0, 0), Size = new System.Drawing.SizeF(2, 0.25f), RightToLeft = rightToLeftName });
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtPrice", DataField = "Price", Location = new System.Drawing.PointF(2.5f, 0), Size = new System.Drawing.SizeF(1, 0.25f) });
            if (picture != null)
                detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.Picture { Name = "pic", Image = picture, Location = new System.Drawing.PointF(4, 0), Size = new System.Drawing.SizeF(0.25f, 0.25f) });
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            return report;
        }

        /// <summary>
        /// The paragraphs' plain text: groups of destinations (tables, fields' instructions) dropped, escaped
        /// characters put back, control words removed, tabs as '\t'.
        /// </summary>
        private static string[] RtfParagraphs(string rtf)
        {
            var text = Regex.Replace(rtf, @"\{\\(fonttbl|colortbl|\*)(?:[^{}]|\{[^{}]*\})*\}", string.Empty);
            text = Regex.Replace(text, @"\\([{}\\])", m => "'" + ((int)m.Groups[1].Value[0]).ToString("X2"));
            text = Regex.Replace(text, @"\\par\b", "\n");
            text = Regex.Replace(text, @"\\tab\b ?", "\t");
            text = Regex.Replace(text, @"\\[a-z]+-?\d* ?", string.Empty);
            text = text.Replace("{", string.Empty).Replace("}", string.Empty).Replace("\r", string.Empty);
            text = Regex.Replace(text, @"'([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            return text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }

        [Fact]
        public void SectionRtf_WritesEachRowsTextBoxesOnOneParagraphLine()
        {
            var report = RunSectionReport(40);
            var output = new MemoryStream();

            new RtfExport().Export(report.Document, output);
            var rtf = Encoding.ASCII.GetString(output.ToArray());

            Assert.StartsWith(@"{\rtf1", rtf);
            Assert.EndsWith("}", rtf);
            Assert.Equal(rtf.Count(c => c == '{') - Regex.Matches(rtf, @"\\\{").Count, rtf.Count(c => c == '}') - Regex.Matches(rtf, @"\\\}").Count);
            var lines = RtfParagraphs(rtf);
            // Each row's name and price are one line, the price at its tab stop; braces in a value come back.
            Assert.Equal("Car{1}\t10", lines[0]);
            Assert.Contains("Car{40}\t400", lines);
            // More rows than fit on a page: one section a page, each page with its page size (8.5in x 11in).
            Assert.Equal(report.Document.Pages.Count - 1, Regex.Matches(rtf, @"\\sect\b").Count);
            Assert.True(report.Document.Pages.Count > 1);
            Assert.Contains(@"\pgwsxn12240\pghsxn15840", rtf);
            Assert.Contains(lines, l => l.IndexOf("evaluation", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        [Fact]
        public void SectionRtf_SplicesEachPictureIntoItsLineAsPng()
        {
            var bitmap = new System.Drawing.Bitmap(8, 8);
            using (var g = System.Drawing.Graphics.FromImage(bitmap)) g.Clear(System.Drawing.Color.Red);
            var report = RunSectionReport(3, bitmap);
            var output = new MemoryStream();

            new RtfExport().Export(report.Document, output);
            var rtf = Encoding.ASCII.GetString(output.ToArray());

            // One picture group a row, holding the picture as PNG hex at the size it is drawn in (the picture's default
            // size mode clips: 8 px at 96 dpi, 120 twips), and the text around the spliced pictures intact.
            var pictures = Regex.Matches(rtf, @"\{\\pict\\pngblip\\picw8\\pich8\\picwgoal120\\pichgoal120\s*([0-9a-f\s]+)\}");
            Assert.Equal(3, pictures.Count);
            var hex = Regex.Replace(pictures[2].Groups[1].Value, @"\s", string.Empty);
            var png = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            using (var decoded = new System.Drawing.Bitmap(new MemoryStream(png)))
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), decoded.GetPixel(4, 4).ToArgb());
            var lines = RtfParagraphs(Regex.Replace(rtf, @"\{\\pict[^}]*\}", string.Empty));
            Assert.Equal(new[] { "Car{1}\t10", "Car{2}\t20", "Car{3}\t30" }, lines.Take(3));
            Assert.EndsWith("}", rtf);
        }

        /// <summary>A right-to-left name and a left-to-right price on one line: the price's paragraph direction is
        /// set back to left-to-right after the name's right-to-left.</summary>
        [Fact]
        public void SectionRtf_SetsTheDirectionBackAfterARightToLeftTextBox()
        {
            var report = RunSectionReport(1, rightToLeftName: true);
            var output = new MemoryStream();

            new RtfExport().Export(report.Document, output);
            var rtf = Encoding.ASCII.GetString(output.ToArray());

            var rightToLeft = rtf.IndexOf(@"\rtlpar", StringComparison.Ordinal);
            Assert.True(rightToLeft >= 0);
            Assert.Contains(@"\ltrpar", rtf.Substring(rightToLeft));
        }

        [Fact]
        public void SectionRtf_AnEmptyFilePath_IsRefusedWithItsOwnMessage()
        {
            var error = Assert.Throws<ArgumentException>(() => new RtfExport().Export(new GrapeCity.ActiveReports.Document.SectionDocument(), string.Empty));
            Assert.Equal("filePath", error.ParamName);
            Assert.StartsWith("Value of argument", error.Message);
        }
    }
}
