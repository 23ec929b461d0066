using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.Documents.Imaging;
using Xunit;
using Dv = GrapeCity.DataVisualization.Chart;

namespace GrapeCity.Tests
{
    /// <summary>
    /// A page report's chart item draws from its data set: ReportProcessor gives the rendered report, DocumentRenderer
    /// lays it out and hands each page's drawing to the generator's canvas (here the library's recording MetaCanvas),
    /// whose items are then played onto a bitmap through GraphicsCanvas.
    /// </summary>
    public class ChartdvTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private sealed class Recorder : MetaCanvas
        {
            public readonly List<CanvasItem> Items;
            private Recorder(List<CanvasItem> items) : base(new ListWriter(items), null, null) { Items = items; }
            public Recorder() : this(new List<CanvasItem>()) { }
            private sealed class ListWriter : IMetaCanvasItemWriter
            {
                private readonly List<CanvasItem> _items;
                public ListWriter(List<CanvasItem> items) { _items = items; }
                public void WriteItem(CanvasItem item) => _items.Add(item);
            }
        }

        private sealed class Generator : IGenerator
        {
            public readonly List<Recorder> Pages = new List<Recorder>();
            public SizeF PageSize;
            public ITextMetricsProvider MetricsProvider => TextMetricsProvider.Default;
            public IRenderersFactory RenderersFactory => GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance;
            public IInteractivityRenderer InteractivityRenderer => null;
            public void Init(IReport report) { }
            public IDrawingCanvas NewPage(int pageNumber, SizeF pageSize)
            {
                PageSize = pageSize;
                Pages.Add(new Recorder());
                return Pages.Last();
            }
        }

