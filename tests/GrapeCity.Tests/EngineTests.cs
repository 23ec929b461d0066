using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Numerics;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.Documents.Imaging;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// A page report runs as a caller renders it: ReportProcessor processes the definition with its data, and the
    /// engine's DocumentRenderer lays it out to pages and draws each page on the canvas its generator hands out (the
    /// library's GraphicsCanvas over a bitmap, with the texts drawn on it recorded).
    /// </summary>
    public class EngineTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static Report Load(string name) =>
            new PersistenceFilter(ReportComponentFactory.Instance, null, new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar)))
                .DeserializeRoot(new FileInfo(Path.Combine(DataFolder, name)));

        private static DataTable Cars(int count)
        {
            var cars = new DataTable();
            cars.Columns.Add("Make");
            cars.Columns.Add("Price", typeof(int));
            for (int i = 1; i <= count; i++)
                cars.Rows.Add("Car" + i, i * 10);
            return cars;
        }

        private static List<List<string>> Render(Report report, DataTable table, PageGeneratorSettings settings = null)
        {
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => table };
            var processor = new ReportProcessor(report, new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar)), config);
            var generator = new TextRecorder();
            new DocumentRenderer(processor.Process(false), generator).Render(settings ?? new PageGeneratorSettings());
            return generator.Pages;
        }

        [Fact]
        public void PageReport_RendersTableRowsPageHeadersAndExpressions()
        {
            var pages = Render(Load("pages.rdlx"), Cars(12));

            Assert.True(pages.Count > 1, string.Join(" / ", pages.Select(p => string.Join(",", p))));
            Assert.All(pages, p => Assert.Contains("Car list", p));
            Assert.Contains("Total 1560", pages[0]);
            var cells = pages.SelectMany(p => p).Where(t => t.StartsWith("Car") && t != "Car list").ToList();
            Assert.Equal(Enumerable.Range(1, 12).Select(i => "Car" + i), cells);
            Assert.Contains("120", pages.Last());
        }

        /// <summary>
        /// A data set whose data source the report lacks ends in the engine's DataProcessingException; a text box bound
        /// to a field the data set lacks renders empty while the rest of the page renders.
        /// </summary>
        [Fact]
        public void MissingDataSourceAndWrongField_EndAsTheEngineSays()
        {
            var noSource = Load("pages.rdlx");
            noSource.DataSources.Clear();
            var e = Assert.Throws<DataProcessingException>(() => Render(noSource, Cars(3)));
            Assert.Equal(DataProcessingException.ErrorCodes.DataSourceNotFound, e.ErrorCode);

            var wrongField = Load("pages.rdlx");
            ((TextBox)wrongField.Body.ReportItems[0]).Value = "=Fields!Nope.Value";
            var page = Assert.Single(Render(wrongField, Cars(3)));
            Assert.Equal(new[] { "Car list", "Car1", "10", "Car2", "20", "Car3", "30" }, page.Take(7));
            Assert.DoesNotContain(page, t => t.StartsWith("Total"));
        }

        [Fact]
        public void ActionKey_WithSlashesInItsDataParsesBack()
        {
            var key = (GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey)"Report1/Chart1/3/slice?1/2/2020";
            Assert.Equal(GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKind.Slice, key.Kind);
            Assert.Equal("Report1/Chart1/3/slice?1/2/2020", key.ToString());
        }

        /// <summary>A value in a saved snapshot is read back as the type the JSON names only when that type is a plain value.</summary>
        public class SnapshotProbe { public string Name { get; set; } }

        [Fact]
        public void SnapshotValue_IsBuiltOnlyAsAPlainValueType()
        {
            var span = "{\"type\":\"" + typeof(TimeSpan).AssemblyQualifiedName + "\",\"value\":\"01:02:03\"}";
            var probe = "{\"type\":\"" + typeof(SnapshotProbe).AssemblyQualifiedName + "\",\"value\":{\"Name\":\"a\"}}";

            Assert.Equal(new TimeSpan(1, 2, 3), GrapeCity.ActiveReports.Rendering.DataProcessing.Persistence.SnapshotSerializer.Parse<object>(span));
            Assert.Throws<System.Text.Json.JsonException>(() => GrapeCity.ActiveReports.Rendering.DataProcessing.Persistence.SnapshotSerializer.Parse<object>(probe));
        }

        [Fact]
        public void ImageInfos_WhoseStreamsWereReadAlready_DifferByTheirBytes()
        {
            var first = new MemoryStream(new byte[] { 1, 2, 3 });
            var second = new MemoryStream(new byte[] { 1, 2, 4 });
            first.Position = first.Length;
            second.Position = second.Length;

            Assert.False(new ImageInfo(first, "image/png").Equals(new ImageInfo(second, "image/png")));
        }

        /// <summary>
        /// The layout combinators' KeepTogether over content that starts with a page break (LayoutCombinators.PageBreakBefore):
        /// after the break the content goes on with what follows the break, instead of breaking again on every page.
        /// </summary>
        [Fact]
        public void KeptTogetherContentStartingWithAPageBreakGoesOnAfterTheBreak()
        {
            var library = typeof(TextMetricsProvider).Assembly;
            Type Internal(string name) => library.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal." + name, true);
            var combinators = Internal("LayoutCombinators");
            var group = Internal("ILayoutGroup`1").MakeGenericType(typeof(string));
            var result = Internal("IBlockLayoutResult`1").MakeGenericType(typeof(string));
            var size = Expression.Parameter(typeof(int));
            var complete = Internal("SectionResults").GetMethod("Complete").MakeGenericMethod(typeof(string));
            var body = Expression.Lambda(group, Expression.Call(complete, Expression.Constant(10), Expression.Constant("body"),
                Expression.Constant(GrapeCity.ActiveReports.Layout.EndSection.None)), size).Compile();
            var content = combinators.GetMethod("PageBreakBefore").MakeGenericMethod(typeof(string))
                .Invoke(null, new object[] { body, GrapeCity.ActiveReports.Layout.EndSection.PageBreak });
            var r = Expression.Parameter(result);
            var makeResult = Expression.Lambda(typeof(Func<,>).MakeGenericType(result, typeof(string)), Expression.Property(r, "Body"), r).Compile();
            var keepTogether = combinators.GetMethods().Single(m => m.Name == "KeepTogether" && m.GetParameters().Length == 3)
                .MakeGenericMethod(typeof(string), typeof(string));
            object Is(object segment, string property) => result.GetProperty(property).GetValue(segment);

            var first = ((Delegate)keepTogether.Invoke(null, new object[] { content, 100, makeResult })).DynamicInvoke(100);
            var next = ((Delegate)Is(first, "Tail")).DynamicInvoke(100);

            Assert.Equal(true, Is(first, "IsPageBreak"));
            Assert.Equal(false, Is(next, "IsPageBreak"));
            Assert.Equal(true, Is(next, "IsCompleted"));
            Assert.Equal("body", Is(next, "Body"));
        }

        [Fact]
        public void StyleNameThatEvaluatesToNothing_RendersTheTextBoxInTheDefaultStyle()
        {
            var report = Load("pages.rdlx");
            ((TextBox)report.Body.ReportItems[0]).Style.StyleName = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse("=Nothing");
            var page = Assert.Single(Render(report, Cars(3)));
            Assert.Contains("Total 120", page);
        }

        [Fact]
        public void ShapeStyleThatEvaluatesToNothing_RendersTheShapeWithThePage()
        {
            var report = Load("pages.rdlx");
            report.Body.ReportItems.Add(new GrapeCity.ActiveReports.PageReportModel.Shape { Name = "Frame", Width = "0.1in", Height = "0.1in",
                ShapeStyle = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse("=Nothing") });
            var page = Assert.Single(Render(report, Cars(3)));
            Assert.Contains("Total 120", page);
        }

        /// <summary>
        /// A table group with PageBreakAtEnd (read as BreakLocation Between) breaks between its instances only: the
        /// table goes on under the text box on page 1 with the first group's rows, one page a group.
        /// </summary>
        [Fact]
        public void TableGroupWithPageBreakAtEnd_StartsOnPageOneAndGivesAPageAGroup()
        {
            var xml = File.ReadAllText(Path.Combine(DataFolder, "pages.rdlx")).Replace("<Details>", "<TableGroups><TableGroup><Grouping Name=\"Pair\"><GroupExpressions>" +
                "<GroupExpression>=(Fields!Price.Value + 10) \\ 20</GroupExpression></GroupExpressions><PageBreakAtEnd>true</PageBreakAtEnd></Grouping></TableGroup></TableGroups><Details>");
            Report report = null;
            new PersistenceFilter(ReportComponentFactory.Instance, null, new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar)))
                .DeserializeRoot(new StringReader(xml), r => report = r);
            var pages = Render(report, Cars(6));

            Assert.Equal(new[] { "Car1", "Car2" }, pages[0].Where(t => t.StartsWith("Car") && t != "Car list"));
            Assert.Equal(3, pages.Count);
        }

        /// <summary>
        /// Continuous (galley) layout from page 2 on: the pages before the start page are skipped and the rest are
        /// rendered, as in the same layout from page 1 less its first page.
        /// </summary>
        [Fact]
        public void ContinuousLayoutWithAStartPage_RendersThePagesFromThatPageOn()
        {
            Report GroupedReport()
            {
                var xml = File.ReadAllText(Path.Combine(DataFolder, "pages.rdlx")).Replace("<Details>", "<TableGroups><TableGroup><Grouping Name=\"Pair\"><GroupExpressions>" +
                    "<GroupExpression>=(Fields!Price.Value + 10) \\ 20</GroupExpression></GroupExpressions><PageBreakAtEnd>true</PageBreakAtEnd></Grouping></TableGroup></TableGroups><Details>");
                Report report = null;
                new PersistenceFilter(ReportComponentFactory.Instance, null, new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar)))
                    .DeserializeRoot(new StringReader(xml), r => report = r);
                return report;
            }
            var all = Render(GroupedReport(), Cars(6), new PageGeneratorSettings { PageSettings = { IsPaginated = false } });
            var fromTwo = Render(GroupedReport(), Cars(6), new PageGeneratorSettings { PageSettings = { IsPaginated = false, StartPage = 2 } });

            Assert.True(all.Count > 1, all.Count.ToString());
            Assert.Equal(all.Skip(1), fromTwo);
        }

        /// <summary>
        /// A tablix in place of the table, a header row over a row group on the make, renders a row a car.
        /// </summary>
        [Fact]
        public void PageReportWithATablix_RendersItsRows()
        {
            string Cell(string name, string value) => "<TablixRow><Height>0.25in</Height><TablixCells><TablixCell><CellContents><Textbox Name=\"" + name +
                "\"><Value>" + value + "</Value></Textbox></CellContents></TablixCell></TablixCells></TablixRow>";
            var xml = File.ReadAllText(Path.Combine(DataFolder, "pages.rdlx"));
            int start = xml.IndexOf("<Table "), end = xml.IndexOf("</Table>") + "</Table>".Length;
            xml = xml.Substring(0, start) + "<Tablix Name=\"CarTablix\"><DataSetName>CarList</DataSetName><Top>0.25in</Top><Width>2in</Width><TablixBody><TablixColumns><TablixColumn>" +
                "<Width>2in</Width></TablixColumn></TablixColumns><TablixRows>" + Cell("Head", "Makes") + Cell("MakeCell", "=Fields!Make.Value") + "</TablixRows></TablixBody>" +
                "<TablixColumnHierarchy><TablixMembers><TablixMember /></TablixMembers></TablixColumnHierarchy><TablixRowHierarchy><TablixMembers><TablixMember>" +
                "<KeepWithGroup>After</KeepWithGroup></TablixMember><TablixMember><Group Name=\"Car\"><GroupExpressions><GroupExpression>=Fields!Make.Value" +
                "</GroupExpression></GroupExpressions></Group></TablixMember></TablixMembers></TablixRowHierarchy></Tablix>" + xml.Substring(end);
            Report report = null;
            new PersistenceFilter(ReportComponentFactory.Instance, null, new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar)))
                .DeserializeRoot(new StringReader(xml), r => report = r);
            var page = Assert.Single(Render(report, Cars(3)));

            Assert.Equal(new[] { "Makes", "Car1", "Car2", "Car3" }, page.Where(t => t == "Makes" || t.StartsWith("Car") && t != "Car list"));
        }

        /// <summary>
        /// A tablix column group on the make that breaks at its start, two columns a car (make and price): the break
        /// comes before each car, not before each of its columns, so a car's make and price share a page.
        /// </summary>
        [Fact]
        public void TablixColumnGroupWithAPageBreak_KeepsTheColumnsOfAnInstanceOnOnePage()
        {
            string Cell(string name, string value) => "<TablixCell><CellContents><Textbox Name=\"" + name + "\"><Value>" + value + "</Value></Textbox></CellContents></TablixCell>";
            var xml = File.ReadAllText(Path.Combine(DataFolder, "pages.rdlx"));
            int start = xml.IndexOf("<Table "), end = xml.IndexOf("</Table>") + "</Table>".Length;
            xml = xml.Substring(0, start) + "<Tablix Name=\"CarTablix\"><DataSetName>CarList</DataSetName><Top>0.25in</Top><Width>2in</Width><TablixBody><TablixColumns>" +
                "<TablixColumn><Width>1in</Width></TablixColumn><TablixColumn><Width>1in</Width></TablixColumn></TablixColumns><TablixRows><TablixRow><Height>0.25in</Height>" +
                "<TablixCells>" + Cell("MakeCell", "=Fields!Make.Value") + Cell("PriceCell", "=Fields!Price.Value") + "</TablixCells></TablixRow></TablixRows></TablixBody>" +
                "<TablixColumnHierarchy><TablixMembers><TablixMember><Group Name=\"Car\"><GroupExpressions><GroupExpression>=Fields!Make.Value</GroupExpression></GroupExpressions>" +
                "<PageBreak><BreakLocation>Start</BreakLocation></PageBreak></Group><TablixMembers><TablixMember /><TablixMember /></TablixMembers></TablixMember></TablixMembers>" +
                "</TablixColumnHierarchy><TablixRowHierarchy><TablixMembers><TablixMember /></TablixMembers></TablixRowHierarchy></Tablix>" + xml.Substring(end);
            Report report = null;
            new PersistenceFilter(ReportComponentFactory.Instance, null, new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar)))
                .DeserializeRoot(new StringReader(xml), r => report = r);
            var pages = Render(report, Cars(3));

            Assert.All(new[] { 1, 2, 3 }, i => Assert.Contains((i * 10).ToString(), Assert.Single(pages, p => p.Contains("Car" + i))));
        }

        /// <summary>
        /// A text box whose action applies a parameter value: the processed item's action reports itself as an
        /// apply-parameters action (what viewers and renderers look for to apply it), not as a slice.
        /// </summary>
        [Fact]
        public void TextBoxActionThatAppliesAParameter_ReportsTheApplyParametersType()
        {
            var report = Load("pages.rdlx");
            var apply = new GrapeCity.ActiveReports.PageReportModel.ApplyParametersAction();
            apply.Parameters.Add(new ApplyParameter { Name = "Make", Type = GrapeCity.ActiveReports.PageReportModel.ApplyParameterType.Set, Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Car1") });
            report.Body.ReportItems[0].Action = new GrapeCity.ActiveReports.PageReportModel.Action { ApplyParameters = apply };
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]), LocateDataSource = args => Cars(3) };
            var processed = new ReportProcessor(report, new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar)), config).Process(false);

            Assert.Equal(ActionType.ApplyParameters, processed.Body.ReportItems.First().Action.ActionType);
        }

        /// <summary>
        /// The generator the renderer draws through: each page is drawn by GraphicsCanvas on a bitmap; the texts are kept.
        /// </summary>
        private sealed class TextRecorder : IGenerator
        {
            public readonly List<List<string>> Pages = new List<List<string>>();
            public ITextMetricsProvider MetricsProvider => TextMetricsProvider.Default;
            public IRenderersFactory RenderersFactory => GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance;
            public IInteractivityRenderer InteractivityRenderer => null;
            public void Init(IReport report) { }

            public IDrawingCanvas NewPage(int pageNumber, SizeF pageSize)
            {
                var texts = new List<string>();
                Pages.Add(texts);
                var bitmap = new GcBitmap((int)(pageSize.Width / 15) + 1, (int)(pageSize.Height / 15) + 1, false, 96, 96);
                return new Recording(new GraphicsCanvas(bitmap.CreateGraphics(Color.White), GlobalFonts.Fonts), texts);
            }
        }

        private sealed class Recording : IDrawingCanvas, IDisposable
        {
            private readonly IDrawingCanvas _c;
            private readonly List<string> _texts;
            public Recording(IDrawingCanvas canvas, List<string> texts) { _c = canvas; _texts = texts; }
            public void Dispose() => (_c as IDisposable)?.Dispose();
            public void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format) { _texts.Add(value); _c.DrawString(value, font, brush, layoutRectangle, format); }
            public BrushEx CreateSolidBrush(Color color) => _c.CreateSolidBrush(color);
            public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null) => _c.CreateLinearGradientBrush(point1, point2, color1, color2, blend);
            public BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor) => _c.CreateRadialGradientBrush(centerPoint, radiusX, radiusY, centerColor, surroundingColor);
            public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops) => _c.CreateLinearGradientBrush(point1, point2, color1, color2, stops);
            public BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, Color centerColor, Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds, Matrix3x2? brushTransform) => _c.CreateRadialGradientBrush(centerPoint, focusPoint, centerRadius, centerColor, surroundingColor, stops, brushBounds, brushTransform);
            public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor) => _c.CreateHatchBrush(hatchStyle, foreColor, backColor);
            public PenEx CreatePen(Color color, float width) => _c.CreatePen(color, width);
            public PenEx CreatePen(Color color) => _c.CreatePen(color);
            public ImageEx CreateImage(ImageInfo image) => _c.CreateImage(image);
            public ImageEx CreateImage(ImageInfo image, string cacheID) => _c.CreateImage(image, cacheID);
            public void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100) => _c.DrawImage(image, x, y, width, height, opacity);
            public void DrawLine(PenEx pen, PointF from, PointF to) => _c.DrawLine(pen, from, to);
            public TextRenderingHintEx TextRenderingHint { get => _c.TextRenderingHint; set => _c.TextRenderingHint = value; }
            public SmoothingModeEx SmoothingMode { get => _c.SmoothingMode; set => _c.SmoothingMode = value; }
            public void DrawRectangle(PenEx pen, RectangleF rect) => _c.DrawRectangle(pen, rect);
            public void FillRectangle(BrushEx brush, RectangleF rect) => _c.FillRectangle(brush, rect);
            public void IntersectClip(RectangleF rect) => _c.IntersectClip(rect);
            public void IntersectClip(PathEx path) => _c.IntersectClip(path);
            public void PushState() => _c.PushState();
            public void PopState() => _c.PopState();
            public void DrawEllipse(PenEx pen, RectangleF rect) => _c.DrawEllipse(pen, rect);
            public void FillEllipse(BrushEx brush, RectangleF rect) => _c.FillEllipse(brush, rect);
            public void DrawPolygon(PenEx pen, PointF[] polygon) => _c.DrawPolygon(pen, polygon);
            public void FillPolygon(BrushEx brush, PointF[] polygon) => _c.FillPolygon(brush, polygon);
            public void DrawLines(PenEx pen, PointF[] polyLine) => _c.DrawLines(pen, polyLine);
            public Matrix3x2 Transform { get => _c.Transform; set => _c.Transform = value; }
            public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path) => _c.DrawAndFillPath(pen, brush, path);
        }
    }
}
