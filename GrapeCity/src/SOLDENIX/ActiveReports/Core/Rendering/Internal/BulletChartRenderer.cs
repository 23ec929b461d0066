/*
 * Draws a bullet chart into a rectangle on a drawing canvas. Render wraps the report item in a
 * BulletChartModel and returns without drawing when the model has no value. Otherwise it reserves
 * margins for ticks and labels, then translates the canvas so that the origin sits at the plot
 * area's bottom-left corner. It derives an axis scale from Min, Max and the plot length, then
 * paints the ranges, the marker, the value bar, and finally the ticks and labels on top. The
 * canvas, model, plot rectangle and scale are kept in fields for the helpers, so the steps must
 * run in this order.
 */
using GrapeCity.ActiveReports;

using GrapeCity.ActiveReports.Drawing;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

using GrapeCity.ActiveReports.PageReportModel;

using GrapeCity.ActiveReports.Rendering.Components.Bullet;

using GrapeCity.ActiveReports.Rendering.Components.Dashboard;

using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

using System;

using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  using Direction = GrapeCity.ActiveReports.Dashboard.Rendering.Bullet.Direction;
  internal sealed class BulletChartRenderer : IReportItemRenderer
  {
    /// <summary>
    /// Inset in twips applied on every side of the cell, so that tick marks drawn outside the plot
    /// area still land inside the cell.
    /// </summary>
    private const int HorizontalGap = 20;
    private const int VerticalGap = 20;
    /// <summary>
    /// Thickness of the value bar as a fraction of the cross-axis size of the plot area.
    /// </summary>
    private const float MeasureWidthFactor = 0.3F;
    /// <summary>
    /// Size of the marker as a fraction of the cross-axis size of the plot area, larger than the
    /// value bar so the marker stays visible around it.
    /// </summary>
    private const float MarkerWidthFactor = 0.75F;

    #region IReportItemRenderer implementation

    public void Render(IReportItem item, IDrawingCanvas drawingCanvas, ITextMetricsProvider textMetrics, RectangleF rect)
    {
      this._drawingCanvas = drawingCanvas;
      // The item is either the bullet chart itself or an adapter that wraps it; in the second case
      // the wrapped item is used.
      this._bulletChart = item as IBulletChart;
      if (this._bulletChart == null)
        this._bulletChart = (IBulletChart) ((ICustomReportItemAdapter) item).OriginalReportItem;
      this._bullet = new BulletChartModel(this._bulletChart);
      if (!this._bullet.HasValue)
        return;
      // Bounds must come first, because CalculateScale and every drawing helper read the plot
      // rectangle it leaves in _rectangleF.
      this.CalculateBounds(rect, textMetrics);
      this.CalculateScale();
      this.DrawRanges();
      if (this._bullet.MarkerValue.HasValue)
        this.DrawMarker();
      this.DrawValue();
      this.DrawScaleAndLabels(textMetrics);
    }

        #endregion

        #region bounds calculation
        /// <summary>
        /// Shrinks the cell by the gaps and by room for ticks and labels, then moves the canvas
        /// origin to the plot area's bottom-left corner. From then on, y grows upward as negative
        /// values and the plot rectangle starts at (0, 0).
        /// </summary>
        private void CalculateBounds(RectangleF rect, ITextMetricsProvider textMetrics)
        {
            // Added gap between dashboard items to have space for axis marks that are going outside of bounds.
            rect.X += HorizontalGap;
            rect.Y += VerticalGap;
            rect.Width -= HorizontalGap * 2;
            rect.Height -= VerticalGap * 2;
            this._rectangleF = rect;


      float left = 0.0F;
      float right = 0.0F;
      float top = 0.0F;
      float bottom = 0.0F;

      if (this._bullet.ShowTicks)
      {
        if (this._bullet.IsHorizontal)
          bottom = Math.Max(bottom, this._bullet.TickLength.ToTwips());
        else
          left = Math.Max(left, this._bullet.TickLength.ToTwips());
      }
      if (this._bullet.ShowLabels)
      {
        SizeF minLabelSize = this.MeasureString(RenderHelpers.ConvertToString(this._bullet.Min, this._bullet.LabelFormat), this.GetTextAlignment(this._bullet.Min), textMetrics);
        SizeF maxLabelSize = this.MeasureString(RenderHelpers.ConvertToString(this._bullet.Max, this._bullet.LabelFormat), this.GetTextAlignment(this._bullet.Max), textMetrics);

        // Horizontal charts put labels below the axis, so only the bottom margin grows, by the min
        // label's height capped at half the height.
        if (this._bullet.IsHorizontal)
        {
          float bottomMax = minLabelSize.Height;
          if (bottomMax > (rect.Height / 2.0f))
            bottomMax = rect.Height / 2.0f;
          bottom += bottomMax;
        }
        else
        {
          // Vertical labels are centred on their ticks, so half a label height can overhang the
          // top and the bottom. The left margin takes the wider label, capped at half the width,
          // plus a second tick length; this matches the extra shift that DrawLabel applies to
          // vertical labels.
          top = Math.Max(top, maxLabelSize.Height / 2.0F);
          bottom = Math.Max(bottom, minLabelSize.Height / 2.0F);
          float leftMax = Math.Max(minLabelSize.Width, maxLabelSize.Width);
          if (leftMax > (rect.Width / 2.0f))
            leftMax = rect.Width / 2.0f;
          left += leftMax + this._bullet.TickLength.ToTwips();
        }
      }

      this._rectangleF = new RectangleF(
          left,
          top,
          rect.Width - (left + right),
          rect.Height - (top + bottom));

      this._rectangleF.Offset(rect.X, rect.Y);

      // align the bullet chart to the bottom left corner of the cell

      this.drawingCanvas.Transform = GrapeCity.ActiveReports.Drawing.MatrixEx.Translate(
          this.drawingCanvas.Transform,
          this._bounds.Left,
          this._bounds.Y + this._bounds.Height,
          MatrixOrderEx.Prepend);

      // Once the canvas is translated, drawing happens relative to the plot corner, so only the
      // width and height of the rectangle are still needed.
      this._rectangleF.X = 0;
      this._rectangleF.Y = 0;
    }
    #endregion

    #region drawing
    /// <summary>
    /// Fills the ranges in turn from the axis start (Min when Forward, Max otherwise), each up to
    /// its BoundValue. Range i is the background colour lightened by i * 0.25. The rest of the axis
    /// is lightened by Count * 0.25, capped at 1. With three ranges the steps are 0, 0.25, 0.5 and
    /// 0.75 for the rest.
    /// </summary>
    private void DrawRanges()
    {
      double prevBoundValue = (this._bullet.Direction == Direction.Forward) ? this._bullet.Min : this._bullet.Max;
      HslColor baseColor = new HslColor(this._bullet.BackgroundColor, false);
      for (int i = 0; i < this._bullet.Ranges.Count; i++)
      {
        double currBoundValue = this._bullet.Ranges[i].BoundValue;
        FillStyle rangeStyle = new FillStyle(baseColor.LightenColor(i % (this._bullet.Ranges.Count + 1) * 0.25f));
        DrawRange(prevBoundValue, currBoundValue, rangeStyle);
        prevBoundValue = currBoundValue;
      }
      // background color = rest of bullet
      FillStyle fillStyle = new FillStyle(this._bullet.Ranges.Count > 0 ? baseColor.LightenColor(Math.Min(1f, this._bullet.Ranges.Count * 0.25f)) : this._bullet.BackgroundColor);
      this.DrawRange(prevBoundValue, this._bullet.Direction == Direction.Forward ? this._bullet.Max : this._bullet.Min, fillStyle);
    }

    /// <summary>
    /// Both ends are clamped to [Min, Max] first, so a range lying wholly outside the axis
    /// collapses to an empty span and is skipped.
    /// </summary>
    private void DrawRange(double from, double to, FillStyle fillStyle)
    {
      // clip to bounds
      var start = Math.Min(Math.Max(from, this._bullet.Min), this._bullet.Max);
      var finish = Math.Max(Math.Min(to, this._bullet.Max), this._bullet.Min);

      if (start == finish)
        return;

      RectangleF r = this._bullet.IsHorizontal ? this.CalculateRangeHorizontalBounds(start, finish) : this.CalculateRangeVerticalBounds(start, finish);
      if (r.Width == 0f || r.Height == 0f) return;
      using (BrushEx brush = RenderHelpers.CreateBrush(this.drawingCanvas, fillStyle, r))
      {
        this.drawingCanvas.FillRectangle(brush, r);
      }
    }

    /// <summary>
    /// Draws the measure bar from the chart's own Min (or the model's Min when none is set) up to
    /// the value clamped to [Min, Max]. The bar is centred on the axis line and is 30% of the
    /// cross-axis size thick.
    /// </summary>
    private void DrawValue()
    {
      // clip to bounds
      double v = Math.Min(this._bullet.Max, Math.Max(this._bullet.Min, this._bullet.Value));
      PointF p = this.CalculateValuePosition(v);
      float width;
      if (this._bullet.IsHorizontal)
        width = this._bounds.Height * MeasureWidthFactor;
      else
        width = this._bounds.Width * MeasureWidthFactor;

      using (BrushEx brush = this.drawingCanvas.CreateSolidBrush(this._bullet.ValueColor))
      {
        double min = this._bulletChart.Min.HasValue ? this._bulletChart.Min.Value : this._bullet.Min;
        double start = (this._bullet.Direction == Direction.Forward) ? min : v;
        double finish = (this._bullet.Direction == Direction.Forward) ? v : min;
        // The ends are ordered in axis direction so the rectangle size is never negative. The
        // rectangle helpers are then called with (finish, start).
        if ((this._bullet.Direction == Direction.Forward) ? start < finish : start > finish)
        {
          double temp = start;
          start = finish;
          finish = temp;
        }

        RectangleF r;
        if (this._bullet.IsHorizontal)
        {
          // The bar's length comes from the range helper and its thickness is then replaced. With
          // bounds height 400 and the value at y = -200, the bar spans y -260 to -140.
          r = this.CalculateRangeHorizontalBounds(finish, start);
          r.Y = p.Y - (width / 2);
          r.Height = width;
        }
        else
        {
          r = this.CalculateRangeVerticalBounds(finish, start);
          r.X = p.X - (width / 2);
          r.Width = width;
        }
        this.drawingCanvas.FillRectangle(brush, r);
      }
    }

    /// <summary>
    /// Skips a marker value outside [Min, Max]. A Line marker is stroked with the marker pen. Every
    /// other shape is filled with the marker style's line colour and has no outline.
    /// </summary>
    private void DrawMarker()
    {
      if (this._bullet.MarkerValue < this._bullet.Min || this._bullet.MarkerValue > this._bullet.Max)
        return; // marker value out of bullet bounds
      PathEx path = this.CalculateMarkerPath();
      switch (this._bullet.MarkerShape)
      {
        case MarkerShape.Line:
          {
            using (PenEx pen = RenderHelpers.CreatePen(this.drawingCanvas, this._bullet.MarkerStyle))
            {
              this.drawingCanvas.DrawAndFillPath(pen, null, path);
            }
            break;
          }
        default:
          {
            using (BrushEx brush = this.drawingCanvas.CreateSolidBrush(this._bullet.MarkerStyle.LineColor))
            {
              this.drawingCanvas.DrawAndFillPath(null, brush, path);
            }
            break;
          }
      }
    }

    /// <summary>
    /// Draws a tick, and a label when labels are shown, at Min and then at every Interval step
    /// while the value stays at or below Max. Max itself gets a tick only when it falls on a step.
    /// </summary>
    private void DrawScaleAndLabels(ITextMetricsProvider textMetrics)
    {
      using (PenEx pen = RenderHelpers.CreatePen(this.drawingCanvas, this._bullet.TickStyle))
      {
        for (double value = this._bullet.Min; value <= this._bullet.Max; value += this._bullet.Interval)
        {
          PointF point = this.DrawTick(pen, value);
          if (this._bullet.ShowLabels)
          {
            this.DrawLabel(value, point, this.GetTextAlignment(value), textMetrics);
          }
        }
      }
    }
        #endregion

        #region helpers
        /// <summary>
        /// Anchors the end labels so that they stay over the plot area. The label at the axis start
        /// is Near, the one at the axis end is Far, and all labels in between are centred. Reverse
        /// direction swaps Near and Far.
        /// </summary>
        private StringAlignmentEx GetTextAlignment(double value)
    {
      StringAlignmentEx verticalAlignment;
      if (value <= this._bullet.Min)
        verticalAlignment = (this._bullet.Direction == Direction.Forward) ? StringAlignmentEx.Near : StringAlignmentEx.Far;
      else if (value >= this._bullet.Max)
        verticalAlignment = (this._bullet.Direction == Direction.Forward) ? StringAlignmentEx.Far : StringAlignmentEx.Near;
      else
        verticalAlignment = StringAlignmentEx.Center;
      return verticalAlignment;
    }

    /// <summary>
    /// Returns the point where a label should be anchored. For an outside tick this is the tick's
    /// outer end; for None or Inside it is the axis point itself. Horizontal ticks sit on the
    /// bottom edge at y = 0, and vertical ticks sit on the left edge at x = 0.
    /// </summary>
    private PointF DrawTick(PenEx tickPen, double value)
    {
      PointF point;

      float start = this._bullet.IsHorizontal ? this.Scale(value) : 0f;
      float finish = this._bullet.IsHorizontal ? 0f : -this.Scale(value);
      float from, to;
      switch (this._bullet.TickMark)
      {
        case TickMark.None:
          point = new PointF(start, finish);
          break;
        case TickMark.Inside:
          // Inside ticks point into the plot area: upward (more negative y) when horizontal, and
          // rightward when vertical.
          from = this._bullet.IsHorizontal ? start : start + this._bullet.TickLength.ToTwips();
          to = this._bullet.IsHorizontal ? finish - this._bullet.TickLength.ToTwips() : finish;
          this.drawingCanvas.DrawLine(tickPen, new PointF(start, finish), new PointF(from, to));
          point = new PointF(start, finish);
          break;
        default:
          // Outside ticks point away from the plot area, downward or leftward, into the margin
          // that CalculateBounds reserved.
          from = this._bullet.IsHorizontal ? start : start - this._bullet.TickLength.ToTwips();
          to = this._bullet.IsHorizontal ? finish + this._bullet.TickLength.ToTwips() : finish;
          this.drawingCanvas.DrawLine(tickPen, new PointF(start, finish), new PointF(from, to));
          point = new PointF(from, to);
          break;
      }
      return point;
    }

    private void DrawLabel(
        double value,
        PointF position,
        StringAlignmentEx verticalAlignment,
        ITextMetricsProvider textMetrics)
    {
      string valueString = RenderHelpers.ConvertToString(value, this._bullet.LabelFormat);
      // Vertical labels are pushed one more tick length to the left, leaving a gap between the
      // tick end and the text.
      if (!this._bullet.IsHorizontal)
        position.X -= this._bullet.TickLength.ToTwips();

      this.DrawLabel(valueString, position, verticalAlignment, textMetrics);
    }
    #endregion

    #region utility
    /// <summary>
    /// Sets scale to twips per data unit along the main axis; for example, Min 0, Max 200 and a
    /// plot width of 1000 give 5. An empty span, or a span or ratio that is NaN or infinite, leaves
    /// the scale at 0, so every value maps to the axis start.
    /// </summary>
    private void CalculateScale()
    {
      double diff = this._bullet.Max - this._bullet.Min;

      if (double.IsInfinity(diff) || double.IsNaN(diff))
        diff = 0d;

      double length = this._bullet.IsHorizontal ? this._bounds.Width : this._bounds.Height;

      if (diff != 0d)
        diff = length / diff;

      if (double.IsInfinity(diff) || double.IsNaN(diff))
        diff = 0d;

      this.scale = diff;
    }

    /// <summary>
    /// Maps a data value to a position along the main axis. With scale 5, Min 0 and width 1000, the
    /// value 50 maps to 250 when Forward and to 750 when reversed. Vertical positions are distances
    /// upward; callers negate them because y grows downward on the canvas.
    /// </summary>
    private float Scale(double value)
    {
      if (this._bullet.Direction == Direction.Forward)
      {
        if (this._bullet.IsHorizontal)
          return (float)((value - this._bullet.Min) * this.scale) + this._bounds.X;
        else
          return (float)((value - this._bullet.Min) * this.scale) + this._bounds.Y;
      }
      else
      {
        if (this._bullet.IsHorizontal)
          return this._bounds.X + this._bounds.Width - (float)((value - this._bullet.Min) * this.scale);
        else
          return this._bounds.Y + this._bounds.Height - (float)((value - this._bullet.Min) * this.scale);
      }
    }

    /// <summary>
    /// Spans the full plot height above the baseline. The width is negative when finish maps to the
    /// left of start, so callers pass the ends in an order that suits the direction.
    /// </summary>
    private RectangleF CalculateRangeHorizontalBounds(double start, double finish)
    {
      float rangeStart = this.Scale(start);
      float rectTop = -this._bounds.Height;
      float rectWidth = this.Scale(finish) - rangeStart;
      float rectHeight = this._bounds.Height;
      return new RectangleF(rangeStart, rectTop, rectWidth, rectHeight);
    }

    /// <summary>
    /// Spans the full plot width. The top is the negated position of finish, and the height is the
    /// distance down to start; for example, start 50 and finish 100 with scale 2 give top -200 and
    /// height 100.
    /// </summary>
    private RectangleF CalculateRangeVerticalBounds(double start, double finish)
    {
      float rectLeft = 0f;
      float rectTop = -this.Scale(finish);
      float rectWidth = this._bounds.Width;
      float rectHeight = -rectTop - this.Scale(start);
      return new RectangleF(rectLeft, rectTop, rectWidth, rectHeight);
    }

    /// <summary>
    /// Places the value on the axis and in the middle of the cross axis, in the translated canvas
    /// coordinates.
    /// </summary>
    private PointF CalculateValuePosition(double value)
    {
      float markerPos = this.Scale(value);
      float x = this._bullet.IsHorizontal ? markerPos : this._bounds.Width / 2;
      float y = this._bullet.IsHorizontal ? -this._bounds.Height / 2 : -markerPos;
      return new PointF(x, y);
    }

    /// <summary>
    /// Builds the marker outline centred on the marker value. A Line is a segment across the axis,
    /// a Dot is a circle and a Square is a closed square, each as wide as 75% of the cross axis.
    /// Any other shape yields an empty path.
    /// </summary>
    private PathEx CalculateMarkerPath()
    {
      PathEx path = new PathEx();
      var valuePos = this.CalculateValuePosition(this._bullet.MarkerValue.Value);
      float width;
      if (this._bullet.IsHorizontal)
        width = this._bounds.Height * MarkerWidthFactor;
      else
        width = this._bounds.Width * MarkerWidthFactor;
      if (this._bullet.MarkerShape == MarkerShape.Line)
      {
        PointF[] points;
        if (this._bullet.IsHorizontal)
          points = new PointF[] { new PointF(valuePos.X, valuePos.Y - (width / 2)),
                        new PointF(valuePos.X, valuePos.Y + (width / 2)) };
        else
          points = new PointF[] { new PointF(valuePos.X - (width / 2), valuePos.Y),
                        new PointF(valuePos.X + (width / 2), valuePos.Y) };
        path.AddLines(points);
      }
      else if (this._bullet.MarkerShape == MarkerShape.Dot)
      {
        path.AddEllipse(valuePos.X - (width / 2), valuePos.Y - (width / 2), width, width);
      }
      else if (this._bullet.MarkerShape == MarkerShape.Square)
      {
        // Half the marker width, so the square's corners sit this far from the centre on each axis
        // and its side equals the marker width.
        float side = width / 2;
        path.AddLines(new PointF[] { new PointF(valuePos.X - side, valuePos.Y - side),
                    new PointF(valuePos.X + side, valuePos.Y - side),
                    new PointF(valuePos.X + side, valuePos.Y + side),
                    new PointF(valuePos.X - side, valuePos.Y + side) });
        path.CloseAllFigures();
      }
      return path;
    }

    private SizeF MeasureString(string value, StringAlignmentEx alignment, ITextMetricsProvider textMetrics)
    {
      FontInfo fontInfo = RenderHelpers.CreateFontInfo(this._bullet.LabelStyle);
      // Measures with unbounded width and height, so the text is never wrapped and the size is its
      // natural single-run extent.
      TextMetrics metrics = textMetrics.MeasureString(fontInfo, value, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
      return new SizeF(metrics.Width, metrics.Height);
    }

    private void DrawLabel(
        string value,
        PointF topLeft,
        StringAlignmentEx verticalAlignment,
        ITextMetricsProvider textMetrics)
    {
      // determine the size of the text using the text measurement engine
      SizeF size = this.MeasureString(value, verticalAlignment, textMetrics);
      PointF start;
      // Horizontal labels hang below the tick end. Near starts the text at the tick, Far ends it
      // there and Center centres it on the tick.
      if (this._bullet.IsHorizontal)
      {
        start = new PointF(topLeft.X, topLeft.Y);
        if (verticalAlignment == StringAlignmentEx.Far)
          start.X -= size.Width;
        else if (verticalAlignment == StringAlignmentEx.Center)
          start.X -= size.Width / 2;
      }
      else
      {
        // Vertical labels end at the given point and are centred vertically on it.
        start = new PointF(topLeft.X - size.Width, topLeft.Y - (size.Height / 2));
      }

      FontInfo font = RenderHelpers.CreateFontInfo(this._bullet.LabelStyle);
      using (BrushEx brush = this.drawingCanvas.CreateSolidBrush(this._bullet.LabelColor))
      {
        this.drawingCanvas.DrawString(value, font, brush, new RectangleF(start, size), StringFormatEx.GetGenericTypographic);
      }
    }
    #endregion

    #region members

    /// <summary>
    /// Canvas saved by Render for the current call; the helpers read it through this accessor.
    /// </summary>
    private IDrawingCanvas drawingCanvas
    {
      get { return this._drawingCanvas; }
    }

    /// <summary>
    /// Plot rectangle from CalculateBounds; after the canvas is translated its X and Y are 0, so
    /// only its size matters.
    /// </summary>
    private RectangleF _bounds
    {
      get { return this._rectangleF; }
    }
    private IBulletChart _bulletChart;
    private BulletChartModel _bullet;
    private IDrawingCanvas _drawingCanvas;
    private RectangleF _rectangleF;

    /// <summary>
    /// Twips per data unit, computed by CalculateScale and read by Scale.
    /// </summary>
    private double scale; // axis scale
        #endregion
    }
}