        private static Generator Render(string file)
        {
            var locator = new DefaultResourceLocator(new Uri(DataFolder + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator).DeserializeRoot(new FileInfo(Path.Combine(DataFolder, file)));
            var config = new DataTreeBuilderConfig { DataProviders = new CustomDataProvidersFactory(new DataProviderInfo[0]) };
            var generator = new Generator();
            new DocumentRenderer(new ReportProcessor(report, locator, config).Process(false), generator).Render(new PageGeneratorSettings());
            return generator;
        }

        /// <summary>Heights in pixels of the blue columns, left to right.</summary>
        private static List<int> BlueColumns(GcBitmap bitmap)
        {
            var heights = new List<int>();
            int last = 0;
            for (int x = 0; x < bitmap.PixelWidth; x++)
            {
                int height = Enumerable.Range(0, bitmap.PixelHeight).Count(y => { var c = bitmap.GetPixel(x, y); return c.B > 200 && c.R < 60 && c.G < 60; });
                if (height > 0 && last == 0)
                    heights.Add(height);
                else if (height > 0)
                    heights[heights.Count - 1] = Math.Max(heights[heights.Count - 1], height);
                last = height;
            }
            return heights;
        }

        [Fact]
        public void ColumnChart_DrawsItsDataSetWithTitleAndAxisTexts()
        {
            var generator = Render("chart.rdlx");
            var page = Assert.Single(generator.Pages);

            var texts = page.Items.OfType<MetaCanvas.DrawStringCanvasItem>().Select(i => i.Value).ToList();
            Assert.Contains("Seats per car", texts);
            Assert.Contains("Seats", texts);
            Assert.Contains("A001", texts);
            Assert.Contains("A002", texts);
            Assert.Contains("5", texts);

            // Twips to pixels at 96 dpi: 15 to a pixel.
            using (var bitmap = new GcBitmap((int)(generator.PageSize.Width / 15), (int)(generator.PageSize.Height / 15), true, 96, 96))
            {
                using (var graphics = bitmap.CreateGraphics(Color.White))
                    MetaCanvas.Draw(new GraphicsCanvas(graphics, FontsFactory.Instance), page.Items, null);

                // cars.csv: A001 has 5 seats, A002 has 2; the data points are blue.
                var columns = BlueColumns(bitmap);
                Assert.Equal(2, columns.Count);
                Assert.InRange(columns[0] / (double)columns[1], 2.3, 2.7);

                // The category labels and under them the axis title stand below the plot: two bands of dark text under
                // the columns (the labels were laid out above the plot and drawn over the columns, the title off the chart).
                int plotBottom = Enumerable.Range(0, bitmap.PixelHeight).Last(y => Enumerable.Range(0, bitmap.PixelWidth)
                    .Any(x => { var c = bitmap.GetPixel(x, y); return c.B > 200 && c.R < 60 && c.G < 60; }));
                var textRows = Enumerable.Range(plotBottom + 1, bitmap.PixelHeight - plotBottom - 1).Select(y => Enumerable.Range(0, bitmap.PixelWidth)
                    .Any(x => { var c = bitmap.GetPixel(x, y); return c.R < 80 && c.G < 80 && c.B < 80; })).ToList();
                Assert.Equal(2, textRows.Where((dark, i) => dark && (i == 0 || !textRows[i - 1])).Count());
            }
        }

        /// <summary>
        /// The DV chart (dd:DVChart) over the same data: ChartComponent builds its data, the DV engine lays out the
        /// header, the plot's coordinate system, its axes and columns.
        /// </summary>
        [Fact]
        public void DvColumnChart_DrawsItsColumnsWithTitleAndAxisTexts()
        {
            var generator = Render("dvchart.rdlx");
            var page = Assert.Single(generator.Pages);

            var texts = page.Items.OfType<MetaCanvas.DrawStringCanvasItem>().Select(i => i.Value).ToList();
            Assert.Contains("Seats per car", texts);
            Assert.Contains("Model", texts);
            Assert.Contains("Seats", texts);
            Assert.Contains("A001", texts);
            Assert.Contains("A002", texts);
            Assert.Contains("5", texts);

            using (var bitmap = new GcBitmap((int)(generator.PageSize.Width / 15), (int)(generator.PageSize.Height / 15), true, 96, 96))
            {
                using (var graphics = bitmap.CreateGraphics(Color.White))
                    MetaCanvas.Draw(new GraphicsCanvas(graphics, FontsFactory.Instance), page.Items, null);

                // cars.csv: A001 has 5 seats, A002 has 2.
                var columns = BlueColumns(bitmap);
                Assert.Equal(2, columns.Count);
                Assert.InRange(columns[0] / (double)columns[1], 2.3, 2.7);
            }
        }

        /// <summary>
        /// A DV chart whose value field is the constant 2.5 reads it as two and a half under a culture with a decimal
        /// comma: the value axis ends below 10.
        /// </summary>
        [Fact]
        public void DvColumnChart_ConstantDecimalValue_IsReadTheSameUnderACommaDecimalCulture()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rdlx");
            File.WriteAllText(file, File.ReadAllText(Path.Combine(DataFolder, "dvchart.rdlx")).Replace("=Sum(Fields!Seats.Value)", "2.5"));
            var german = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = german;
            try
            {
                var page = Assert.Single(Render(file).Pages);
                var numbers = page.Items.OfType<MetaCanvas.DrawStringCanvasItem>()
                    .Select(i => double.TryParse(i.Value, System.Globalization.NumberStyles.Float, german, out var d) ? d : double.NaN)
                    .Where(d => !double.IsNaN(d)).ToList();
                Assert.NotEmpty(numbers);
                Assert.True(numbers.Max() < 10, string.Join(" ", numbers));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(file);
            }
        }

        /// <summary>
        /// A stroke hit test on a line that runs from the current point to where a canvas arc starts: a point far
        /// from the line and from the arc is no hit.
        /// </summary>
        [Fact]
        public void DvPathStrokeHitTestMissesAPointFarFromItsLines()
        {
            var path = new Dv._Path(new List<Dv.IPathCommand>
            {
                new Dv._MoveToPathCommand(0, 0),
                new Dv._CanvasArcPathCommand(10, 10, 0, 100, 100, 0, Math.PI / 2, 0),
            });
            Assert.False(new Dv._PathUtil().containStroke(path, 2, 0, 50));
        }

        private sealed class PendingResource : Dv.IAsyncResource
        {
            private Dv.AsyncResourceCompleteCallBack _callback;
            private bool _completed;
            public bool _isCompleted() => _completed;
            public void Load(Dv.AsyncResourceCompleteCallBack callback) => _callback = callback;
            public void Complete()
            {
                _completed = true;
                _callback(this);
            }
        }

        /// <summary>
        /// A waiter of the DV resource pool (images the chart loads) that loads another resource and waits again is
        /// called back once that resource is there, and the other waiters still run.
        /// </summary>
        [Fact]
        public void DvResourcePoolWaiterMayLoadAndWaitAgain()
        {
            var pool = new Dv._BuildInAsyncResourcePool();
            var first = new PendingResource();
            var second = new PendingResource();
            var calls = new List<string>();
            pool.load(first);
            pool.wait(p =>
            {
                calls.Add("first");
                pool.load(second);
                pool.wait(q => calls.Add("second"));
            });
            pool.wait(p => calls.Add("other"));
            first.Complete();
            Assert.Equal(new[] { "first", "other" }, calls);
            second.Complete();
            Assert.Equal(new[] { "first", "other", "second" }, calls);
        }

