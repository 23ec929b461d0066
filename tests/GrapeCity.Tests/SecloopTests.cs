using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using Xunit;
using CorePage = GrapeCity.ActiveReports.Core.Document.Page;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The section report loop: a SectionReport built in code runs to pages. The licence
    /// check stays in force: Run refuses an unlicensed caller, so each run begins behind it (RunImpl).
    /// </summary>
    public class SecloopTests
    {
        private static List<string> Texts(CorePage page) =>
            page.CanvasItems.Select(i => (i as DrawText)?.Text ?? (i as TextOut)?.Text ?? (i as DrawText2)?.Text).Where(t => t != null).ToList();

        private static List<CorePage> RunBehindLicence(SectionReport report)
        {
            Assert.Throws<System.ComponentModel.LicenseException>(() => report.Run(false));
            typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
            return report.Document.Pages.Cast<CorePage>().ToList();
        }

        private static DataTable Sales(int rows)
        {
            var table = new DataTable();
            table.Columns.Add("Region", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            for (int i = 1; i <= rows; i++)
                table.Rows.Add(i <= rows / 2 ? "East" : "West", "Item" + i, i * 1.5m);
            return table;
        }

        [Fact]
        public void SectionReportWithGroupsRunsToPagesWithDataTextsSumsAndPageNumbers()
        {
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
            var rh = report.Sections.Add(SectionType.ReportHeader, "ReportHeader");
            var ph = report.Sections.Add(SectionType.PageHeader, "PageHeader");
            var gh = (GroupHeader)report.Sections.Add(SectionType.GroupHeader, "GroupHeader1");
            var detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
            var gf = report.Sections.Add(SectionType.GroupFooter, "GroupFooter1");
            var pf = report.Sections.Add(SectionType.PageFooter, "PageFooter");
            report.Sections.Add(SectionType.ReportFooter, "ReportFooter");
            rh.Controls.Add(new Label { Name = "lblTitle", Text = "Sales by region", Location = new PointF(0, 0), Size = new SizeF(3, 0.3f) });
            ph.Controls.Add(new Label { Name = "lblHeader", Text = "Name and amount", Location = new PointF(0, 0), Size = new SizeF(3, 0.25f) });
            gh.DataField = "Region";
            gh.Controls.Add(new TextBox { Name = "txtRegion", DataField = "Region", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            detail.Height = 0.3f;
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            detail.Controls.Add(new TextBox { Name = "txtAmount", DataField = "Amount", OutputFormat = "#,##0.00", Location = new PointF(2.1f, 0), Size = new SizeF(1, 0.25f) });
            detail.Controls.Add(new Line { Name = "line1", X1 = 0, Y1 = 0.28f, X2 = 3.2f, Y2 = 0.28f });
            var bitmap = new Bitmap(8, 8);
            using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.Red);
            detail.Controls.Add(new Picture { Name = "pic1", Image = bitmap, Location = new PointF(3.3f, 0), Size = new SizeF(0.25f, 0.25f) });
            gf.Controls.Add(new TextBox { Name = "txtSum", DataField = "Amount", OutputFormat = "#,##0.00", SummaryType = SummaryType.SubTotal, SummaryFunc = SummaryFunc.Sum, SummaryRunning = SummaryRunning.Group, SummaryGroup = "GroupHeader1", Location = new PointF(2.1f, 0), Size = new SizeF(1, 0.25f) });
            pf.Controls.Add(new ReportInfo { Name = "riPage", FormatString = "Page {PageNumber} of {PageCount}", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            report.DataSource = Sales(60);

            var pages = RunBehindLicence(report);
            var texts = pages.SelectMany(Texts).ToList();

            Assert.True(pages.Count > 1);
            Assert.Single(texts, "Sales by region");
            Assert.Equal(pages.Count, texts.Count(t => t == "Name and amount"));
            Assert.Contains("Item60", texts);
            Assert.Contains("90.00", texts);
            Assert.Contains("697.50", texts);
            Assert.Contains("2,047.50", texts);
            Assert.Contains("Page 2 of " + pages.Count, texts);
            Assert.Contains(pages[0].CanvasItems, i => i is LineItem);
            Assert.Contains(pages[0].CanvasItems, i => i is PngImage);
        }

        [Fact]
        public void SectionDocumentSavedToRdfLoadsAgainWithTheSamePages()
        {
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
            var detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
            detail.Height = 0.5f;
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            detail.Controls.Add(new TextBox { Name = "txtAmount", DataField = "Amount", OutputFormat = "#,##0.00", Location = new PointF(2.1f, 0), Size = new SizeF(1, 0.25f) });
            report.DataSource = Sales(40);
            var pages = RunBehindLicence(report);

            var stream = new MemoryStream();
            report.Document.Save(stream);
            stream.Position = 0;
            var loaded = new GrapeCity.ActiveReports.Document.SectionDocument();
            loaded.Load(stream);

            var again = loaded.Pages.Cast<CorePage>().ToList();
            Assert.True(pages.Count > 1);
            Assert.Equal(pages.Count, again.Count);
            for (int i = 0; i < pages.Count; i++)
                Assert.Equal(Texts(pages[i]), Texts(again[i]));
        }

        [Fact]
        public void SectionDocumentSavedToRdfLoadsFromAUrlWithTheSamePages()
        {
            // Cross-platform mode saves file version 13, which carries the rendering information after the version.
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
            var detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
            detail.Height = 0.5f;
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            report.DataSource = Sales(40);
            var pages = RunBehindLicence(report);
            var file = Path.Combine(Path.GetTempPath(), "secloop-url.rdf");
            report.Document.Save(file);

            var loaded = new GrapeCity.ActiveReports.Document.SectionDocument();
            var completed = new System.Threading.ManualResetEventSlim();
            loaded.LoadCompleted += (s, e) => completed.Set();
            loaded.LoadFromUrl(new System.Uri(file).AbsoluteUri, loaded.ImageConverterService, null);

            Assert.True(completed.Wait(60000));
            var again = loaded.Pages.Cast<CorePage>().ToList();
            Assert.Equal(pages.Count, again.Count);
            Assert.Equal(Texts(pages[pages.Count - 1]), Texts(again[again.Count - 1]));
        }

        private static int PreviewGenerator(string arguments, MemoryStream output, StringWriter error = null)
        {
            var dir = Path.GetDirectoryName(typeof(SecloopTests).Assembly.Location);
            var start = new System.Diagnostics.ProcessStartInfo("mono", "PreviewGenerator.exe " + arguments)
            { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = System.Diagnostics.Process.Start(start))
            {
                process.StandardOutput.BaseStream.CopyTo(output);
                error?.Write(process.StandardError.ReadToEnd());
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void PreviewGeneratorRunsASectionReportClassOfAnAssemblyBehindTheLicenceCheck()
        {
            var dir = Path.GetDirectoryName(typeof(SecloopTests).Assembly.Location);
            // The generator runs the report in a domain based in the report assembly's folder, so the assembly sits beside the library.
            var dll = Path.Combine(dir, "SecloopSample.dll");
            var parameters = new System.CodeDom.Compiler.CompilerParameters { OutputAssembly = dll };
            parameters.ReferencedAssemblies.AddRange(new[] { Path.Combine(dir, "GrapeCity.dll"), "System.dll", "System.Data.dll", "System.Drawing.dll", "System.Xml.dll" });
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, @"
namespace Sample {
    public class HelloReport : GrapeCity.ActiveReports.SectionReport {
        public HelloReport() {
            var detail = Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, ""Detail"");
            detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = ""txtName"", DataField = ""Name"", Size = new System.Drawing.SizeF(2, 0.25f) });
            var table = new System.Data.DataTable();
            table.Columns.Add(""Name"", typeof(string));
            table.Rows.Add(""Hello"");
            table.Rows.Add(""World"");
            DataSource = table;
        }
    }
}");
            Assert.False(compiled.Errors.HasErrors, string.Join("\n", compiled.Errors.Cast<System.CodeDom.Compiler.CompilerError>()));

            // The library's licence check stays in force: an unlicensed run is refused (the build is unsigned, so no caller shares its token).
            var output = new MemoryStream();
            var error = new StringWriter();
            Assert.Equal(-1 & 0xFF, PreviewGenerator("\"" + dll + "\" Sample.HelloReport", output, error));
            Assert.Contains("LicenseException", error.ToString());
            Assert.Equal(0, output.Length);

            Assert.Equal(-1 & 0xFF, PreviewGenerator("\"" + dll + "\" Sample.NoSuchReport", new MemoryStream()));
            Assert.Equal(1, PreviewGenerator("\"" + dll + "\"", new MemoryStream()));
        }

        [Fact]
        public void LabelBackColorFillsItsAreaOnTheDrawnPage()
        {
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
            var detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
            detail.Controls.Add(new Label { Name = "lblBack", BackColor = Color.Red, Location = new PointF(1, 0.5f), Size = new SizeF(2, 0.5f) });
            report.DataSource = Sales(1);
            RunBehindLicence(report);

            var stream = new MemoryStream();
            new GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport { DpiX = 50, DpiY = 50 }.Export(report.Document, stream);
            var margins = report.PageSettings.Margins;
            using (var page = new Bitmap(stream))
            {
                var pixel = page.GetPixel((int)((margins.Left + 2) * 50), (int)((margins.Top + 0.75f) * 50));
                Assert.Equal(Color.Red.ToArgb(), pixel.ToArgb());
            }
        }

        [Fact]
        public void CSharpScriptInTheDetailFormatEventChangesATextBox()
        {
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
            var detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            report.ScriptLanguage = "C#";
            report.Script = "public void Detail_Format() { txtName.Text = \"<\" + txtName.Text.ToUpper() + \">\"; }";
            report.DataSource = Sales(2);

            var texts = RunBehindLicence(report).SelectMany(Texts).ToList();

            Assert.Equal(new[] { "<ITEM1>", "<ITEM2>" }, texts);
        }

        /// <summary>While the run locks the sections, clearing a section's controls in its Format event is refused
        /// before any removal is reported, and the controls stay.</summary>
        [Fact]
        public void ClearingLockedControlsInTheFormatEventReportsNoRemoval()
        {
            var report = new SectionReport { CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform };
            var detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
            detail.Controls.Add(new TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
            var refused = 0;
            var removed = 0;
            detail.ControlRemoved += (s, e) => removed++;
            detail.Format += (s, e) =>
            {
                try { detail.Controls.Clear(); }
                catch (ReportException) { refused++; }
            };
            report.DataSource = Sales(2);

            var texts = RunBehindLicence(report).SelectMany(Texts).ToList();

            Assert.Equal(2, refused);
            Assert.Equal(0, removed);
            Assert.Equal(new[] { "Item1", "Item2" }, texts);
        }

        [Fact]
        public void LayoutWithACustomControlThatHasNoTypeYetSaves()
        {
            var report = new SectionReport();
            var detail = report.Sections.Add(SectionType.Detail, "Detail");
            detail.Controls.Add(new CustomControl { Name = "custom1" });
            var rpx = new MemoryStream();

            report.SaveLayout(rpx);

            Assert.Contains("custom1", System.Text.Encoding.UTF8.GetString(rpx.ToArray()));
        }

        [Fact]
        public void RemovingAPageMovesTheLaterPagesBookmarksUpOnePage()
        {
            var document = new GrapeCity.ActiveReports.Document.SectionDocument();
            for (int i = 1; i <= 3; i++)
            {
                var page = new GrapeCity.ActiveReports.Document.Section.Page();
                document.Pages.Add(page);
                page.AddBookmark("Mark" + i, 0);
            }
            Assert.Equal(new[] { 1, 2, 3 }, document.Bookmarks.Cast<Bookmark>().Select(b => b.PageNumber));

            document.Pages.RemoveAt(0);

            Assert.Equal(new[] { 1, 2 }, document.Bookmarks.Cast<Bookmark>().Select(b => b.PageNumber));
        }

        [Fact]
        public void CompressedDocumentLoadsItsPageAnnotationsBack()
        {
            var document = new GrapeCity.ActiveReports.Document.SectionDocument();
            var page = new GrapeCity.ActiveReports.Document.Section.Page();
            document.Pages.Add(page);
            page.Annotations.Add(new GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationText { Text = "First" });
            page.Annotations.Add(new GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationText { Text = "Second" });
            var stream = new MemoryStream();
            document.Save(stream, RdfFormat.ARNet, SaveOptions.Compressed);
            stream.Position = 0;

            var loaded = new GrapeCity.ActiveReports.Document.SectionDocument();
            loaded.Load(stream);

            Assert.Equal(new[] { "First", "Second" },
                loaded.Pages[0].Annotations.Cast<GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationText>().Select(a => a.Text));
        }

        [Fact]
        public void WhiteSectionIsStillWhiteAfterItsLayoutIsSavedAndLoaded()
        {
            var report = new SectionReport();
            report.Sections.Add(SectionType.Detail, "Detail").BackColor = Color.White;
            var rpx = new MemoryStream();
            report.SaveLayout(rpx);
            rpx.Position = 0;

            var loaded = new SectionReport();
            loaded.LoadLayout(rpx);

            Assert.Equal(Color.White.ToArgb(), loaded.Sections["Detail"].BackColor.ToArgb());
        }

        [Fact]
        public void PictureKeepsItsImageThroughAQuickSaveAndLoad()
        {
            var picture = new Picture { Name = "pic1", Image = new Bitmap(8, 8) };
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            typeof(Picture).GetMethod("QuickSave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(picture, new object[] { writer });
            writer.Flush();
            stream.Position = 0;

            typeof(Picture).GetMethod("QuickLoad", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(picture, new object[] { new BinaryReader(stream) });

            Assert.NotNull(picture.Image);
        }

        [Fact]
        public void WholeWordFindPassesOverTheTextInsideALongerWordToTheWordItself()
        {
            var document = new GrapeCity.ActiveReports.Document.SectionDocument();
            var page = new GrapeCity.ActiveReports.Document.Section.Page { Units = GrapeCity.ActiveReports.Document.Section.Units.Inches, Width = 8.5f, Height = 11f };
            document.Pages.Add(page);
            page.DrawText("carpet car", 0, 0, 5, 0.5f);
            int index = 0;
            float offset = 0;

            var result = document.Find("car", new GrapeCity.ActiveReports.Core.Document.FindOptions { MatchWholeWord = true, MatchCase = true }, ref index, ref offset);

            Assert.Equal(FindResult.Found, result);
        }

        [Fact]
        public void AnImageDrawnWithATitleAndADescriptionKeepsBothAndGetsNoLink()
        {
            var page = new GrapeCity.ActiveReports.Document.Section.Page();

            page.DrawImage(new Bitmap(8, 8), 0, 0, 1, 1, "Logo", "Company logo");

            var image = page.CanvasItems.OfType<ResourcedCanvasItem>().Single();
            Assert.Equal("Logo", image.Title);
            Assert.Equal("Company logo", image.Desc);
            Assert.False(image is ILinkItem);
        }

        [Fact]
        public void PageTagTextSavedInAnOldFileVersionLoadsBackWhole()
        {
            var tagType = typeof(CorePage).Assembly.GetType("GrapeCity.ActiveReports.Core.Document.Support.ObjectTag", true);
            var tag = System.Activator.CreateInstance(tagType, true);
            tagType.GetField("m_theTag").SetValue(tag, "Hello");
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            tagType.GetMethod("Save").Invoke(tag, new object[] { writer, (short)2 });
            writer.Write(42);
            stream.Position = 0;

            var loaded = System.Activator.CreateInstance(tagType, true);
            var reader = new BinaryReader(stream);
            tagType.GetMethod("Load").Invoke(loaded, new object[] { reader, (short)2 });

            Assert.Equal("Hello", tagType.GetField("m_theTag").GetValue(loaded));
            Assert.Equal(42, reader.ReadInt32());
        }

        [Fact]
        public void ClipBuiltInCodeSavedInAnOldFileVersionLoadsBackItsHeight()
        {
            var clip = new IntersectClip(new RectangleF(0.5f, 0.25f, 2f, 1f));
            var stream = new MemoryStream();
            typeof(IntersectClip).GetMethod("Write", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(clip, new object[] { new BinaryWriter(stream), (short)2 });
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            reader.ReadInt16();

            var loaded = IntersectClip.CreateRead(reader, 2);

            Assert.Equal(new RectangleF(0.5f, 0.25f, 2f, 1f), loaded.Bounds);
        }

        [Fact]
        public void BorderWithACustomColourComesBackFromItsText()
        {
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Border));
            var border = new Border { TopColor = Color.FromArgb(10, 20, 30), TopStyle = BorderLineStyle.Solid };

            var back = (Border)converter.ConvertFromInvariantString(converter.ConvertToInvariantString(border));

            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), back.TopColor.ToArgb());
            Assert.Equal(BorderLineStyle.Solid, back.TopStyle);
        }
    }
}
