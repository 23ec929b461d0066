/*
 * Draws a bullet chart on a drawing canvas. Render finds the chart interface and builds a
 * BulletChartScale that supplies min, max, interval and direction. It then shrinks the given
 * rectangle to make room for gaps, ticks and labels. SetupBounds moves the canvas origin to the
 * bottom-left corner of the plot area and zeroes the bounds location, so every later shape is
 * drawn relative to that origin and higher positions have negative Y. CalculateScaleFactor turns
 * the value span into drawing units per value, and ValueToCoordinate and the rectangle helpers use
 * it to place ranges, the measure bar, the marker, ticks and labels. The fields are set during
 * each Render call and shared by all the helpers, so the steps must run in Render's order.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Dashboard.Rendering.Bullet;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Bullet;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using StringAlignment = GrapeCity.ActiveReports.Drawing.StringAlignmentEx;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    // renders bullet chart
    /// <exclude/>
    internal sealed class BulletChartRenderer : ReportItemRenderer
    {
        #region Private members

        /// <summary>
        /// Inset applied on every side before any padding for ticks or labels, so twice the gap is
        /// taken from both the width and the height.
        /// </summary>
        private const int HorizontalGap = 20;
        private const int VerticalGap = 20;
        /// <summary>
        /// Thickness of the measure bar as a fraction of the plot extent across the axis: a
        /// 300-high horizontal plot gives a 90-high bar.
        /// </summary>
        private const float MeasureWidthFactor = 0.3f;
        /// <summary>
        /// Marker length or diameter as a fraction of the cross-axis extent. At 0.75 the marker is
        /// wider than the 0.3 measure bar, so it still shows beside the bar.
        /// </summary>
        private const float MarkerWidthFactor = 0.75f;
        private IBulletChart bulletChart;
        private BulletChartScale scale;
        private IDrawingCanvas drawingCanvas;
        /// <summary>
        /// Plot area. After SetupBounds its X and Y are zero and only Width and Height matter,
        /// because its location has moved into the canvas transform.
        /// </summary>
        private RectangleF chartBounds;
        /// <summary>
        /// Drawing units per value unit. It is 0 when the value span is empty or not finite.
        /// </summary>
        private double scaleFactor;
        private IDrawingCanvas Canvas => drawingCanvas;
        private RectangleF Bounds => chartBounds;
        #endregion

        #region Public members
        /// <summary>
        /// Renders a bullet chart into specified <see cref="IDrawingCanvas"/>.
        /// </summary>
        /// <param name="dashboardItem">Bullet chart to be rendered.</param>
        /// <param name="canvas">Canvas to draw on.</param>
        /// <param name="textMetrics">Text metrics.</param>
        /// <param name="rect">Rectangle occupied by the bullet chart.</param>
        public void Render(IReportItem dashboardItem, IDrawingCanvas canvas, ITextMetricsProvider textMetrics, RectangleF rect)
        {
            // Stored first because SetupBounds changes this canvas's transform and every drawing
            // helper draws through it.
            drawingCanvas = canvas;

            // get original chart to get access to IBulletChart API
            bulletChart = dashboardItem as IBulletChart;

            // otherwise take it from the adapter
            if (bulletChart == null)
            {
                // An item that is neither an IBulletChart nor an ICustomReportItemAdapter makes
                // this cast throw InvalidCastException.
                ICustomReportItemAdapter dashboardItemAdapter = (ICustomReportItemAdapter)dashboardItem;
                bulletChart = (IBulletChart)dashboardItemAdapter.OriginalReportItem;
            }

            // The scale computes min, max, interval and direction lazily, on first access.
            scale = new BulletChartScale(bulletChart);

            // prepare data model
            if (!scale.HasValue)
                return;

            // Setup the canvas's bounds
            SetupBounds(rect, textMetrics);

            // Calculate the scale factor
            CalculateScaleFactor();

            // Draw ranges
            DrawRanges();

            // draw marker
            if (scale.MarkerValue.HasValue)
                DrawMarker();

            // Draw measure
            DrawMeasure();

            // draw ticks and labels
            DrawTicksAndLabels(textMetrics);
        }

        /// <summary>
        /// Shrinks rect by the gaps, then reserves padding for ticks and labels. Example: a
        /// 2000x600 rect at (0,0) becomes (20,20,1960,560). With horizontal ticks (3pt, 60 twips)
        /// and 200-high labels, the bottom padding is 260, so the plot is (20,20,1960,300) and the
        /// origin moves to (20,320).
        /// </summary>
        private void SetupBounds(RectangleF rect, ITextMetricsProvider textMetrics)
        {
            rect.X += HorizontalGap;
            rect.Y += VerticalGap;
            rect.Width -= 2 * HorizontalGap;
            rect.Height -= 2 * VerticalGap;
            chartBounds = rect;

            float leftPadding = 0, rightPadding = 0, topPadding = 0, bottomPadding = 0;

            // reserve space for ticks outside rect
            if (scale.ShowTicks)
            {
                if (scale.IsHorizontal)
                {
                    // Ticks are reserved below a horizontal axis and to the left of a vertical
                    // one, whether they are drawn inside or outside.
                    bottomPadding = Math.Max(bottomPadding, scale.TickLength.ToTwips());
                }
                else
                {
                    leftPadding = Math.Max(leftPadding, scale.TickLength.ToTwips());
                }
            }

            if (scale.ShowLabels)
            {
                // reserve space for labels at min/max
                SizeF minLabelSize = MeasureLabel(ReportRenderHelpers.ConvertToString(scale.Min, scale.LabelFormat), GetLabelAlignment(scale.Min), textMetrics);
                SizeF maxLabelSize = MeasureLabel(ReportRenderHelpers.ConvertToString(scale.Max, scale.LabelFormat), GetLabelAlignment(scale.Max), textMetrics);

                if (scale.IsHorizontal)
                {
                    // Horizontal labels sit under the ticks, so their height is added to the tick
                    // padding. It is capped at half the inset height so labels never take more
                    // than half the chart.
                    float labelHeight = minLabelSize.Height;
                    if (labelHeight > rect.Height / 2)
                        labelHeight = rect.Height / 2;
                    bottomPadding += labelHeight;
                }
                else
                {
                    // Vertical labels are centred on their ticks, so half a label sticks out past
                    // each end tick. The top uses the Max label and the bottom uses the Min label.
                    topPadding = Math.Max(topPadding, maxLabelSize.Height / 2);
                    bottomPadding = Math.Max(bottomPadding, minLabelSize.Height / 2);
                    float labelWidth = Math.Max(minLabelSize.Width, maxLabelSize.Width);
                    if (labelWidth > rect.Width / 2)
                        labelWidth = rect.Width / 2;

                    // The widest end label, capped at half the width, plus one tick length. This
                    // matches DrawLabel, which shifts vertical labels an extra tick length to the
                    // left.
                    leftPadding += labelWidth + scale.TickLength.ToTwips();
                }
            }

            // apply paddings
            chartBounds = new RectangleF(leftPadding, topPadding, rect.Width - (leftPadding + rightPadding), rect.Height - (topPadding + bottomPadding));

            // move to the chart area
            chartBounds.Offset(rect.X, rect.Y);

            // Puts the canvas origin at the plot's bottom-left corner. Drawing above the baseline
            // therefore uses negative Y, which is why vertical coordinates are negated below.
            Canvas.Transform = MatrixEx.Translate(Canvas.Transform, Bounds.Left, Bounds.Y + Bounds.Height, MatrixOrderEx.Prepend);

            // The location now lives in the transform, so the bounds keep only their size.
            chartBounds.X = 0;
            chartBounds.Y = 0;
        }

        /// <summary>
        /// Draws ranges of the bullet chart.
        /// </summary>
        /// <exclude/>
        private void DrawRanges()
        {
            // In Forward direction the ranges are walked up from Min; in Backward direction they
            // start from Max. Each range runs from the previous bound to its own BoundValue.
            double rangeStart = (scale.Direction == Direction.Forward) ? scale.Min : scale.Max;

            iat baseColor = new iat(scale.BackgroundColor, false);
            for (int index = 0; index < scale.Ranges.Count; index++)
            {
                double rangeEnd = scale.Ranges[index].BoundValue;

                // Index 0 passes 0, index 1 passes 0.25 and index 2 passes 0.5 to LightenColor.
                // Because index is below Count, the modulo leaves the index unchanged.
                DrawRange(rangeStart, rangeEnd, new FillStyle(
                        baseColor.LightenColor((index % (scale.Ranges.Count + 1)) * 0.25f)));

                rangeStart = rangeEnd;
            }

            // The segment after the last bound gets the next step: 0.75 with three ranges, capped
            // at 1 from four ranges on. With no ranges it gets the plain background color.
            var remainingFill = new FillStyle(
                    (scale.Ranges.Count > 0) ? baseColor.LightenColor(Math.Min(1f, scale.Ranges.Count * 0.25f)) : scale.BackgroundColor);
            DrawRange(rangeStart, (scale.Direction == Direction.Forward) ? scale.Max : scale.Min, remainingFill);
        }

        private void DrawRange(double start, double end, FillStyle fill)
        {
            // Clamps both ends into the scale. On a 0..100 scale, a range from 80 to 150 draws
            // 80..100, and a range wholly above Max collapses to 100..100 and is skipped.
            double clampedStart = Math.Min(Math.Max(start, scale.Min), scale.Max);
            double clampedEnd = Math.Max(Math.Min(end, scale.Max), scale.Min);
            if (clampedStart == clampedEnd)
            {
                return;
            }

            RectangleF rangeRect = scale.IsHorizontal ? GetHorizontalRect(clampedStart, clampedEnd) : GetVerticalRect(clampedStart, clampedEnd);

            // Zero-sized rectangles, such as those from a zero scale factor or an empty plot, are
            // not filled.
            if (rangeRect.Width == 0 || rangeRect.Height == 0)
            {
                return;
            }

            using (var brush = ReportRenderHelpers.CreateBrush(drawingCanvas, fill, rangeRect))
            {
                drawingCanvas.FillRectangle(brush, rangeRect);
            }
        }

        /// <summary>
        /// Draws measure bar of the bullet chart.
        /// </summary>
        /// <exclude/>
        private void DrawMeasure()
        {
            // Clamped so that a value outside the scale fills the bar to the plot edge rather than
            // past it.
            double value = Math.Min(scale.Max, Math.Max(scale.Min, scale.Value));
            PointF valuePoint = ValueToPoint(value);
            float barWidth;
            if (scale.IsHorizontal)
            {
                barWidth = Bounds.Height * MeasureWidthFactor;
            }
            else
            {
                barWidth = Bounds.Width * MeasureWidthFactor;
            }

            using (var brush = drawingCanvas.CreateSolidBrush(scale.ValueColor))
            {
                // The bar grows from the configured Min when one is set, otherwise from the
                // computed scale Min.
                double origin = (bulletChart.Min ?? scale.Min);
                RectangleF barRect;
                double barEnd = (scale.Direction == Direction.Forward) ? origin : value;
                double barStart = (scale.Direction == Direction.Forward) ? value : origin;
                // Keeps start and end in axis direction order so the rectangle size is never negative.
                if ((scale.Direction == Direction.Forward) ? barEnd < barStart : barEnd > barStart)
                {
                    double temp = barEnd;
                    barEnd = barStart;
                    barStart = temp;
                }

                if (scale.IsHorizontal)
                {
                    barRect = GetHorizontalRect(barStart, barEnd);
                    // Centres the bar on the plot's middle line. valuePoint.Y is -Height/2, so
                    // with Height 300 and a 90 bar the bar spans Y -195 to -105.
                    barRect.Y = valuePoint.Y - (barWidth / 2);
                    barRect.Height = barWidth;
                }
                else
                {
                    barRect = GetVerticalRect(barStart, barEnd);
                    barRect.X = valuePoint.X - (barWidth / 2);
                    barRect.Width = barWidth;
                }

                drawingCanvas.FillRectangle(brush, barRect);
            }
        }

        /// <summary>
        /// Draws a bullet chart marker.
        /// </summary>
        /// <exclude/>
        private void DrawMarker()
        {
            // Unlike the measure, a marker outside [Min, Max] is not clamped; it is not drawn at
            // all.
            if (scale.MarkerValue < scale.Min || scale.MarkerValue > scale.Max)
                return;

            PathEx markerPath = CreateMarkerPath();

            // Line markers are stroked with the marker line style. Dot and square markers are
            // filled with the marker's line color and have no outline.
            if (scale.MarkerShape == MarkerShape.Line)
            {
                using (var pen = ReportRenderHelpers.CreatePen(drawingCanvas, scale.MarkerStyle))
                {
                    drawingCanvas.DrawAndFillPath(pen, null, markerPath);
                }
            }
            else
            {
                using (var brush = drawingCanvas.CreateSolidBrush(scale.MarkerStyle.LineColor))
                {
                    drawingCanvas.DrawAndFillPath(null, brush, markerPath);
                }
            }
        }

        /// <summary>
        /// Prints labels and ticks of the bullet chart.
        /// </summary>
        /// <exclude/>
        private void DrawTicksAndLabels(ITextMetricsProvider textMetrics)
        {
            using (var pen = ReportRenderHelpers.CreatePen(drawingCanvas, scale.TickStyle))
            {
                // Steps from Min by Interval while the value stays at or below Max. On 0..100 with
                // interval 20 this draws six ticks: 0, 20, ..., 100.
                for (double tickValue = scale.Min; tickValue <= scale.Max; tickValue += scale.Interval)
                {
                    // DrawTick returns the point where the label for this tick is anchored.
                    PointF labelPoint = DrawTick(pen, tickValue);
                    if (scale.ShowLabels)
                    {
                        DrawLabel(tickValue, labelPoint, GetLabelAlignment(tickValue), textMetrics);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the alignment of the label for the specified value.
        /// </summary>
        private StringAlignment GetLabelAlignment(double value)
        {
            StringAlignment alignment;
            // On a forward horizontal axis the Min label starts at its tick (Near) and the Max
            // label ends at its tick (Far), which keeps end labels within the plot width. Backward
            // swaps the two because Min is then at the right. Labels between the ends are centred.
            // Vertical labels ignore this in DrawLabelText.
            if (value <= scale.Min)
            {
                alignment = (scale.Direction == Direction.Forward) ? StringAlignment.Near : StringAlignment.Far;
            }
            else if (value >= scale.Max)
            {
                alignment = (scale.Direction == Direction.Forward) ? StringAlignment.Far : StringAlignment.Near;
            }
            else
            {
                alignment = StringAlignment.Center;
            }

            return alignment;
        }

        /// <summary>
        /// Draws an individual tick of the bullet chart.
        /// </summary>
        /// <exclude/>
        private PointF DrawTick(PenEx pen, double value)
        {
            PointF labelPoint;
            // Horizontal ticks sit on the bottom edge (y 0) and vertical ticks on the left edge (x
            // 0). The vertical position is negated because upward is negative Y after the
            // transform.
            float x = scale.IsHorizontal ? ValueToCoordinate(value) : 0f;
            float y = scale.IsHorizontal ? 0f : -ValueToCoordinate(value);
            switch (scale.TickMark)
            {
                // No tick is drawn, and the label anchors on the axis itself.
                case TickMark.None:
                    labelPoint = new PointF(x, y);
                    break;
                // Inside ticks point into the plot: up (negative Y) for horizontal, right for
                // vertical.
                case TickMark.Inside:
                    float insideX = scale.IsHorizontal ? x : x + scale.TickLength.ToTwips();
                    float insideY = scale.IsHorizontal ? y - scale.TickLength.ToTwips() : y;
                    drawingCanvas.DrawLine(pen, new PointF(x, y), new PointF(insideX, insideY));
                    labelPoint = new PointF(x, y);
                    break;
                case TickMark.Outside:
                // Outside and any other mark point away from the plot, down or left. The label
                // anchors at the tick's outer end so it clears the tick.
                default:
                    float outsideX = scale.IsHorizontal ? x : x - scale.TickLength.ToTwips();
                    float outsideY = scale.IsHorizontal ? y + scale.TickLength.ToTwips() : y;
                    drawingCanvas.DrawLine(pen, new PointF(x, y), new PointF(outsideX, outsideY));
                    labelPoint = new PointF(outsideX, outsideY);
                    break;
            }

            return labelPoint;
        }

        /// <summary>
        /// Prints a label for a tick of the bullet chart.
        /// </summary>
        /// <exclude/>
        private void DrawLabel(double value, PointF point, StringAlignment alignment, ITextMetricsProvider textMetrics)
        {
            string text = ReportRenderHelpers.ConvertToString(value, scale.LabelFormat);
            if (!scale.IsHorizontal)
            {
                // Vertical labels move one more tick length left, leaving a gap after the tick.
                // SetupBounds counts this in the left padding.
                point.X = point.X - scale.TickLength.ToTwips();
            }

            DrawLabelText(text, point, alignment, textMetrics);
        }
        #endregion

        #region Private members

        private void CalculateScaleFactor()
        {
            // Span of the scale. An infinite or NaN span is treated as empty.
            double factor = scale.Max - scale.Min;
            if (double.IsInfinity(factor) || double.IsNaN(factor))
            {
                factor = 0.0;
            }

            double length = (scale.IsHorizontal) ? chartBounds.Width : chartBounds.Height;
            // With an empty span the factor stays 0, every value maps to the start edge, and
            // DrawRange skips the resulting zero-sized rectangles. Otherwise, 0..100 over a
            // 5000-wide plot gives 50 units per value.
            if (factor != 0)
            {
                factor = length / factor;
            }

            if (double.IsInfinity(factor) || double.IsNaN(factor))
            {
                factor = 0.0;
            }

            scaleFactor = factor;
        }

        private float ValueToCoordinate(double value)
        {
            // With factor 50 and Min 0, value 40 maps to 2000 in Forward direction and to 5000 -
            // 2000 = 3000 in Backward direction on a 5000-wide plot. Vertical results are
            // distances up from the bottom, and callers negate them.
            if (scale.Direction == Direction.Forward)
            {
                if (scale.IsHorizontal)
                {
                    return (float)((value - scale.Min) * scaleFactor) + Bounds.X;
                }
                else
                {
                    return (float)((value - scale.Min) * scaleFactor) + Bounds.Y;
                }
            }
            else
            {
                if (scale.IsHorizontal)
                {
                    return Bounds.X + Bounds.Width - (float)((value - scale.Min) * scaleFactor);
                }
                else
                {
                    return Bounds.Y + Bounds.Height - (float)((value - scale.Min) * scaleFactor);
                }
            }
        }

        private RectangleF GetHorizontalRect(double start, double end)
        {

            float left = ValueToCoordinate(start);
            // Spans the full plot height above the origin, from -Height to 0, and runs along X
            // from the start value's coordinate to the end value's coordinate.
            float top = -Bounds.Height;
            float width = ValueToCoordinate(end) - left;
            float height = Bounds.Height;
            return new RectangleF(left, top, width, height);
        }

        private RectangleF GetVerticalRect(double start, double end)
        {
            // Top is the end value's height, negated. Example with factor 50: start 20 and end 60
            // give top -3000 and height 3000 - 1000 = 2000.
            float top = -ValueToCoordinate(end);
            float left = 0;
            float width = Bounds.Width;
            float height = -top - ValueToCoordinate(start);
            return new RectangleF(left, top, width, height);
        }

        private PointF ValueToPoint(double value)
        {
            float coordinate = ValueToCoordinate(value);
            // Places the value on the plot's centre line across the axis: mid-height for
            // horizontal, mid-width for vertical.
            float x = scale.IsHorizontal ? coordinate : chartBounds.Width / 2;
            float y = scale.IsHorizontal ? -chartBounds.Height / 2 : -coordinate;
            PointF point = new PointF(x, y);
            return point;
        }

        private PathEx CreateMarkerPath()
        {
            PathEx path = new PathEx();

            PointF center = ValueToPoint(scale.MarkerValue.Value);

            float markerSize;
            if (scale.IsHorizontal)
            {
                markerSize = Bounds.Height * MarkerWidthFactor;
            }
            else
            {
                markerSize = Bounds.Width * MarkerWidthFactor;
            }

            // A line marker is a segment across the axis through the centre, a dot is a circle,
            // and a square is a closed four-corner figure, all sized by markerSize.
            switch (scale.MarkerShape)
            {
                case MarkerShape.Line:
                {
                    PointF[] linePoints;
                    if (scale.IsHorizontal)
                    {
                        linePoints = new[]
                        {
                            new PointF(center.X, center.Y - (markerSize / 2)),
                            new PointF(center.X, center.Y + (markerSize / 2)),
                        };
                    }
                    else
                    {
                        linePoints = new[]
                        {
                            new PointF(center.X - (markerSize / 2), center.Y),
                            new PointF(center.X + (markerSize / 2), center.Y),
                        };
                    }

                    path.AddLines(linePoints);

                    break;
                }

                case MarkerShape.Dot:
                    path.AddEllipse(center.X - (markerSize / 2), center.Y - (markerSize / 2), markerSize, markerSize);
                    break;

                case MarkerShape.Square:
                {
                    float halfSize = markerSize / 2;
                    var points = new[]
                    {
                        new PointF(center.X - halfSize, center.Y - halfSize),
                        new PointF(center.X + halfSize, center.Y - halfSize),
                        new PointF(center.X + halfSize, center.Y + halfSize),
                        new PointF(center.X - halfSize, center.Y + halfSize),
                    };
                    path.AddLines(points);
                    path.CloseAllFigures();
                    break;
                }
            }

            return path;
        }

        private SizeF MeasureLabel(string text, StringAlignment alignment, ITextMetricsProvider textMetrics)
        {
            FontInfo font = ReportRenderHelpers.CreateFontInfo(scale.LabelStyle);

            // Measured with typographic format and unbounded width and height, so the text is
            // sized on one unwrapped line.
            TextMetrics s = textMetrics.MeasureString(font, text, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);

            SizeF r = new SizeF(s.Width, s.Height);
            return r;
        }

        private void DrawLabelText(string text, PointF point, StringAlignment alignment, ITextMetricsProvider textMetrics)
        {
            SizeF size = MeasureLabel(text, alignment, textMetrics);
            PointF location;
            // indent labels
            if (scale.IsHorizontal)
            {
                // Horizontal: the point is the label's top. Near keeps the left edge at the point,
                // Far moves it left by the full width, and Center by half; a 300-wide centred
                // label at x 2000 starts at 1850.
                location = new PointF(point.X, point.Y);
                if (alignment == StringAlignment.Far)
                {
                    location.X -= size.Width;
                }
                else if (alignment == StringAlignment.Center)
                {
                    location.X -= (size.Width / 2);
                }
            }
            else
            {
                // Vertical: the label's right edge is at the point and it is centred vertically on
                // the tick.
                location = new PointF(point.X - size.Width, point.Y - (size.Height / 2));
            }

            var fi = ReportRenderHelpers.CreateFontInfo(scale.LabelStyle);
            using (var brush = Canvas.CreateSolidBrush(scale.LabelColor))
                Canvas.DrawString(text, fi, brush, new RectangleF(location, size), StringFormatEx.GetGenericTypographic);
        }

        #endregion
    }
}