        /// <summary>
        /// A DV time axis in millisecond mode steps by its unit: a unit of 1 over 0 to 10 ms gives a tick per millisecond.
        /// </summary>
        [Fact]
        public void DvTimeAxis_MillisecondUnitGivesATickPerUnit()
        {
            var ticks = new GrapeCity.DataVisualization.Chart._BaseTimeAxisScalePolicy()
                .calculateTicks(0, 10, 1, GrapeCity.DataVisualization.Options.DateMode.MilliSecond);

            Assert.Equal(Enumerable.Range(0, 11).Select(i => (double)i), ticks);
        }

        /// <summary>
        /// A DV log axis with base 10 and a major unit of 100 puts a tick on each power of 100 in its range.
        /// </summary>
        [Fact]
        public void DvLogAxis_MajorUnitAboveTheBaseTicksEachPowerOfTheUnit()
        {
            var ticks = new GrapeCity.DataVisualization.Chart._BaseLogAxisScalePolicy().generateMajorTicks(1e4, 1e8, 10, 100);

            Assert.Equal(new[] { 1e4, 1e6, 1e8 }, ticks);
        }

        /// <summary>
        /// A stock point's HLOC value written with the DV string formatting and no format string: the prices are
        /// numbers, so they take the default number format (whole prices with no decimals, others with two).
        /// </summary>
        [Fact]
        public void DvHlocValue_WithoutFormat_WritesItsPricesAsNumbers()
        {
            var value = new GrapeCity.DataVisualization.Chart._HLOCValueInfo(12.5, 10.25, 11, 12, new GrapeCity.DataVisualization.Chart._StringFormatting());

            Assert.Equal(string.Join(", ", 12.5.ToString("n2"), 10.25.ToString("n2"), 11d.ToString("n0"), 12d.ToString("n0")), value._toString());
        }

        /// <summary>
        /// A DV linear gradient given by its angle is written back as a CSS gradient with that angle, here one that
        /// points up and to the left (between 270 and 360 degrees).
        /// </summary>
        [Fact]
        public void DvLinearGradient_FromAnUpLeftAngle_IsWrittenWithThatAngle()
        {
            var stops = new List<GrapeCity.DataVisualization.Chart.IColorStop>
            {
                new GrapeCity.DataVisualization.Chart._ColorStop("#ff0000", 0),
                new GrapeCity.DataVisualization.Chart._ColorStop("#0000ff", 1),
            };

            var css = GrapeCity.DataVisualization.Chart._ColorUtility._toCssString(GrapeCity.DataVisualization.Chart._LinearGradientColor._fromDegree(300, stops));

            Assert.StartsWith("linear-gradient(" + 300d.ToString("f3") + "deg,", css);
        }

        public sealed class NamedHolder
        {
            public string Name { get; set; }
            public Dictionary<string, string> Map { get; } = new Dictionary<string, string> { ["k"] = "v" };
        }

        /// <summary>
        /// The DV option path writes a number to a text member as its text, and reads a keyed member such as "Map[k]"
        /// through the member's string indexer.
        /// </summary>
        [Fact]
        public void DvNativeExtension_WritesANumberToATextMemberAndReadsAKeyedMember()
        {
            var holder = new NamedHolder();

            Dv._NativeExtension.setPropertyValue(holder, "Name", 5d);

            Assert.Equal("5", holder.Name);
            Assert.Equal("v", Dv._NativeExtension.getPropertyValue(holder, "Map[k]"));
        }

        /// <summary>
        /// A path turned into a polyline of 9 points for morphing: an arc that takes the whole budget gives all 9.
        /// </summary>
        [Fact]
        public void DvPathToPolyline_AnArcGivesItsWholeShareOfPoints()
        {
            var weights = new Dv._Map<Dv.PathCommandType, double>();
            weights._set(Dv.PathCommandType.MoveTo, 0);
            weights._set(Dv.PathCommandType.Arc, 1);
            var path = new Dv._Path(new List<Dv.IPathCommand>
            {
                new Dv._MoveToPathCommand(0, 0),
                new Dv._CanvasArcPathCommand(10, 10, 0, 0, 0, 0, Math.PI, 0),
            });

            var polyline = Dv._PathUtility._createPtsFromPath(path, 9, weights);

            Assert.Equal(9, polyline.InterpolatedXs.Count);
        }

