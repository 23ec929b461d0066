using System;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics.Devices;
using Xunit;
using ChartBackdrop = GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
using ChartBorder = GrapeCity.ActiveReports.Chart.Border;
using ChartLine = GrapeCity.ActiveReports.Chart.Graphics.Line;
using ChartControl = GrapeCity.ActiveReports.SectionReportModel.ChartControl;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The section report's chart engine (SharpGraphCore) drawn through its GDI canvas, as the
    /// chart control's GDI renderer draws it.
    /// </summary>
    public class ChartTests
    {
        private static int CountPixels(SharpGraphCore chart, Color color, int fromX = 0, int toX = 300)
        {
            using (var bitmap = new Bitmap(300, 200))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    chart.DrawContent(new CanvasGdi(graphics), new Rectangle(0, 0, 300, 200));
                }
                int count = 0;
                for (int x = fromX; x < toX; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                            count++;
                return count;
            }
        }

        private static SharpGraphCore BarChart(Color? backdrop, params double[] values)
        {
            var chart = new SharpGraphCore();
            var area = new ChartArea(true);
            chart.ChartAreas.Add(area);
            var series = new Series();
            chart.Series.Add(series);
            series.ChartArea = area;
            if (backdrop.HasValue)
                series.Properties["Backdrop"] = new ChartBackdrop(backdrop.Value);
            foreach (var value in values)
                series.Points.AddY(value);
            return chart;
        }

        /// <summary>The chart as a series sees it under the mouse, keeping the tooltip text it is given.</summary>
        private sealed class TooltipCatcher : ISharpGraph
        {
            private readonly ISharpGraph _chart;
            public string Tooltip;
            public TooltipCatcher(ISharpGraph chart) { _chart = chart; }
            public void Invalidate() { }
            public System.Collections.Generic.IDictionary<object, string> RegisteredComponents => _chart.RegisteredComponents;
            public ChartAreasCollection ChartAreas => _chart.ChartAreas;
            public LegendsCollection Legends => _chart.Legends;
            public SeriesCollection Series => _chart.Series;
            public GridLayout GridLayout => _chart.GridLayout;
            public UIOptions UIOptions => _chart.UIOptions;
            public object DataSource => _chart.DataSource;
            public bool IsDesignMode => _chart.IsDesignMode;
            public System.Globalization.CultureInfo GetCultureInfo() => _chart.GetCultureInfo();
            public void FixReferences() => _chart.FixReferences();
            public void SetDirty(bool f) => _chart.SetDirty(f);
            public void SetTooltipText(string tooltipText) => Tooltip = tooltipText;
            public void TransferToCore(object engine) => _chart.TransferToCore(engine);
        }

        [Fact]
        public void BarSeriesDrawsItsBarsInTheSeriesColour()
        {
            int bars = CountPixels(BarChart(Color.Red, 1, 3, 2), Color.Red);
            Assert.True(bars > 1000, $"{bars} bar pixels");
        }

        [Fact]
        public void SeriesWithoutBackdropTakesThePalettesFirstColour()
        {
            // The Default palette's first colour (Chart/Control/ControlTemplates.resx).
            int bars = CountPixels(BarChart(null, 1, 3, 2), Color.FromArgb(65, 105, 225));
            Assert.True(bars > 1000, $"{bars} bar pixels");
        }

        [Fact]
        public void PercentStackedBarWithASmallSumStillFillsTheAxis()
        {
            var chart = BarChart(Color.Red, 0.2, 0.3);
            var series = chart.Series[0];
            series.Type = ChartType.StackedBar100Pct;
            series.AxisY.Min = 0;
            series.AxisY.Max = 100;
            int bars = CountPixels(chart, Color.Red);
            Assert.True(bars > 1000, $"{bars} bar pixels");
        }

        [Fact]
        public void XYTypeOnACategoricalAxisIsRefused()
        {
            var series = BarChart(Color.Red, 1, 3, 2).Series[0];
            var error = Assert.Throws<ArgumentException>(() => series.Type = ChartType.LineXY);
            Assert.Contains("numerical X axis", error.Message);
            Assert.Equal(ChartType.Bar2D, series.Type);
        }

        [Fact]
        public void DoubleArrayTextReadsBackTheSameValuesUnderACommaDecimalCulture()
        {
            // The property grid writes and reads the values in the user's culture.
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(DoubleArray));
            var german = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
            var text = converter.ConvertToString(null, german, new DoubleArray(new[] { 1.5, 2 }));
            var back = (DoubleArray)converter.ConvertFromString(null, german, text);
            Assert.Equal(new[] { 1.5, 2 }, new[] { back[0], back[1] });
        }

        [Fact]
        public void LineSeriesLeavesTheGapOfAnEmptyPointOpen()
        {
            var chart = BarChart(null, 1, 2, 2, 2, 1);
            chart.Series[0].Type = ChartType.Line;
            chart.Series[0].Properties["Line"] = new ChartLine(Color.Red, 3);
            // The middle point lies in the middle of the plot; with it empty, the lines on either
            // side end a category away from it.
            Assert.True(CountPixels(chart, Color.Red, 140, 160) > 0);

            chart.Series[0].Points[2].IsEmpty = true;

            Assert.Equal(0, CountPixels(chart, Color.Red, 140, 160));
        }

        [Fact]
        public void ChartAreaWithAWallRangeBetweenItsYAxesIsCloned()
        {
            var area = new ChartArea(true);
            var range = new WallRange();
            range.AdjacentAxes.Add(area.Axes["AxisY"]);
            range.AdjacentAxes.Add(area.Axes["AxisY2"]);
            area.WallRanges.Add(range);

            var copy = (ChartArea)area.Clone();

            Assert.Equal(new[] { "AxisY", "AxisY2" }, new[] { copy.WallRanges[0].AdjacentAxes[0].Name, copy.WallRanges[0].AdjacentAxes[1].Name });
        }

        [Fact]
        public void RpxSaveLayoutLoadLayoutKeepsTheBarSeriesOnItsCategoricalAxis()
        {
            var report = new SectionReport();
            var chart = new ChartControl { Name = "chart", Size = new SizeF(3, 2) };
            report.Sections.Add(SectionType.Detail, "Detail").Controls.Add(chart);
            var area = new ChartArea(true);
            chart.ChartAreas.Add(area);
            var series = new Series();
            chart.Series.Add(series);
            series.ChartArea = area;
            var rpx = new MemoryStream();
            report.SaveLayout(rpx);
            rpx.Position = 0;
            var loaded = new SectionReport();
            loaded.LoadLayout(rpx);
            var back = (ChartControl)loaded.Sections["Detail"].Controls["chart"];
            Assert.Equal(ChartType.Bar2D, back.Series[0].Type);
            Assert.Equal(AxisType.Categorical, back.Series[0].AxisX.AxisType);
            Assert.True(back.ChartAreas[0].Axes.Contains(back.Series[0].AxisX));
        }

        [Fact]
        public void ChartDataSourceTableOutsideADataSetShowsAsText()
        {
            // The property grid shows the chart's data source through this converter.
            var chart = new ChartControl { Name = "chart" };
            var table = new System.Data.DataTable("Sales");
            chart.DataSource = table;
            var property = System.ComponentModel.TypeDescriptor.GetProperties(chart)["DataSource"];
            Assert.Equal("", property.Converter.ConvertToString(table));
        }

        [Fact]
        public void BackdropTextThatNamesNoSavedStyleIsRefused()
        {
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(ChartBackdrop));
            Assert.Throws<InvalidCastException>(() => converter.ConvertFromString("No such style"));
        }

        [Fact]
        public void BorderIsReadFromXmlThatStartsWithAnXmlDeclaration()
        {
            var xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + new ChartBorder(new ChartLine(Color.Red, 3), 4).ToXmlString();

            var border = new ChartBorder(xml);

            Assert.Equal(4, border.ShadowWeight);
            Assert.Equal(3, border.Line.Weight);
        }

        [Fact]
        public void TooltipWithThePointTotalAndTheSeriesTotalShowsBoth()
        {
            var chart = BarChart(Color.Red, 2, 3);
            var series = chart.Series[0];
            series.Properties["Tooltip"] = new LabelInfo { Format = "{PTotal} of {Total}" };
            CountPixels(chart, Color.Red); // drawing hands the series to the engine
            var graph = new TooltipCatcher(chart);

            series.OnMouseMove(new GraphMouseEventArgs(graph, null, Point.Empty, false, 0));

            Assert.Equal("2 of 5", graph.Tooltip);
        }

        [Fact]
        public void ImageFillKeepsTheClipForItselfAndForLaterDrawing()
        {
            var png = new MemoryStream();
            using (var red = new Bitmap(10, 10))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(red))
                    graphics.Clear(Color.Red);
                red.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            png.Position = 0;
            var top = new GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath();
            top.AddRectangle(new RectangleF(0, 0, 100, 50));
            var bottom = new GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath();
            bottom.AddRectangle(new RectangleF(0, 50, 100, 50));
            using (var bitmap = new Bitmap(100, 100))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    var canvas = new CanvasGdi(graphics);
                    canvas.SetClip(new RectangleF(0, 0, 50, 100));
                    canvas.FillPath(top, GrapeCity.ActiveReports.Chart.Drawing.Image.FromStream(png), true, 1, System.Numerics.Matrix3x2.Identity);
                    canvas.FillPath(bottom, Color.Blue);
                }
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(25, 25).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(25, 75).ToArgb());
                // Right of the clip both fills are cut off.
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(75, 25).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(75, 75).ToArgb());
            }
        }

        [Fact]
        public void AxisLabelsAreCopiedIntoAStringArray()
        {
            var labels = new ChartArea(true).Axes["AxisX"].Labels;
            labels.AddRange(new[] { "Q1", "Q2" });
            var copy = new string[3];

            labels.CopyTo(copy, 1);

            Assert.Equal(new[] { null, "Q1", "Q2" }, copy);
        }

        [Fact]
        public void SeriesRemovalRefusedForDuplicateNamesLeavesTheSeriesOnce()
        {
            var chart = new SharpGraphCore();
            var costs = new Series { Name = "Costs" };
            chart.Series.AddRange(new[] { new Series { Name = "Sales" }, new Series { Name = "Sales" }, costs });

            Assert.Throws<ArgumentException>(() => chart.Series.Remove(costs));

            Assert.Equal(3, chart.Series.Count);
            Assert.Same(costs, chart.Series[2]);
        }
    }
}
