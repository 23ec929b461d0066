using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GrapeCity.ActiveReports.Imports.Excel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using Xunit;
using DefaultResourceLocator = GrapeCity.ActiveReports.DefaultResourceLocator;
using rdl = GrapeCity.ActiveReports.PageReportModel;
using sec = GrapeCity.ActiveReports.SectionReportModel;
using PageReport = GrapeCity.ActiveReports.PageReport;
using PointF = System.Drawing.PointF;
using SectionReport = GrapeCity.ActiveReports.SectionReport;
using SectionType = GrapeCity.ActiveReports.Document.Section.SectionType;
using SizeF = System.Drawing.SizeF;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The importers as the import program (075) calls them: convert, then save through PersistenceFilter; the
    /// written report is read back through the library.
    /// </summary>
    public class ImportsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ImportsTests-" + Guid.NewGuid().ToString("N"));

        public ImportsTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private static PersistenceFilter Filter(string file) =>
            new PersistenceFilter(ReportComponentFactory.Instance, null,
                new DefaultResourceLocator(new Uri(Path.GetDirectoryName(file) + Path.DirectorySeparatorChar)));

        /// <summary>Sheet "Sales": A1 "Title" bold over the merged A1:B1, A2 "Apples" (inline), B2 3, B3 =B2*2 (6).</summary>
        internal static void WriteWorkbook(string path)
        {
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                var strings = workbook.AddNewPart<SharedStringTablePart>();
                strings.SharedStringTable = new SharedStringTable(new SharedStringItem(new Text("Title")));
                var styles = workbook.AddNewPart<WorkbookStylesPart>();
                styles.Stylesheet = new Stylesheet(
                    new Fonts(new Font(), new Font(new Bold())),
                    new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 })),
                    new Borders(new Border()),
                    new CellFormats(new CellFormat(), new CellFormat { FontId = 1, ApplyFont = true }));
                var sheet = workbook.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new Worksheet(
                    new SheetData(
                        new Row(new Cell { CellReference = "A1", DataType = CellValues.SharedString, StyleIndex = 1, CellValue = new CellValue("0") }) { RowIndex = 1 },
                        new Row(new Cell { CellReference = "A2", DataType = CellValues.InlineString, InlineString = new InlineString(new Text("Apples")) },
                            new Cell { CellReference = "B2", CellValue = new CellValue("3") }) { RowIndex = 2 },
                        new Row(new Cell { CellReference = "B3", CellFormula = new CellFormula("B2*2"), CellValue = new CellValue("6") }) { RowIndex = 3 }),
                    new MergeCells(new MergeCell { Reference = "A1:B1" }));
                workbook.Workbook.AppendChild(new Sheets(new Sheet { Name = "Sales", SheetId = 1, Id = workbook.GetIdOfPart(sheet) }));
            }
        }

        [Fact]
        public void ExcelWorkbookImportsToPageReportTable()
        {
            var xlsx = new FileInfo(Path.Combine(_dir, "book.xlsx"));
            WriteWorkbook(xlsx.FullName);
            Assert.Equal(new[] { "Sales" }, ExcelConverter.GetSheets(xlsx));

            var converted = ExcelConverter.ConvertToPage(xlsx, ExcelConverter.GetSheets(xlsx), false, false).Single();
            var file = Path.Combine(_dir, converted.Key + ".rdlx");
            new PersistenceFilter(ReportComponentFactory.Instance, converted.Value, new DefaultResourceLocator()).SerializeRoot(converted.Value, new FileInfo(file));

            var report = Filter(file).DeserializeRoot(new FileInfo(file));
            var page = Assert.IsType<rdl.FixedPage>(report.Body.ReportItems.Cast<rdl.ReportItem>().Single());
            var table = Assert.IsType<rdl.Table>(page.Pages[0].ReportItems.Cast<rdl.ReportItem>().Single());
            Assert.Equal(2, table.TableColumns.Count);
            var rows = table.Header.TableRows.Cast<rdl.TableRow>().Select(r => r.TableCells.Cast<rdl.TableCell>().ToList()).ToList();
            rdl.TextBox Box(rdl.TableCell cell) => (rdl.TextBox)cell.ReportItems.Cast<rdl.ReportItem>().Single();

            Assert.Equal(new[] { 1, 2, 2 }, rows.Select(r => r.Count));
            Assert.Equal(2, rows[0][0].ColSpan);
            Assert.Equal("Title", Box(rows[0][0]).Value.ToString());
            Assert.Equal("Bold", Box(rows[0][0]).Style.FontWeight.ToString());
            Assert.Equal(new[] { "Apples", "3" }, rows[1].Select(c => Box(c).Value.ToString()));
            Assert.Equal("6", Box(rows[2][1]).Value.ToString());
            Assert.NotEqual("Bold", Box(rows[1][0]).Style.FontWeight.ToString());
        }

        [Fact]
        public void MissingOrWrongExcelSourceEndsInTheConvertersOwnErrors()
        {
            var missing = new FileInfo(Path.Combine(_dir, "missing.xlsx"));
            Assert.Throws<FileNotFoundException>(() => ExcelConverter.ConvertToRdl(missing, null, false, false));
            var notAWorkbook = new FileInfo(Path.Combine(_dir, "notes.xlsx"));
            File.WriteAllText(notAWorkbook.FullName, "not a workbook");
            Assert.Throws<ExcelImportException>(() => ExcelConverter.GetSheets(notAWorkbook));
        }

        /// <summary>075's program as a caller starts it: the executable with its arguments; its console log comes back.</summary>
        private static string Import(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GrapeCity.ActiveReports.Imports.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000));
                return output + error.Result;
            }
        }

        private static XElement Item(XDocument rdl, string name) =>
            rdl.Descendants().Single(e => e.Name.LocalName == "Textbox" && (string)e.Attribute("Name") == name);

        private static string Value(XElement item, string child) =>
            item.Elements().Single(e => e.Name.LocalName == child).Value;

        /// <summary>A page header label and a detail text box bound to Amount.</summary>
        private static void WriteSalesRpx(string rpx)
        {
            var report = new SectionReport();
            var header = report.Sections.Add(SectionType.PageHeader, "PageHeader");
            var detail = report.Sections.Add(SectionType.Detail, "Detail");
            report.Sections.Add(SectionType.PageFooter, "PageFooter");
            header.Controls.Add(new sec.Label { Name = "lblTitle", Text = "Sales list", Location = new PointF(0.5f, 0.1f), Size = new SizeF(2, 0.25f) });
            detail.Controls.Add(new sec.TextBox { Name = "txtAmount", DataField = "Amount", Location = new PointF(1, 0), Size = new SizeF(1, 0.2f) });
            report.SaveLayout(rpx);
        }

        private static void AssertSalesItems(string file)
        {
            var page = new PageReport(new FileInfo(file));
            Assert.Equal("sales", page.Report.Name);
            var rdl = XDocument.Load(file);
            var title = Item(rdl, "lblTitle");
            Assert.Equal("Sales list", Value(title, "Value"));
            Assert.Equal("36pt", Value(title, "Left"));
            Assert.Equal("7.2pt", Value(title, "Top"));
            var amount = Item(rdl, "txtAmount");
            Assert.Equal("=Fields!Amount.Value", Value(amount, "Value"));
            Assert.Equal("72pt", Value(amount, "Left"));
        }

        [Fact]
        public void RpxConvertsToPageReportThroughTheProgram()
        {
            var rpx = Path.Combine(_dir, "sales.rpx");
            WriteSalesRpx(rpx);

            var log = Import("-in:" + rpx, "-out:" + _dir, "-format:rdlx");

            Assert.True(log.Contains("Converted."), log);
            AssertSalesItems(Path.Combine(_dir, "sales.rdlx"));
        }

        /// <summary>
        /// 066's wizard as a user goes through it under Xvfb: section reports, the folder, its RPX checked, the output
        /// folder (Next stays off while it is missing), Next to the import; the finish page comes and the RDLX holds
        /// what the command line writes.
        /// </summary>
        [Fact]
        public void WizardConvertsAnRpxFolderAsTheCommandLineDoes()
        {
            var input = Directory.CreateDirectory(Path.Combine(_dir, "wizard")).FullName;
            var output = Directory.CreateDirectory(Path.Combine(_dir, "out")).FullName;
            WriteSalesRpx(Path.Combine(input, "sales.rpx"));
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { RunWizard(input, output); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Assert.True(thread.Join(120000));
            Assert.Null(error);
            AssertSalesItems(Path.Combine(output, "sales.rdlx"));
        }

        private static void RunWizard(string input, string output)
        {
            var type = Assembly.Load("GrapeCity.ActiveReports.Imports.Win").GetType("GrapeCity.ActiveReports.Imports.Win.ImportForm");
            using (var form = (Form)Activator.CreateInstance(type, true))
            {
                T Field<T>(string name) => (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                var tabs = Field<TabControl>("_tabControl1");
                void Next(string page)
                {
                    Field<Button>("_buttonNext").PerformClick();
                    for (var i = 0; i < 3000 && tabs.SelectedTab != Field<TabPage>(page); i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    Assert.Equal(page, tabs.SelectedTab.Name);
                }
                form.Show();
                Application.DoEvents();
                Next("_tabPage1_SelectInputFormat");
                Field<RadioButton>("_radioButtonInputFormatSection").Checked = true;
                Next("_tabPage2_ImportRpx");
                Field<TextBox>("_textBoxRpxPath").Text = input;
                Assert.Equal(new[] { "sales.rpx" }, Field<ListView>("_rpxReports").Items.Cast<ListViewItem>().Where(i => i.Checked && i.Tag != null).Select(i => i.Text));
                Next("_tabPage2_RpxOptions");
                var options = Field<UserControl>("_rpxOptionsControl");
                options.GetType().GetProperty("OutputFolder").SetValue(options, Path.Combine(output, "missing"));
                Assert.False(Field<Button>("_buttonNext").Enabled);
                options.GetType().GetProperty("OutputFolder").SetValue(options, output);
                Next("_tabPage5_Finish");
                form.Close();
            }
        }

        /// <summary>
        /// A chart converted with 075's classic-chart option is written where the band's reference points.
        /// </summary>
        [Fact]
        public void RpxChartIsWrittenToTheRdlx()
        {
            var report = new SectionReport();
            var detail = report.Sections.Add(SectionType.Detail, "Detail");
            var chart = new sec.ChartControl { Name = "chtSales", Location = new PointF(0, 0), Size = new SizeF(3, 2) };
            chart.ChartAreas.Add(new GrapeCity.ActiveReports.Chart.ChartArea(true));
            chart.ChartAreas[0].Axes[0].AxisType = GrapeCity.ActiveReports.Chart.AxisType.Numerical;
            chart.Series.Add(new GrapeCity.ActiveReports.Chart.Series { Name = "Amounts", Type = GrapeCity.ActiveReports.Chart.ChartType.PlotXY, ValueMemberX = "Region", ValueMembersY = "Amount" });
            detail.Controls.Add(chart);
            var rpx = Path.Combine(_dir, "chart.rpx");
            report.SaveLayout(rpx);

            var log = Import("-in:" + rpx, "-out:" + _dir, "-format:rdlx", "-useclassicchart:true");

            Assert.True(log.Contains("Converted."), log);
            var file = Path.Combine(_dir, "chart.rdlx");
            var written = XDocument.Load(file).Descendants().Where(e => (string)e.Attribute("Name") == "chtSales" && e.Name.LocalName != "ReportItemReference").ToList();
            Assert.True(written.Count == 1, File.ReadAllText(file));
            Assert.Contains(GrapeCity.ActiveReports.Rdl.Tools.ReportExtensions.GetAllReportItems(new PageReport(new FileInfo(file)).Report),
                i => i.Name == "chtSales");
        }

        /// <summary>
        /// 075's default chart option converts to the chart definition model, whose writer puts it into the RDLX as the
        /// current chart element: PageReport loads it back as the page model's chart, with the series' values and categories.
        /// </summary>
        [Fact]
        public void RpxChartConvertsByDefaultAndLoadsBackThroughPageReport()
        {
            var report = new SectionReport();
            var detail = report.Sections.Add(SectionType.Detail, "Detail");
            var chart = new sec.ChartControl { Name = "chtSales", Location = new PointF(0, 0), Size = new SizeF(3, 2) };
            chart.ChartAreas.Add(new GrapeCity.ActiveReports.Chart.ChartArea(true));
            chart.Series.Add(new GrapeCity.ActiveReports.Chart.Series { Name = "Amounts", Type = GrapeCity.ActiveReports.Chart.ChartType.HorizontalBar, ValueMemberX = "Region", ValueMembersY = "Amount" });
            detail.Controls.Add(chart);
            var rpx = Path.Combine(_dir, "chart.rpx");
            report.SaveLayout(rpx);

            var log = Import("-in:" + rpx, "-out:" + _dir, "-format:rdlx");

            Assert.True(log.Contains("Converted."), log);
            var file = Path.Combine(_dir, "chart.rdlx");
            var loaded = GrapeCity.ActiveReports.Rdl.Tools.ReportExtensions.GetAllReportItems(new PageReport(new FileInfo(file)).Report)
                .OfType<rdl.DV.Chart>().SingleOrDefault(i => i.Name == "chtSales");
            Assert.True(loaded != null, File.ReadAllText(file));
            Assert.Equal("ChartDataSet_chtSales", loaded.DataSetName);
            Assert.Equal("216pt", loaded.Width.ToString());
            var plot = loaded.Plots.Single();
            Assert.Equal(rdl.DV.PlotChartType.Bar, plot.PlotChartType);
            Assert.True(plot.Config.SwapAxes);
            Assert.Equal("=Sum(Fields!Amount.Value)", plot.Encodings.Values.Single().GetFieldItems().Single().Value.ToString());
            Assert.Equal("=Fields!Region.Value", plot.Encodings.Category.Field.Items.Single().Value.ToString());
            Assert.Equal(new[] { "X", "Y" }, loaded.PlotArea.Axes.Select(a => a.Type.ToString()));
        }

        /// <summary>
        /// A value that uses one field twice names the field once at each place, and an OLE DB query that uses one
        /// parameter twice gets a positional marker and a query parameter at each place.
        /// </summary>
        [Fact]
        public void RpxFieldAndQueryParameterUsedTwiceConvert()
        {
            var report = new SectionReport { DataSource = new GrapeCity.ActiveReports.Data.OleDBDataSource { SQL = "SELECT * FROM Orders WHERE Region = <%param:Region%> OR ShipRegion = <%param:Region%>" } };
            report.Sections.Add(SectionType.Detail, "Detail").Controls.Add(new sec.TextBox { Name = "txtSquare", DataField = "=Price * Price", Size = new SizeF(1, 0.2f) });
            var rpx = Path.Combine(_dir, "square.rpx");
            report.SaveLayout(rpx);

            var log = Import("-in:" + rpx, "-out:" + _dir, "-format:rdlx");

            Assert.True(log.Contains("Converted."), log);
            var rdl = XDocument.Load(Path.Combine(_dir, "square.rdlx"));
            Assert.Equal("=Fields!Price.Value * Fields!Price.Value", Value(Item(rdl, "txtSquare"), "Value"));
            Assert.Equal("SELECT * FROM Orders WHERE Region = ? OR ShipRegion = ?", rdl.Descendants().Single(e => e.Name.LocalName == "CommandText").Value);
            Assert.Equal(2, rdl.Descendants().Count(e => e.Name.LocalName == "QueryParameter"));
        }

        [Fact]
        public void CrystalAndAccessSourcesRunThroughTheProgramInOneBatch()
        {
            var input = Directory.CreateDirectory(Path.Combine(_dir, "in")).FullName;
            File.WriteAllText(Path.Combine(input, "order.rpt"), "rpt");
            File.WriteAllText(Path.Combine(input, "db.mdb"), "mdb");

            var log = Import("-in:" + input, "-out:" + _dir, "-format:rdlx");

            Assert.Contains("2 report(s) found.", log);
            Assert.Contains("Not converted.", log);
            var page = new PageReport(new FileInfo(Path.Combine(_dir, "order.rdlx")));
            Assert.Equal("8.5in", page.Report.PageWidth.ToString());
            Assert.False(File.Exists(Path.Combine(_dir, "db.rdlx")));

            Assert.Contains("Converted.", Import("-in:" + Path.Combine(input, "order.rpt"), "-out:" + _dir, "-format:rpx"));
            var section = new SectionReport();
            section.LoadLayout(Path.Combine(_dir, "order.rpx"));
            Assert.Equal(new[] { "ReportHeader", "PageHeader", "Detail", "PageFooter", "ReportFooter" },
                section.Sections.Cast<sec.Section>().Select(x => x.Type.ToString()));
        }

        [Fact]
        public void MissingOrUnknownSourcesAndAnOfferedNoTargetAreLoggedAndTheBatchGoesOn()
        {
            Assert.Contains("No reports found.", Import("-in:" + Path.Combine(_dir, "missing.rpx"), "-out:" + _dir, "-format:rdlx"));

            var input = Directory.CreateDirectory(Path.Combine(_dir, "in")).FullName;
            File.WriteAllText(Path.Combine(input, "notes.txt"), "notes");
            WriteWorkbook(Path.Combine(input, "book.xlsx"));
            var log = Import("-in:" + Path.Combine(input, "*"), "-out:" + _dir, "-format:rdlx");
            Assert.Contains("notes.txt (Unknown)", log);
            Assert.Contains("Not converted.", log);
            Assert.True(File.Exists(Path.Combine(_dir, "Sales.rdlx")));

            var rpx = Path.Combine(input, "empty.rpx");
            new SectionReport().SaveLayout(rpx);
            Assert.Contains("This source cannot be converted to the requested target format.", Import("-in:" + rpx, "-out:" + _dir, "-format:rpx"));
        }

        [Fact]
        public void RdlImportTurnsAListThatStepsBackTwoLevelsIntoFormattedText()
        {
            string Item(string text, int level) => "<Paragraph><TextRuns><TextRun><Value>" + text + "</Value></TextRun></TextRuns>"
                + "<ListStyle>Bulleted</ListStyle><ListLevel>" + level + "</ListLevel></Paragraph>";
            var options = new GrapeCity.ActiveReports.Rdl.Import.ImportOptions();
            options.TextBoxOptions.ConversionType = GrapeCity.ActiveReports.Rdl.Import.TextBoxConversionType.ConvertAll;
            var report = new GrapeCity.ActiveReports.Rdl.Import.ReportImporter().ImportRdl(new StringReader(
                "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\"><Body><ReportItems>"
                + "<Textbox Name=\"List\"><Paragraphs>" + Item("deep", 3) + Item("top", 1) + "</Paragraphs></Textbox>"
                + "</ReportItems><Height>1in</Height></Body><Width>6.5in</Width></Report>"), options);

            var item = Assert.IsType<rdl.CustomReportItem>(report.Body.ReportItems.Cast<rdl.ReportItem>().Single());
            Assert.Equal("FormattedText", item.Type);
            Assert.Contains("top", item.CustomProperties.Cast<rdl.CustomPropertyDefinition>().Single(p => p.Name == "Html").Value.ToString());
        }

        [Fact]
        public void RdlImportReopensAListLevelAfterSteppingBackFromASkippedOne()
        {
            string Item(string text, int level) => "<Paragraph><TextRuns><TextRun><Value>" + text + "</Value></TextRun></TextRuns>"
                + "<ListStyle>Bulleted</ListStyle><ListLevel>" + level + "</ListLevel></Paragraph>";
            var options = new GrapeCity.ActiveReports.Rdl.Import.ImportOptions();
            options.TextBoxOptions.ConversionType = GrapeCity.ActiveReports.Rdl.Import.TextBoxConversionType.ConvertAll;
            var report = new GrapeCity.ActiveReports.Rdl.Import.ReportImporter().ImportRdl(new StringReader(
                "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\"><Body><ReportItems>"
                + "<Textbox Name=\"List\"><Paragraphs>" + Item("one", 1) + Item("three", 3) + Item("two", 2) + Item("three again", 3)
                + "</Paragraphs></Textbox></ReportItems><Height>1in</Height></Body><Width>6.5in</Width></Report>"), options);

            var item = Assert.IsType<rdl.CustomReportItem>(report.Body.ReportItems.Cast<rdl.ReportItem>().Single());
            var html = item.CustomProperties.Cast<rdl.CustomPropertyDefinition>().Single(p => p.Name == "Html").Value.ToString();
            // Levels 1, 2 and 3 open a list each, and level 3 opens one again after level 2.
            Assert.Equal(4, html.Split(new[] { "<ul>" }, StringSplitOptions.None).Length - 1);
        }

        /// <summary>
        /// The Access importer keeps a record source that begins with SELECT and reads any other one as a table
        /// name, also a name with "select" inside it.
        /// </summary>
        [Fact]
        public void AccessRecordSourceNamingATableWithSelectInsideReadsTheTable()
        {
            var convert = typeof(SectionReport).Assembly.GetType("GrapeCity.ActiveReports.Imports.Access.Internal.RecordSourceConverter", true).GetMethod("ConvertRecordSource");

            Assert.Equal("Select * From [PreselectedOrders]", convert.Invoke(null, new object[] { "PreselectedOrders" }));
        }
    }
}