        /// <summary>
        /// A DV number with no format shown in thousands keeps the decimals of the scaled value: 1500 is 1.5 thousand.
        /// </summary>
        [Fact]
        public void DvStringFormatting_InThousands_KeepsTheScaledDecimals()
        {
            Assert.Equal(1.5.ToString("n2"), new Dv._StringFormatting().format(null, 1500d, "Thousands"));
        }

        /// <summary>
        /// A cloned DV rectangle annotation keeps its width, height and rotation: 40 by 20 turned 90 degrees.
        /// </summary>
        [Fact]
        public void DvRectangleAnnotation_Clone_KeepsItsSizeAndRotation()
        {
            var clone = (Dv._RectangleAnnotation)new Dv._RectangleAnnotation(40, 20, 90)._clone();

            Assert.Equal(40, clone.width);
            Assert.Equal(20, clone.height);
            Assert.Equal(Math.PI / 2, clone.rotate.Value, 9);
        }

        /// <summary>
        /// Cutting a DV number to a precision keeps its exponent: 1.2345E-20 cut to two decimals is 1.23E-20.
        /// </summary>
        [Fact]
        public void DvToFixed_Truncating_KeepsTheExponent()
        {
            Assert.Equal(1.23E-20, Dv._Utility._toFixed(1.2345E-20, 2, true));
        }

        /// <summary>
        /// A DV comparison of a null with a number counts the null as zero.
        /// </summary>
        [Fact]
        public void DvCompare_NullAgainstANumber_CountsAsZero()
        {
            Assert.Equal(-1, GrapeCity.DataVisualization.TypeScript.ObjectUtil.Compare(null, 5d));
        }

        private sealed class StyledPoint : Dv.ISymbolPoint
        {
            private readonly double _x;
            private readonly Dv.IStyle _style;
            public StyledPoint(double x, double width) { _x = x; _style = new Dv._Style { strokeWidth = width }; }
            public double? _getX() => _x;
            public double? _getY() => _x;
            public Dv.IStyle _getStyle() => _style;
        }

        /// <summary>
        /// A DV Bezier line whose stroke width changes midway is split in two; the last part's next point wraps
        /// to the line's first point, as the first part's previous point wraps to its last.
        /// </summary>
        [Fact]
        public void DvBezierLine_LastStyleRunWrapsToTheFirstPoint()
        {
            var points = new List<Dv.ISymbolPoint> { new StyledPoint(0, 1), new StyledPoint(1, 1), new StyledPoint(2, 2), new StyledPoint(3, 2) };

            var segments = new Dv._LineSegmentsBuilder()._buildLineSegments(points, GrapeCity.DataVisualization.Options.LineAspect.BezierCurve);

            Assert.Equal(2, segments.Count);
            Assert.Same(points[3], segments[0]._prePoint);
            Assert.Same(points[0], segments[1]._nextPoint);
        }

        /// <summary>
        /// A DV gradient color scale whose first stop is above 0 gives the domain minimum that stop's color.
        /// </summary>
        [Fact]
        public void DvLinearGradientScale_BelowTheFirstStop_TakesItsColor()
        {
            var scale = new Dv._LinearGradientColorScale(0, 10);
            scale._updateRange(new List<Dv.IColorStop> { new Dv._ColorStop("#ff0000", 0.2), new Dv._ColorStop("#0000ff", 1) });

            Assert.Equal("#ff0000", scale._scaleValue(0).color);
        }

        /// <summary>
        /// A DV number that is NaN, written with an integer-only format such as "d", is written plainly.
        /// </summary>
        [Fact]
        public void DvGlobalize_NaNWithAnIntegerFormat_IsWrittenPlainly()
        {
            Assert.Equal(double.NaN.ToString(), Dv._Globalize._format(double.NaN, "d"));
        }

        public sealed class ItemsPoint : Dv.IQueryInterface
        {
            public List<object> items { get; } = new List<object> { 1d };
            public Dv.IQueryInterface queryInterface(string name) => name == "IPointModel" ? this : null;
        }

