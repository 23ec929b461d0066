/*
 * Lays out one funnel series as stacked 2D slices and draws them with their labels. DrawShapes
 * picks one of two layouts. In the vertical layout, slice heights follow the point values and the
 * outline narrows toward a neck. In the horizontal layout, each band joins two consecutive points
 * and its edge widths follow their values. Both layouts compute each slice's rectangle and edge
 * width factors, build a shape through the overridable CreateShape, let OrderShapes reorder the
 * shapes, draw them, and then pass the labels to the renderer. The neck fields are shared state:
 * the layout writes them before drawing, and the shapes read them back through NeckWidthFactor and
 * NeckHeightFactor.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GraphicsBackdrop = GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
using GraphicsLine = GrapeCity.ActiveReports.Chart.Graphics.Line;
using GraphicsTextStyle = GrapeCity.ActiveReports.Chart.Graphics.TextStyle;
using GraphicsTextAnchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal class BarFunnelLayer : FunnelLayerBase
  {
    /// <summary>
    /// Neck width and the Y where the neck ends, for the current layout. They hold unit-space
    /// values during the vertical layout, then a pixel width and an absolute Y once it finishes.
    /// The horizontal layout sets both to zero.
    /// </summary>
    private float neckWidth = 0f;
    private float neckHeight = 0f;

    public BarFunnelLayer(SeriesView layer) : base(layer)
    {
    }

    protected float NeckWidthFactor
    {
      get { return neckWidth; }
    }

    protected float NeckHeightFactor
    {
      get { return neckHeight; }
    }

    protected override void DrawShapes(ProjectionRenderer renderer, SeriesView layer, PointF center,
      float width, float height, ChartSeries2 series)
    {
      // YIsHeight selects the vertical layout and any other funnel style selects horizontal bands;
      // the cast requires series.Style to be a FunnelSeriesStyle here.
      if ((series.Style as FunnelSeriesStyle).FunnelStyle == FunnelStyle.YIsHeight)
      {
        DrawVerticalFunnel(renderer, layer, center, width, height, series);
        return;
      }

      DrawHorizontalFunnel(renderer, layer, center, width, height, series);
    }

    public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
    {
      // In the vertical layout legend entries are not per point, and this is set as
      // LegendPerPoints on the series itself before the items are built.
      if ((seriesView.Style as FunnelSeriesStyle).FunnelStyle == FunnelStyle.YIsHeight)
      {
        seriesView.LegendPerPoints = false;
      }

      return BuildLegendItems(seriesView, StdLegendMarkers.Bar);
    }

    /// <summary>
    /// Vertical layout: slice heights are proportional to the floored values, and the outline
    /// widens linearly from a neck to the full width.
    /// </summary>
    protected void DrawVerticalFunnel(ProjectionRenderer renderer, SeriesView layer, PointF center,
      float width, float height, ChartSeries2 series)
    {
      double total;
      FunnelLayerBase.FunnelSlice[] slices = GetSliceValues(series, out total);
      int count = slices.Length;
      // Nothing is drawn without slices or with a non-positive total, which also keeps the
      // division by total in scaleY away from zero.
      if (count <= 0 || total <= 0)
      {
        return;
      }

      // Skips drawing when there is neither a series style nor any per-point style.
      if (series.Style == null && !series.Point.HasPerPointStyles)
      {
        return;
      }

      FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
      float neckWidthRatio = 0f;
      float neckHeightRatio = 0f;
      float gap = 0f;
      if (style != null)
      {
        // Neck width and height are capped at 50 percent and turned into fractions.
        neckWidthRatio = System.Math.Min(style.NeckWidth, 50f) / 100f;
        neckHeightRatio = System.Math.Min(style.NeckHeight, 50f) / 100f;
        if (count > 1)
        {
          // The gap is capped so that 1 - (count - 1) * gap stays positive. The cap uses integer
          // division: with 5 slices it is (100 - 5) / 4 = 23, so a PointGapPct of 30 becomes 0.23.
          gap = System.Math.Min(style.PointGapPct, (float) ((100 - count) / (count - 1))) / 100f;
        }
      }

      System.Collections.ArrayList shapes = new System.Collections.ArrayList(count);
      System.Collections.ArrayList labels = new System.Collections.ArrayList();
      // Layout runs in unit space, width 1 and height equal to the slice total, and scaleX and
      // scaleY map it onto the given width and height.
      float fullWidth = 1f;
      float fullHeight = (float) total;
      float scaleX = width / fullWidth;
      float scaleY = height / fullHeight;
      // Kept in unit space for the slope math below and converted after the loop.
      neckWidth = neckWidthRatio * fullWidth;
      neckHeight = neckHeightRatio * fullHeight;
      float offset = 0f;
      // Walks the slices from last to first, so the last point starts at offset 0 at the neck end
      // and the first point ends at the wide end.
      for (int index = count - 1; index >= 0; index--)
      {
        int pointIndex = slices[index].Index;
        // Zero or negative slices still get a sliver of height, and every slice shrinks by the
        // share the gaps take. For example, with total 100, 3 slices and gap 0.1, a value of 50
        // gets 50 * 0.8 = 40.
        float sliceHeight = (float) (slices[index].IsZero ? float.Epsilon : slices[index].Value) *
                  (1f - (count - 1) * gap);
        // Width gained per unit of height past the neck, so the width reaches 1 at height total;
        // the fallback applies when no height remains above the neck.
        float slope = fullHeight - neckHeight > 0f ? (fullWidth - neckWidth) / (fullHeight - neckHeight) : 10000f;
        // Width at the slice's far edge: the neck width up to the neck height, then a linear
        // increase. With total 100 and both neck settings at 20 percent, neckWidth is 0.2,
        // neckHeight is 20 and slope is 0.8 / 80 = 0.01, so a slice ending at 60 gets 0.2 + 40 *
        // 0.01 = 0.6.
        float sliceWidth = offset + sliceHeight <= neckHeight ? 0f : (offset + sliceHeight - neckHeight) * slope;
        sliceWidth += neckWidth;
        // Ratio of the width at the slice's start edge to the width at its far edge: a slice from
        // 40 to 60 gives 0.4 / 0.6 ≈ 0.67. The small addend avoids dividing by zero when the neck
        // width is zero and the slice lies in the neck.
        float narrowFactor = ((offset <= neckHeight ? 0f : (offset - neckHeight) * slope) + neckWidth) / (sliceWidth + 0.00001f);
        // The slice is centred horizontally by adding half the unused width to the area's left
        // edge, and its Y is center.Y plus the scaled offset.
        RectangleF bounds = new RectangleF(center.X - width / 2f + scaleX * (fullWidth - sliceWidth) / 2f, center.Y + scaleY * offset,
          scaleX * sliceWidth, scaleY * sliceHeight);
        // Full width (factor 1) goes to the far edge and narrowFactor to the start edge, since
        // FunnelBarShape applies bottomFactor at bounds.Y.
        SceneItem shape = CreateShape(bounds, 1f, narrowFactor, pointIndex, series);
        if (shape != null)
        {
          shapes.Add(shape);
        }

        if (series.Marker != null && series.Marker.Label != null && series.Marker.Label.Format.Length > 0)
        {
          labels.AddRange(CreateBarLabels(center, bounds, narrowFactor, width, series, style, pointIndex, layer));
        }

        // Each step adds total * gap, so slices and gaps fill the whole height: with total 100, 3
        // slices and gap 0.1, the slices use 80 and the two gaps 20.
        offset += sliceHeight + (float) total * gap;
      }

      // Converts the neck to the units the shapes compare against, a pixel width and an absolute
      // Y. The shapes read these values while drawing, so the conversion has to come before the
      // draw loop.
      neckWidth *= scaleX;
      neckHeight = center.Y + neckHeight * scaleY;
      OrderShapes(shapes, renderer);
      foreach (SceneItem item in shapes)
      {
        item.Draw2(renderer);
      }

      if (labels.Count > 0)
      {
        renderer.AddItems(labels);
      }
    }
    /// <summary>
    /// Horizontal layout: bands of equal height, each a trapezoid whose two edge widths are
    /// proportional to two consecutive point values.
    /// </summary>
    protected void DrawHorizontalFunnel(ProjectionRenderer renderer, SeriesView layer, PointF center,
      float width, float height, ChartSeries2 series)
    {
      double total;
      FunnelLayerBase.FunnelSlice[] slices = GetSliceValues(series, out total);
      int count = slices.Length;
      // Needs at least two slices, because each band joins a point to the next one.
      if (count <= 1 || total <= 0)
      {
        return;
      }

      if (series.Style == null && !series.Point.HasPerPointStyles)
      {
        return;
      }

      // The largest value becomes the full width, so each point's width factor is its value
      // divided by that maximum.
      double maxValue = double.MinValue;
      for (int index = 0; index < count; index++)
      {
        maxValue = System.Math.Max(maxValue, slices[index].Value);
      }

      FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
      float gap = 0f;
      if (style != null)
      {
        gap = System.Math.Min(style.PointGapPct, (float) ((100 - count) / (count - 1))) / 100f;
      }

      System.Collections.ArrayList shapes = new System.Collections.ArrayList(count);
      System.Collections.ArrayList labels = new System.Collections.ArrayList();
      // Horizontal space is the largest value, and vertical space has one unit per band, count - 1
      // in all.
      float fullWidth = (float) maxValue;
      float fullHeight = count - 1;
      float scaleX = width / fullWidth;
      float scaleY = height / fullHeight;
      // With no neck and bounds at non-negative Y, FunnelBarShape takes its trapezoid branch.
      neckWidth = 0f;
      neckHeight = 0f;
      float offset = 0f;
      // Band index joins point index and point index + 1, and starting at count - 2 places the
      // band of the last two points at offset 0.
      for (int index = count - 2; index >= 0; index--)
      {
        int pointIndex = slices[index].Index;
        int nextPointIndex = slices[index + 1].Index;
        double value = slices[index].IsZero ? double.Epsilon : slices[index].Value;
        double nextValue = slices[index + 1].IsZero ? double.Epsilon : slices[index + 1].Value;
        // Gaps come out of each band's unit height. With 3 points and gap 0.1, the bands are 0.9
        // high at offsets 0 and 1.1 and end at 2, which is count - 1.
        float sliceHeight = 1f - (count - 2) * gap;
        float sliceWidth = fullWidth;
        // topFactor applies at the band's far edge (y + height) and bottomFactor at bounds.Y: with
        // a maximum of 200, values 200 and 100 give 1 and 0.5.
        float topFactor = (float) (value / fullWidth);
        float bottomFactor = (float) (nextValue / fullWidth);
        RectangleF bounds = new RectangleF(center.X - width / 2f, center.Y + scaleY * offset, scaleX * sliceWidth, scaleY * sliceHeight);
        SceneItem shape = CreateShape(bounds, topFactor, bottomFactor, pointIndex, series);
        if (shape != null)
        {
          shapes.Add(shape);
        }

        if (series.Marker != null && series.Marker.Label != null && series.Marker.Label.Format.Length > 0)
        {
          // Each label goes at the edge whose width shows its point's value. This point's label
          // sits at offsetY bounds.Height, and the first band also labels the last point at offset
          // 0, so every point gets one label.
          labels.AddRange(CreateHorizontalBarLabels(center, bounds, topFactor, bounds.Height, width, series, style, pointIndex, layer));
          if (index == count - 2)
          {
            labels.AddRange(CreateHorizontalBarLabels(center, bounds, bottomFactor, 0f, width, series, style, nextPointIndex, layer));
          }
        }

        offset += sliceHeight + (count - 1) * gap;
      }

      OrderShapes(shapes, renderer);
      foreach (SceneItem item in shapes)
      {
        item.Draw2(renderer);
      }

      if (labels.Count > 0)
      {
        renderer.AddItems(labels);
      }
    }
    /// <summary>
    /// Builds the label for one vertical slice, plus a callout line when OutsideLabels is set; it
    /// uses the point's own marker if there is one, else the series marker.
    /// </summary>
    protected System.Collections.ArrayList CreateBarLabels(PointF center, RectangleF bounds, float narrowFactor, float width,
      ChartSeries2 series, FunnelSeriesStyle style, int pointIndex, SeriesView layer)
    {
      System.Collections.ArrayList items = new System.Collections.ArrayList();
      SeriesMarker marker = series.Point[pointIndex].Marker;
      if (marker == null)
      {
        marker = series.Marker;
      }

      GraphicsTextAnchor anchor;
      PointF location;
      if (style.OutsideLabels)
      {
        PointF[] calloutPoints = new PointF[2];
        if (style.OutsideLabelsPlacement == LabelsPlacement.Right)
        {
          // The callout starts at the midpoint of the slice's slanted right edge, 3 units out and
          // at mid-height. That edge runs from x + w * (1 + narrow) / 2 to x + w, so its midpoint
          // is x + w * (3 + narrow) / 4, which is 87.5 for w 100 and narrow 0.5. The line ends at
          // the area's right edge, in the room Draw kept for labels.
          calloutPoints[0] = new PointF(bounds.X + bounds.Width * (3f + narrowFactor) / 4f + 3f, bounds.Y + bounds.Height / 2f);
          calloutPoints[1] = new PointF(center.X + width / 2f, calloutPoints[0].Y);
          anchor = GraphicsTextAnchor.MiddleLeft;
          location = calloutPoints[1];
        }
        else
        {
          // Mirror of the right case: it starts at the left edge midpoint x + w * (1 - narrow) / 4
          // and runs to the area's left edge, with the text anchored right.
          calloutPoints[1] = new PointF(bounds.X + bounds.Width * (1f - narrowFactor) / 4f - 3f, bounds.Y + bounds.Height / 2f);
          calloutPoints[0] = new PointF(center.X - width / 2f, calloutPoints[1].Y);
          anchor = GraphicsTextAnchor.MiddleRight;
          location = calloutPoints[0];
        }

        Polyline callout = new Polyline(calloutPoints);
        // Without a callout style the line takes the label font colour.
        if (style.CalloutLine == null)
        {
          callout.LineStyle = new GraphicsLine(marker.Label.Font.Color);
        }
        else
        {
          callout.LineStyle = style.CalloutLine;
        }

        items.Add(callout);
      }
      else
      {
        // Inside labels sit at the funnel's horizontal centre, at the slice's mid-height.
        location = new PointF(center.X, bounds.Y + bounds.Height / 2f);
        anchor = GraphicsTextAnchor.Center;
      }

      GraphicsTextStyle textStyle = new GraphicsTextStyle();
      textStyle.Anchor = anchor;
      textStyle.Color = marker.Label.Font.Color;
      textStyle.Font = marker.Label.Font.SysFont;
      textStyle.Angle = marker.Label.Font.Angle;
      string text = layer.GetLabelText(series, pointIndex, marker.Label.Format);
      TextLabel label = new TextLabel(textStyle, location, text);
      label.BoundFillStyle = marker.Label.Backdrop.GraphicsBackdrop;
      label.BoundLineStyle = marker.Label.BorderLine;
      items.Add(label);
      return items;
    }
    /// <summary>
    /// Same as CreateBarLabels but for one band edge. The label sits at bounds.Y + offsetY, and the
    /// callout starts widthFactor * bounds.Width / 2 from center.X, which is the band's half-width
    /// at that edge because the band spans the whole area centred on center.X.
    /// </summary>
    protected System.Collections.ArrayList CreateHorizontalBarLabels(PointF center, RectangleF bounds, float widthFactor, float offsetY,
      float width, ChartSeries2 series, FunnelSeriesStyle style, int pointIndex, SeriesView layer)
    {
      System.Collections.ArrayList items = new System.Collections.ArrayList();
      SeriesMarker marker = series.Point[pointIndex].Marker;
      if (marker == null)
      {
        marker = series.Marker;
      }

      GraphicsTextAnchor anchor;
      PointF location;
      if (style.OutsideLabels)
      {
        PointF[] calloutPoints = new PointF[2];
        if (style.OutsideLabelsPlacement == LabelsPlacement.Right)
        {
          calloutPoints[0] = new PointF(center.X + bounds.Width * widthFactor / 2f + 3f, bounds.Y + offsetY);
          calloutPoints[1] = new PointF(center.X + width / 2f, calloutPoints[0].Y);
          anchor = GraphicsTextAnchor.MiddleLeft;
          location = calloutPoints[1];
        }
        else
        {
          calloutPoints[1] = new PointF(center.X - bounds.Width * widthFactor / 2f - 3f, bounds.Y + offsetY);
          calloutPoints[0] = new PointF(center.X - width / 2f, calloutPoints[1].Y);
          anchor = GraphicsTextAnchor.MiddleRight;
          location = calloutPoints[0];
        }

        Polyline callout = new Polyline(calloutPoints);
        if (style.CalloutLine == null)
        {
          callout.LineStyle = new GraphicsLine(marker.Label.Font.Color);
        }
        else
        {
          callout.LineStyle = style.CalloutLine;
        }

        items.Add(callout);
      }
      else
      {
        location = new PointF(center.X, bounds.Y + offsetY);
        anchor = GraphicsTextAnchor.Center;
      }

      GraphicsTextStyle textStyle = new GraphicsTextStyle();
      textStyle.Anchor = anchor;
      textStyle.Color = marker.Label.Font.Color;
      textStyle.Font = marker.Label.Font.SysFont;
      textStyle.Angle = marker.Label.Font.Angle;
      string text = layer.GetLabelText(series, pointIndex, marker.Label.Format);
      TextLabel label = new TextLabel(textStyle, location, text);
      label.BoundFillStyle = marker.Label.Backdrop.GraphicsBackdrop;
      label.BoundLineStyle = marker.Label.BorderLine;
      items.Add(label);
      return items;
    }
    /// <summary>
    /// Builds the flat shape for one slice with the point's fill and border; FunnelSolidLayer
    /// overrides it to return solid shapes.
    /// </summary>
    protected virtual SceneItem CreateShape(RectangleF bounds, float topFactor, float bottomFactor, int pointIndex,
      ChartSeries2 series)
    {
      return new FunnelBarShape(bounds, topFactor, bottomFactor, this, pointIndex, series.ControlMouseHandler)
      {
        FillStyle = series.GetPointFillStyle(pointIndex, bounds, false), LineStyle = series.GetPointBorderStyle(pointIndex)
      };
    }

    /// <summary>
    /// Hook for reordering shapes before they are drawn; here they keep layout order.
    /// </summary>
    protected virtual void OrderShapes(System.Collections.ArrayList shapes, ProjectionRenderer renderer)
    {
    }

    /// <summary>
    /// Flat polygon for one slice, shaped from its bounds, its two edge factors and the neck values
    /// it reads from the owning layer while drawing.
    /// </summary>
    private class FunnelBarShape : SceneItem
    {
      private RectangleF bounds;
      private float topFactor;
      private float bottomFactor;
      private BarFunnelLayer funnel;
      private GraphicsLine lineStyle = null;
      private GraphicsBackdrop fillStyle = null;

      public FunnelBarShape(RectangleF bounds, float topFactor, float bottomFactor, BarFunnelLayer funnel,
        int itemIndex, GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler mouseHandler) : base(itemIndex, mouseHandler)
      {
        this.bounds = bounds;
        this.topFactor = topFactor;
        this.bottomFactor = bottomFactor;
        this.funnel = funnel;
      }

      public GraphicsBackdrop FillStyle
      {
        get { return fillStyle; }
        set { fillStyle = value; }
      }

      public GraphicsLine LineStyle
      {
        get { return lineStyle; }
        set { lineStyle = value; }
      }

      protected override void DrawContent(ProjectionRenderer renderer)
      {
        float x = bounds.X;
        float y = bounds.Y;
        float width = bounds.Width;
        float height = bounds.Height;
        float neckY = funnel.NeckHeightFactor;
        float neckW = funnel.NeckWidthFactor;
        PointF[] points;
        // Slice wholly past the neck: a trapezoid with width factor bottomFactor at y and
        // topFactor at y + height. Width 100 with factors 0.5 and 1 gives edges 25 to 75 and 0 to
        // 100.
        if (neckY <= y)
        {
          points = new[]
          {
            new PointF(x + width * (1f - bottomFactor) / 2f, y), new PointF(x + width * (1f - topFactor) / 2f, y + height),
            new PointF(x + width * (1f + topFactor) / 2f, y + height),
            new PointF(x + width * (1f + bottomFactor) / 2f, y)
          };
        }
        else if (neckY >= y + height)
        {
          // Slice wholly inside the neck: a straight rectangle of neck width.
          points = new[]
          {
            new PointF(x + (width - neckW) / 2f, y), new PointF(x + (width - neckW) / 2f, y + height),
            new PointF(x + (width + neckW) / 2f, y + height), new PointF(x + (width + neckW) / 2f, y)
          };
        }
        else
        {
          // Slice containing the neck end: straight neck walls from y to neckY, then slanting out
          // to the full bounds width at y + height.
          points = new[]
          {
            new PointF(x + (width - neckW) / 2f, y), new PointF(x + (width - neckW) / 2f, neckY),
            new PointF(x, y + height), new PointF(x + width, y + height), new PointF(x + (width + neckW) / 2f, neckY),
            new PointF(x + (width + neckW) / 2f, y)
          };
        }

        // Fill is skipped when missing or invisible, and the outline is drawn as a closed
        // polyline.
        if (FillStyle != null && !FillStyle.IsInvisible)
        {
          renderer.FillPolygon(FillStyle, points);
        }

        if (LineStyle != null)
        {
          renderer.DrawPolyline(LineStyle, points, true);
        }
      }
    }
  }
}
