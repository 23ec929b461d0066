using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Rdl.Json;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.PageReportModel;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report model as PageReport.Load reads a definition file: PersistenceFilter, with
    /// the file's folder as its resource locator's base, hands the file to RdlSerializer, whose
    /// RdlSerializationContext reads the report and its items through a reader that validates
    /// against the embedded report schemas (ReportSchemas).
    /// </summary>
    public class PageReportModelTests
    {
        private static string DataFile(string name) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);

        private static PersistenceFilter Filter(string file) =>
            new PersistenceFilter(ReportComponentFactory.Instance, null,
                new DefaultResourceLocator(new Uri(Path.GetDirectoryName(file) + Path.DirectorySeparatorChar)));

        private static void CheckCars(Report report)
        {
            var source = report.DataSources.Cast<DataSource>().Single();
            Assert.Equal("Cars", source.Name);
            Assert.Equal("CSV", source.ConnectionProperties.DataProvider);
            Assert.Equal("Path=cars.csv", source.ConnectionProperties.ConnectString.ToString());

            var set = report.DataSets.Cast<DataSet>().Single();
            Assert.Equal("CarList", set.Name);
            Assert.Equal("Cars", set.Query.DataSourceName);
            Assert.Equal(new[] { "Make", "Price" }, set.Fields.Cast<Field>().Select(f => f.Name));
            Assert.Equal("Price", set.Fields.Cast<Field>().Last().DataField);

            var title = Assert.IsType<TextBox>(report.PageHeader.ReportItems.Cast<ReportItem>().Single());
            Assert.Equal("Title", title.Name);
            Assert.Equal("Car list", title.Value.ToString());

            var boxes = report.Body.ReportItems.Cast<ReportItem>().ToDictionary(i => i.Name);
            Assert.Equal("=Fields!Make.Value", ((TextBox)boxes["MakeBox"]).Value.ToString());
            Assert.Equal("=Fields!Price.Value * 2", ((TextBox)boxes["PriceBox"]).Value.ToString());
            Assert.Equal("2in", boxes["PriceBox"].Left.ToString());

            var table = Assert.IsType<Table>(boxes["CarTable"]);
            Assert.Equal("CarList", table.DataSetName);
            Assert.Equal(new[] { "2in", "1in" }, table.TableColumns.Cast<TableColumn>().Select(c => c.Width.ToString()));
            var header = (TextBox)table.Header.TableRows[0].TableCells[0].ReportItems.Cast<ReportItem>().Single();
            Assert.Equal("Make", header.Value.ToString());
            var cell = (TextBox)table.Details.TableRows[0].TableCells[1].ReportItems.Cast<ReportItem>().Single();
            Assert.Equal("PriceCell", cell.Name);
            Assert.Equal("=Fields!Price.Value", cell.Value.ToString());
            Assert.Equal("6.5in", report.Width.ToString());
        }

        [Fact]
        public void LoadsSavesAndLoadsAgain()
        {
            var file = DataFile("cars.rdlx");
            var report = Filter(file).DeserializeRoot(new FileInfo(file));
            CheckCars(report);

            var copy = Path.Combine(Path.GetTempPath(), "PageReportModelTests-" + Guid.NewGuid().ToString("N") + ".rdlx");
            try
            {
                Filter(file).SerializeRoot(report, new FileInfo(copy));
                CheckCars(Filter(copy).DeserializeRoot(new FileInfo(copy)));
            }
            finally
            {
                File.Delete(copy);
            }
        }

        [Fact]
        public void SavesAsRdlxJsonAndLoadsAgain()
        {
            var file = DataFile("cars.rdlx");
            var report = Filter(file).DeserializeRoot(new FileInfo(file));
            var copy = Path.Combine(Path.GetTempPath(), "PageReportModelTests-" + Guid.NewGuid().ToString("N") + ".rdlx-json");
            try
            {
                Filter(file).SerializeRoot(report, new FileInfo(copy));
                CheckCars(Filter(copy).DeserializeRoot(new FileInfo(copy)));
            }
            finally
            {
                File.Delete(copy);
            }
        }

        private const string Rdl2005 = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">";

        [Fact]
        public void SelfClosingOrderByKeepsTheRestOfTheReport()
        {
            var report = PersistenceFilter.DeserializeRoot(new StringReader(Rdl2005 + "<ReportParameters>"
                + "<ReportParameter Name=\"A\"><DataType>String</DataType><ValidValues><ParameterValues><ParameterValue><Value>x</Value></ParameterValue>"
                + "</ParameterValues><OrderBy /></ValidValues></ReportParameter>"
                + "<ReportParameter Name=\"B\"><DataType>String</DataType></ReportParameter>"
                + "</ReportParameters><Body><Height>1in</Height></Body><Width>6.5in</Width></Report>"), null);
            Assert.Equal(new[] { "A", "B" }, report.ReportParameters.Cast<ReportParameter>().Select(p => p.Name));
            Assert.Equal("6.5in", report.Width.ToString());
        }

        [Fact]
        public void CustomReportItemKeepsEveryUnknownElementOnSave()
        {
            var report = PersistenceFilter.DeserializeRoot(new StringReader(Rdl2005 + "<Body><ReportItems>"
                + "<CustomReportItem Name=\"C\"><Type>Sample</Type><Foo>1</Foo><Bar>2</Bar><Baz>3</Baz></CustomReportItem>"
                + "</ReportItems><Height>1in</Height></Body><Width>6.5in</Width></Report>"), null);
            var text = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(text))
                Filter(DataFile("cars.rdlx")).SerializeRoot(report, writer);
            Assert.Contains(">1</Foo>", text.ToString());
            Assert.Contains(">2</Bar>", text.ToString());
            Assert.Contains(">3</Baz>", text.ToString());
        }

        [Fact]
        public void CustomElementKeepsChildrenThatFollowEachOtherDirectly()
        {
            var report = PersistenceFilter.DeserializeRoot(new StringReader(Rdl2005 + "<Custom><A>1</A><B>2</B></Custom>"
                + "<Body><Height>1in</Height></Body><Width>6.5in</Width></Report>"), null);
            Assert.Contains(">1</A>", report.Custom.InnerXML);
            Assert.Contains(">2</B>", report.Custom.InnerXML);
        }

        [Fact]
        public void NestedDataGroupingsKeepEverySiblingOnLoad()
        {
            var report = PersistenceFilter.DeserializeRoot(new StringReader(Rdl2005 + "<Body><ReportItems>"
                + "<CustomReportItem Name=\"C\"><Type>Sample</Type><CustomData><DataSetName>D</DataSetName><DataRowGroupings><DataGroupings>"
                + "<DataGrouping><Static>true</Static><DataGroupings><DataGrouping><Static>true</Static></DataGrouping>"
                + "<DataGrouping><Static>true</Static></DataGrouping></DataGroupings></DataGrouping>"
                + "</DataGroupings></DataRowGroupings></CustomData></CustomReportItem>"
                + "</ReportItems><Height>1in</Height></Body><Width>6.5in</Width></Report>"), null);
            var item = Assert.IsType<CustomReportItem>(report.Body.ReportItems.Cast<ReportItem>().Single());
            var top = Assert.Single(item.CustomData.DataRowGroupings.Cast<DataGrouping>());
            Assert.Equal(2, top.DataGroupings.Count);
        }

        [Fact]
        public void FileThatIsNoReportEndsInPersistenceException()
        {
            var file = DataFile("notareport.rdlx");
            var e = Assert.Throws<PersistenceException>(() => Filter(file).DeserializeRoot(new FileInfo(file)));
            Assert.Equal(PersistenceException.ErrorCodes.UnrecognizedFileFormat, e.ErrorCode);
        }