        /// <summary>
        /// A DV expression binding that ends with "items" reads each point's own items when it is evaluated again.
        /// </summary>
        [Fact]
        public void DvExcelExpressionBinding_EndingWithItems_ReadsTheNextPointToo()
        {
            var binding = new Dv._ExcelExpressionBinding("items");
            var second = new ItemsPoint();
            binding._getValue(new ItemsPoint());

            Assert.Same(second.items, binding._getValue(second));
        }

        /// <summary>
        /// A DV number's fraction that rounds up to the next tenth keeps its place: 0.0999 at two digits is 0.1.
        /// </summary>
        [Fact]
        public void DvNumberToString_FractionRoundingUpToATenth_StaysATenth()
        {
            Assert.Equal("0.1", Dv.DefaultNumberExpressionPolicy._numberToString(0.0999, 2));
        }

        /// <summary>
        /// A DV expression that reads a member of an indexed element, "a[0].c", parses to that member access.
        /// </summary>
        [Fact]
        public void DvSyntaxTreeParser_MemberOfAnIndexedElement_IsParsed()
        {
            var access = Assert.IsAssignableFrom<Dv.IPropertyAccessExpressionSyntaxTree>(Dv._SyntaxTreeParser._defaultParser._parse("a[0].c"));

            Assert.Equal("c", access._name);
            Assert.IsAssignableFrom<Dv.IElementAccessExpressionSyntaxTree>(access._expression);
        }

        /// <summary>
        /// The bounds of an arc that runs from 120 degrees round through 180, 270 and 0 to 60 degrees leave out the
        /// 90-degree point, which the arc never reaches: the highest y is that of the two ends.
        /// </summary>
        [Fact]
        public void DvPathBounds_AnArcFromTheSecondToTheFirstQuadrant_LeavesOutThe90DegreePoint()
        {
            var path = new Dv._Path(new List<Dv.IPathCommand>
            {
                new Dv._MoveToPathCommand(0, 0),
                new Dv._CanvasArcPathCommand(10, 10, 0, 0, 0, 2 * Math.PI / 3, 5 * Math.PI / 3, 0),
            });

            var bounds = Dv._PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder._buildPathBoundRectangle(path);

            Assert.Equal(10 * Math.Sin(Math.PI / 3), bounds.top + bounds.height, 6);
        }

        /// <summary>
        /// A step line of one segment gives that segment's y values, asked for before its x values.
        /// </summary>
        [Fact]
        public void DvStepLineShape_OfOneSegment_GivesItsYs()
        {
            var points = new List<Dv.IPoint> { new Dv.Point(0, 1), new Dv.Point(5, 1), new Dv.Point(5, 3) };
            var shape = new Dv._StepLineShape(points, new List<List<Dv.IPoint>> { points });

            Assert.Equal(new List<double> { 1, 1, 3 }, shape._getSegmentYs().Single());
        }

        /// <summary>
        /// A DV linear gradient whose first stop is a colour named with "to" (tomato) keeps that stop.
        /// </summary>
        [Fact]
        public void DvLinearGradient_FirstStopNamedTomato_IsKeptAsAStop()
        {
            var gradient = (GrapeCity.DataVisualization.Options.ILinearGradientOption)GrapeCity.DataVisualization.Options._ColorOptionConverter._toColorOptionFromString("linear-gradient(tomato, blue)");

            Assert.Equal(2, gradient.colorStops.Count);
        }

        /// <summary>
        /// DV symbol shapes read leniently: a data entry whose shape is a number is left out, and the rest is read.
        /// </summary>
        [Fact]
        public void DvSymbolShapes_DataEntryWithANumberShape_IsLeftOut()
        {
            var json = System.Text.Json.JsonDocument.Parse("[{\"data\":\"a\",\"shape\":5},\"circle\"]").RootElement;

            var shapes = new GrapeCity.DataVisualization.Options._SymbolShapesConverter(false).fromJson(json, new Dv.JsonSerializerSettings());

            Assert.Single(shapes);
        }

        /// <summary>
        /// A DV donut slice that starts at the top (a negative start angle) holds a point inside it just before a full
        /// turn: start -90 degrees, sweep 180, point at -45 degrees mid-ring.
        /// </summary>
        [Fact]
        public void DvDonutShape_StartingAtTheTop_ContainsAPointNearAFullTurn()
        {
            var donut = new Dv._DonutShape(new Dv.Point(0, 0), 100, 50, -Math.PI / 2, Math.PI);

            Assert.True(donut._contains(new Dv.Point(53, -53)));
        }

