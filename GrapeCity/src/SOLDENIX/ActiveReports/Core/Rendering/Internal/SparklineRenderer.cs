/*
 * Draws a sparkline report item onto a drawing canvas as a line, columns, whiskers, area or
 * stacked bar. Render wraps the item in an adapter, shrinks the render area into a plot area, and
 * moves the canvas origin to that area's bottom-left corner. It then picks a value range for the
 * chart type, turns it into a pixel-per-unit ratio, paints the optional range band and calls the
 * drawing routine for the type. The routines share per-call state held in fields (canvas, adapter,
 * plot area, ratio, min and max), so RetrievePlotArea and ComputeRatio must run before any of
 * them.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Drawing;
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
    using GrapeCity.ActiveReports.Rendering.Components.Sparkline;

    internal sealed class SparklineRenderer : IReportItemRenderer
    {
        #region Fields 

        private const int HorizontalGap = 20; // 20px
        private const int VerticalGap = 20; // 20px

        /// <summary>
        /// Used both to reserve room for the end marker in RetrievePlotArea and to size that marker
        /// in DrawMultiline, so the two stay in step.
        /// </summary>
        private const int MarkerWidthFactor = 3;   // a ratio of marker's width to the line's width

        /// <summary>
        /// Stacked bar segments cycle through this many lightness steps and then repeat.
        /// </summary>
        private const int MaxColorSteps = 8;   // maximum number of colors in gradient

        private SparklineChartAdapter _sparklineChart;
        private IDrawingCanvas _canvas;
        private RectangleF _plotArea;
        /// <summary>
        /// Pixels per value unit on the vertical axis, set by ComputeRatio; zero when the range or
        /// height gives no finite value.
        /// </summary>
        private double _ratio;
        private double _min;
        private double _max;
        #endregion

        #region IReportItemRenderer Members 

        public void Render(IReportItem reportItem, IDrawingCanvas canvas, ITextMetricsProvider measurer, RectangleF renderArea)
        {
            _canvas = canvas;
            // The item is either the sparkline itself or a custom item adapter whose original item
            // is the sparkline; any other type fails the cast.
            ISparklineChart chart = reportItem as ISparklineChart ??
                     (ISparklineChart)((ICustomReportItemAdapter)reportItem).OriginalReportItem;
            _sparklineChart = new SparklineChartAdapter(chart);
            // Runs even for an empty series, so the canvas transform is changed even when nothing
            // is drawn.
            RetrievePlotArea(renderArea);
            if (_sparklineChart.Series.Count > 0)
            {
                switch (_sparklineChart.SparklineType)
                {
                    case SparklineType.Columns:
                        // get min and max for Columns type, so base value of 0 should be
                        // involved to computing of min and max
                        _min = Math.Min(_sparklineChart.Series.Statistics.Min, 0);
                        _max = Math.Max(_sparklineChart.Series.Statistics.Max, 0);
                        break;

                    // Whiskers only show the sign of each value, so the scale is fixed at -1..1
                    // with zero in the middle.
                    case SparklineType.Whiskers:
                        _min = -1;
                        _max = 1;
                        break;

                    // Stacked bars fill the full plot height and scale widths by the series sum,
                    // so the vertical range is only nominal.
                    case SparklineType.StackedBar:
                        _min = 0;
                        _max = 1;
                        break;

                    default:
                        _min = _sparklineChart.Series.Statistics.Min;
                        _max = _sparklineChart.Series.Statistics.Max;
                        break;
                }

                ComputeRatio();
                DrawRange();

                switch (_sparklineChart.SparklineType)
                {
                    case SparklineType.Line:
                        DrawMultiline();
                        break;

                    case SparklineType.Columns:
                        DrawColumns();
                        break;

                    case SparklineType.Whiskers:
                        DrawWhiskers();
                        break;

                    case SparklineType.Area:
                        DrawArea();
                        break;
                    case SparklineType.StackedBar:
                        DrawStackedBar();
                        break;

                    default:
                        DrawMultiline();
                        break;
                }
            }
        }

        #endregion

        #region Private Methods 
        /// <summary>
        /// Insets the area by the gaps, then reserves half the marker's width at the top, right and
        /// bottom, where the last-point marker can reach. Example: a 200x100 area at the origin
        /// with no marker becomes 160x60 at (20,20); the origin moves to (20,80) and the plot area
        /// becomes (0,0,160,60).
        /// </summary>
        private void RetrievePlotArea(RectangleF renderArea)
        {
            RectangleF area = new RectangleF(renderArea.X, renderArea.Y, renderArea.Width, renderArea.Height);
            area.X += HorizontalGap;
            area.Y += VerticalGap;
            area.Width -= 2 * HorizontalGap;
            area.Height -= 2 * VerticalGap;

            // take marker width into account
            float widthLeft = 0, widthRight = 0, heightTop = 0, heightBottom = 0;
            if (_sparklineChart.IsMarkerVisible)
            {
                float markerHalfWidth;
                using (PenEx pen = RenderHelpers.CreatePen(_canvas, _sparklineChart.LineStyle))
                    markerHalfWidth = MarkerWidthFactor * pen.Width / 2.0f;
                heightTop = Math.Max(heightTop, markerHalfWidth);
                widthRight = Math.Max(widthRight, markerHalfWidth);
                heightBottom = Math.Max(heightBottom, markerHalfWidth);
            }

            _plotArea = new RectangleF(area.X + widthLeft, area.Y + heightTop, area.Width - (widthLeft + widthRight), area.Height - (heightTop + heightBottom));
            // Uses Bounds before X and Y are zeroed below; swapping these steps would translate to
            // the wrong corner.
            _canvas.Transform = MatrixEx.Translate(_canvas.Transform, Bounds.Left, Bounds.Y + Bounds.Height, MatrixOrderEx.Prepend); // set zero point to be at the bottom left
            _plotArea.X = 0;
            _plotArea.Y = 0;
        }

        /// <summary>
        /// An empty or inverted range is widened by one unit each way: min and max both 5 become 4
        /// and 6. With a 60px plot height that gives a ratio of 30px per unit.
        /// </summary>
        private void ComputeRatio()
        {
            if (_min >= _max)
            {
                double temp = _min;
                _min = _max - 1;
                _max = temp + 1;
            }
            double width = _max - _min;
            if (double.IsInfinity(width) || double.IsNaN(width))
                width = 0;
            double height = _plotArea.Height;
            if (width != 0)
                width = height / width;
            if (double.IsInfinity(width) || double.IsNaN(width))
                width = 0;
            _ratio = width;
        }

        /// <summary>
        /// When columns or whiskers would be wider than the maximum column width, each slice uses
        /// that width and the slices pack from the left instead of spreading over the whole plot
        /// width.
        /// </summary>
        private bool NeedsRoundingThinSlices
            =>
                (_sparklineChart.SparklineType == SparklineType.Columns ||
                 _sparklineChart.SparklineType == SparklineType.Whiskers)
                &&
                (_sparklineChart.MaxColumnWidth > 0f)
                && (_sparklineChart.MaxColumnWidth * _sparklineChart.SliceCount < Bounds.Width);

        /// <summary>
        /// Slice i spans from GetSlicesStart(i) to GetSlicesEnd(i). Example: width 160 and 8 slices
        /// give 20px slices, so slice 2 spans 40..60.
        /// </summary>
        private float GetSlicesStart(int index)
        {
            float sliceWidth = Bounds.Width / _sparklineChart.SliceCount;
            if (NeedsRoundingThinSlices)
                sliceWidth = _sparklineChart.MaxColumnWidth;

            return Bounds.X + (index * sliceWidth);
        }

        private float GetSlicesEnd(int index)
        {
            float sliceWidth = Bounds.Width / _sparklineChart.SliceCount;
            if (NeedsRoundingThinSlices)
                sliceWidth = _sparklineChart.MaxColumnWidth;

            return Bounds.X + ((index + 1) * sliceWidth);
        }

        /// <summary>
        /// The origin is at the bottom, so values are drawn upward as negative y: _min maps to 0
        /// and _max to minus the plot height.
        /// </summary>
        private float ComputeY(double value)
        {
            return (float)-((value - _min) * _ratio);
        }

        private void DrawRange()
        {
            if (_sparklineChart.IsRangeVisible && !_sparklineChart.Range.IsEmpty)
            {
                // ComputeY falls as the value rises, so the clipped lower bound gives the larger
                // y; the band is drawn only when it spans a positive height.
                float top = ComputeY(Math.Max(_sparklineChart.Range.LowerBound, _min));
                float bottom = ComputeY(Math.Min(_sparklineChart.Range.UpperBound, _max));
                if (top > bottom)
                {
                    RectangleF area = new RectangleF(Bounds.Left, bottom, Bounds.Width, top - bottom);
                    if (area.Width != 0 && area.Height != 0)
                        using (BrushEx brush = RenderHelpers.CreateBrush(_canvas, _sparklineChart.Range.Backdrop, area))
                            _canvas.FillRectangle(brush, area);
                }
            }
        }

        private void DrawMultiline()
        {
            using (PenEx pen = RenderHelpers.CreatePen(_canvas, _sparklineChart.LineStyle))
            {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                pen.LineJoin = LineJoin.Round;

                // x and y end up holding the last point, which is where the single marker is
                // drawn.
                float x = 0, y = 0;
                PointF[] lines = new PointF[_sparklineChart.Series.Count];
                for (int i = 0; i < _sparklineChart.Series.Count; ++i)
                {
                    float newX = GetSlicesStart(i);
                    float newY = ComputeY(_sparklineChart.Series[i]);
                    lines[i] = new PointF(newX, newY);
                    x = newX;
                    y = newY;
                }

                _canvas.DrawLines(pen, lines);

                if (_sparklineChart.IsMarkerVisible)
                {
                    float radius = MarkerWidthFactor * pen.Width / 2.0f;
                    using (BrushEx brush = _canvas.CreateSolidBrush(_sparklineChart.MarkerColor))
                        _canvas.FillEllipse(brush, new RectangleF(x - radius, y - radius, 2 * radius, 2 * radius));
                }
            }
        }

        /// <summary>
        /// Each column runs from the value to the zero baseline. A non-zero column shorter than
        /// 20px is padded to 20px; a column above the baseline grows upward, one below grows
        /// downward. Columns take the middle 80% of their slice.
        /// </summary>
        private void DrawColumns()
        {
            float baseline = ComputeY(0);
            const float gap = 20.0f;
            for (int i = 0; i < _sparklineChart.Series.Count; ++i)
            {
                float newX = GetSlicesStart(i);
                float newXr = GetSlicesEnd(i);
                float newY = ComputeY(_sparklineChart.Series[i]);
                float y = Math.Min(newY, baseline);
                float height = Math.Abs(newY - baseline);
                if (height != 0 && height < gap)
                {
                    // y differs from the baseline only for positive values, whose rectangle starts
                    // above the baseline.
                    if (y != baseline)
                        y -= gap - height;
                    height = gap;
                }
                RectangleF area = new RectangleF(newX, y, newXr - newX, height);

                float x0 = .1f * area.Width;
                area.X += x0;
                area.Width -= 2 * x0;

                if (area.Width != 0 && area.Height != 0)
                    using (BrushEx brush = RenderHelpers.CreateBrush(_canvas, _sparklineChart.FillStyle, area))
                        _canvas.FillRectangle(brush, area);
            }
        }

        /// <summary>
        /// With the fixed -1..1 scale, height is half the plot height. Positive values fill from
        /// the top down to the baseline, negative values from the baseline down, and zero gets a
        /// thin bar from 0.1 to -0.1 centred on the baseline.
        /// </summary>
        private void DrawWhiskers()
        {
            for (int i = 0; i < _sparklineChart.Series.Count; ++i)
            {
                float newX = GetSlicesStart(i);
                float newXr = GetSlicesEnd(i);
                float newY;

                float height = Math.Abs(ComputeY(_max) - ComputeY(0));

                if (_sparklineChart.Series[i] > 0)
                {
                    newY = ComputeY(_max);
                }
                else if (_sparklineChart.Series[i] < 0)
                {
                    newY = ComputeY(0);
                }
                else
                {
                    newY = ComputeY(_max * 0.2f / 2);
                    height *= 0.2f;
                }

                RectangleF area = new RectangleF(newX, newY, newXr - newX, height);

                float x0 = .1f * area.Width;
                area.X += x0;
                area.Width -= 2 * x0;

                if (area.Width != 0 && area.Height != 0)
                    using (BrushEx brush = RenderHelpers.CreateBrush(_canvas, _sparklineChart.FillStyle, area))
                        _canvas.FillRectangle(brush, area);
            }
        }

        /// <summary>
        /// The polygon closes the series line down to a baseline at 0, or at _min when every value
        /// is above zero. It needs two extra points, one under the first slice and one under the
        /// last.
        /// </summary>
        private void DrawArea()
        {
            PointF[] area = new PointF[_sparklineChart.Series.Count + 2];
            float top = ComputeY(Math.Max(_min, 0));
            float bottom = ComputeY(Math.Max(_max, 0));
            int i;
            float x;
            for (i = 0; i < _sparklineChart.Series.Count; i++)
            {
                x = GetSlicesStart(i);
                if (i == 0)
                    area[i] = new PointF(x, top); // draw the start of the area
                area[i + 1] = new PointF(x, ComputeY(_sparklineChart.Series[i]));
                if (i == _sparklineChart.Series.Count - 1) // draw the end of the area
                    area[i + 2] = new PointF(x, top);
            }

            // The brush rectangle spans from the baseline to the higher of _max and 0, so a
            // gradient fill matches the area's extent.
            using (BrushEx brush = RenderHelpers.CreateBrush(_canvas, _sparklineChart.FillStyle, new RectangleF(Bounds.Left, Math.Min(top, bottom), Bounds.Width, Math.Abs(bottom - top))))
                _canvas.FillPolygon(brush, area);
        }


        private void DrawStackedBar()
        {
            float x = Bounds.X;
            // With the origin at the bottom, -Height is the top of the plot, so each segment
            // covers the full plot height.
            float y = -Bounds.Height;
            float height = Bounds.Height;
            // Each value's width is its share of the series sum. Example: sum 50 over 200px gives
            // 4px per unit. A zero sum yields a non-finite ratio, and then nothing is drawn.
            float ratio = (float)(Bounds.Width / _sparklineChart.Series.Statistics.Sum);
            if (float.IsInfinity(ratio) || float.IsNaN(ratio))
                return;

            Color baseColor = _sparklineChart.FillStyle.FillColor;
            const float step = 1.0f/(float)MaxColorSteps;
            for (int i = 0; i < _sparklineChart.Series.Count; ++i)
            {
                float width = (float)(_sparklineChart.Series[i] * ratio);
                // The lightening amount is i mod 8 times 1/8, so segment 0 keeps the base color
                // and segment 8 repeats it.
                Color color = HslColor.LightenColor(baseColor, (float)(i % MaxColorSteps * step));
                using (BrushEx brush = _canvas.CreateSolidBrush(color))
                    _canvas.FillRectangle(brush, new RectangleF(x, y, width, height));
                x += width;
            }
        }

        /// <summary>
        /// Calls to this method compile only in builds that define DEBUG; it traces the rectangle
        /// as a closed five-point outline.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void DrawBounds(PenEx pen, RectangleF bounds)
        {
            PointF[] bound = new[] { new PointF(bounds.X, bounds.Y), new PointF(bounds.X + bounds.Width, bounds.Y), new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height), new PointF(bounds.X, bounds.Y + bounds.Height), new PointF(bounds.X, bounds.Y) };
            _canvas.DrawPolygon(pen, bound);
        }

        #endregion

        #region Private Properties 

        private IDrawingCanvas Canvas => _canvas;
        private RectangleF Bounds => _plotArea;
        #endregion
    }
}