#pragma warning disable CS0618
        [Fact]
        public void ClearingABandsStartBreakKeepsItsEndBreak()
        {
            var band = new Band();
            band.PageBreak.BreakLocation = BreakLocation.End;
            band.PageBreakAtStart = false;
            Assert.Equal(BreakLocation.End, band.PageBreak.BreakLocation);
        }

        [Fact]
        public void ClearingOneBreakOfABandedListGroupKeepsTheOther()
        {
            var group = new BandedListGroup();
            group.PageBreakAtStart = true;
            group.PageBreakAtEnd = false;
            Assert.Equal(BreakLocation.Start, group.PageBreak.BreakLocation);

            group.PageBreak.BreakLocation = BreakLocation.End;
            group.PageBreakAtStart = false;
            Assert.Equal(BreakLocation.End, group.PageBreak.BreakLocation);
        }
#pragma warning restore CS0618

        [Fact]
        public void ChartCategoriesMadeOfStaticCategoriesOnlyAreValid()
        {
            var grouping = new CategoryGrouping();
            grouping.StaticCategories.Add(new StaticMember { Label = "North" });
            Assert.Empty(grouping.Validate(new ValidationContext(ValidationMode.DesignTime)));
        }

        [Fact]
        public void ChoosingAThemeKeepsAnotherThemeWhoseNameHoldsIt()
        {
            var report = new Report();
            report.Themes.Add("darkblue.rdlx-theme");
            report.Themes.Add("blue.rdlx-theme");
            report.ThemeUri = "blue.rdlx-theme";
            Assert.Equal(new[] { "blue.rdlx-theme", "darkblue.rdlx-theme" }, report.Themes.Cast<string>());
        }

        [Fact]
        public void ParameterComesAfterEveryParameterItsDefaultNames()
        {
            var report = PersistenceFilter.DeserializeRoot(new StringReader(Rdl2005 + "<ReportParameters>"
                + "<ReportParameter Name=\"C\"><DataType>String</DataType><DefaultValue><Values><Value>=Parameters!A.Value &amp; Parameters!B.Value</Value>"
                + "</Values></DefaultValue></ReportParameter>"
                + "<ReportParameter Name=\"A\"><DataType>String</DataType></ReportParameter>"
                + "<ReportParameter Name=\"B\"><DataType>String</DataType></ReportParameter>"
                + "</ReportParameters><Body><Height>1in</Height></Body><Width>6.5in</Width></Report>"), null);
            var sorted = GrapeCity.ActiveReports.Rdl.Tools.ParameterCollectionExtensions.Sort(report.ReportParameters);
            Assert.Equal(new[] { "A", "B", "C" }, sorted.Keys.Cast<ReportParameter>().Select(p => p.Name));
        }

        private static string Save(Report report)
        {
            var text = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(text))
                Filter(DataFile("cars.rdlx")).SerializeRoot(report, writer);
            return text.ToString();
        }

        [Fact]
        public void MatrixRowWhoseFirstCellIsEmptyKeepsItsOtherCellsOnSave()
        {
            var report = PersistenceFilter.DeserializeRoot(new StringReader(Rdl2005 + "<Body><ReportItems><Matrix Name=\"M\">"
                + "<Corner><ReportItems><Textbox Name=\"Corner\"><Value>c</Value></Textbox></ReportItems></Corner>"
                + "<ColumnGroupings><ColumnGrouping><Height>0.25in</Height><StaticColumns>"
                + "<StaticColumn><ReportItems><Textbox Name=\"Col1\"><Value>a</Value></Textbox></ReportItems></StaticColumn>"
                + "<StaticColumn><ReportItems><Textbox Name=\"Col2\"><Value>b</Value></Textbox></ReportItems></StaticColumn>"
                + "</StaticColumns></ColumnGrouping></ColumnGroupings>"
                + "<RowGroupings><RowGrouping><Width>1in</Width><StaticRows><StaticRow><ReportItems><Textbox Name=\"Row1\"><Value>r</Value></Textbox>"
                + "</ReportItems></StaticRow></StaticRows></RowGrouping></RowGroupings>"
                + "<MatrixColumns><MatrixColumn><Width>1in</Width></MatrixColumn><MatrixColumn><Width>1in</Width></MatrixColumn></MatrixColumns>"
                + "<MatrixRows><MatrixRow><Height>0.25in</Height><MatrixCells><MatrixCell></MatrixCell>"
                + "<MatrixCell><ReportItems><Textbox Name=\"Cell2\"><Value>x</Value></Textbox></ReportItems></MatrixCell>"
                + "</MatrixCells></MatrixRow></MatrixRows></Matrix></ReportItems><Height>1in</Height></Body><Width>6.5in</Width></Report>"), null);
            Assert.Contains("\"Cell2\"", Save(report));
        }

        [Fact]
        public void CodeModulesAfterAnEmptyFirstEntryAreSaved()
        {
            var report = PersistenceFilter.DeserializeRoot(new StringReader(Rdl2005 + "<Body><Height>1in</Height></Body><Width>6.5in</Width></Report>"), null);
            report.CodeModules.Add("");
            report.CodeModules.Add("System.Web");
            Assert.Contains(">System.Web</CodeModule>", Save(report));
        }

        [Fact]
        public void UnknownElementDoesNotHideTheSiblingRightAfterIt()
        {
            var report = PersistenceFilter.DeserializeRoot(new StringReader(Rdl2005 + "<Body>"
                + "<rd:Note xmlns:rd=\"http://schemas.microsoft.com/SQLServer/reporting/reportdesigner\">n</rd:Note><Height>2in</Height>"
                + "</Body><Width>6.5in</Width></Report>"), null);
            Assert.Equal("2in", report.Body.Height.ToString());
        }
    }
}