        private sealed class TenPerCharEngine : Dv.BaseRenderEngine
        {
            public override Dv.ISize measureString(string s) { return new Dv.Size(s.Length * 10, 10); }
            protected override Dv.IRenderEngineApi _renderEngineApi() { return null; }
        }

        /// <summary>
        /// DV word wrap with the caller's separators keeps a piece too wide for the line as a line of its own, and the
        /// text after it follows on the next line.
        /// </summary>
        [Fact]
        public void DvWordWrap_CallerSeparators_KeepsAnOverlongPieceAndTheTextAfterIt()
        {
            var result = Dv._DefaultWordWrapPolicy._defaultWordWrapPolicy.buildWrappedStrings(new TenPerCharEngine(), "aaaaaa bb cc", 50, new List<string> { " " });

            Assert.Equal(new[] { "aaaaaa", "bb cc" }, result.lines.Select(l => l.TrimEnd()));
        }

        /// <summary>
        /// A DV calculate transform whose output name is already a field of the data is refused, and the rows keep
        /// their values. (The option error's message text lives in a resource this build lacks, so the refusal may
        /// surface as a missing-resource error.)
        /// </summary>
        [Fact]
        public void DvCalculateTransform_OntoAnExistingField_IsRefusedAndLeavesTheRows()
        {
            var row = new Dictionary<string, object> { ["a"] = 5d };
            var schema = new Dv._DataSchema(new Dictionary<string, Dv.IDataField> { ["a"] = new Dv._NumberDataField("a", "d") }, "d");
            var sources = new Dv._DataSourceDictionary();
            sources._add(new Dv._DataSource(new List<object> { row }, null, schema));
            var option = new GrapeCity.DataVisualization.Options._CalculateTransformOption { calculate = "1", outputAs = "a" };

            Assert.ThrowsAny<Exception>(() => Dv._CalculateDataSourceTransformPlugin._defaultPlugin.transform(sources, option));
            Assert.Equal(5d, row["a"]);
        }

        /// <summary>
        /// The DV chart's render engine on a page canvas fills a path whose stroke is too thin for a pen, as an area
        /// series without an outline: the canvas gets the path with its fill and no pen.
        /// </summary>
        [Fact]
        public void DvRenderEngine_PathWithoutAStroke_IsStillFilled()
        {
            var canvas = new Recorder();
            var type = typeof(TextMetricsProvider).Assembly.GetType("GrapeCity.ActiveReports.Core.Rendering.Internal.ChartRenderEngine", true);
            var engine = (Dv.IRenderEngine)Activator.CreateInstance(type, canvas, TextMetricsProvider.Default, new RectangleF(0, 0, 1500, 1500));
            engine.fill = new Dv._CssColor("red");
            engine.strokeWidth = 0;
            var path = new Dv._Path(new List<Dv.IPathCommand> { new Dv._MoveToPathCommand(0, 0), new Dv._LineToPathCommand(10, 0), new Dv._LineToPathCommand(10, 10) });

            engine.drawPath(path, GrapeCity.DataVisualization.Options.PathFillType.Nonzero, GrapeCity.DataVisualization.Options.LineCap.Butt, GrapeCity.DataVisualization.Options.LineJoin.Miter);

            var item = Assert.Single(canvas.Items.OfType<MetaCanvas.DrawAndFillPathCanvasItem>());
            Assert.Null(item.Pen);
            Assert.NotNull(item.Brush);
        }

        /// <summary>
        /// A DV chart of two values whose color field is only the VALUESNAME keyword (as the chart wizard sets it for
        /// more than one value) draws a legend with an entry, a small square swatch, for each value.
        /// </summary>
        [Fact]
        public void DvValuesNameColorLegend_OfTwoValues_DrawsAnEntryForEach()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rdlx");
            File.WriteAllText(file, File.ReadAllText(Path.Combine(DataFolder, "dvchart.rdlx")).Replace("</Values>",
                "<Value><Field fieldType=\"Simple\"><Value><FieldItem>=Max(Fields!Seats.Value)</FieldItem></Value></Field></Value></Values>" +
                "<Color><Field fieldType=\"Simple\"><Value><FieldItem>VALUESNAME</FieldItem></Value></Field></Color>"));
            try
            {
                var page = Assert.Single(Render(file).Pages);
                var swatches = page.Items.OfType<MetaCanvas.FillRectangleCanvasItem>()
                    .Where(i => i.Rect.Width == i.Rect.Height && i.Rect.Width < 300).Select(i => i.Rect.Location).Distinct();
                Assert.Equal(2, swatches.Count());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
