/*
 * Renders line and area chart series. The line renderers turn each point's x and y entries into
 * axis positions and record them in a shared PointLayout. They then draw each unbroken run of
 * points as a path. Subclasses change the geometry: one draws a beveled ribbon filled from the
 * style, and one draws nothing but still records positions. The bar-based renderers get point
 * lists from their base class through DrawSegment and draw them as a ribbon or a plain path. Each
 * renderer picks the legend marker kind for its series.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  /// <summary>
  /// Draws each segment it gets from the bar base class as a beveled ribbon instead of separate
  /// bars.
  /// </summary>
  internal sealed class AreaSeries2 : BarSeriesBase2
  {
    public AreaSeries2(LabelLayer x) : base(x)
    {
    }

    public override LegendMarker[] GetLegendItems(SeriesDescriptor s)
    {
      return BuildLegendItems(s, StdLegendMarkers.Area);
    }

    /// <summary>
    /// The style parts are copied only for an OutlineStyle; for any other style the entry holds
    /// just the marker, the text and the series marker.
    /// </summary>
    public override LegendMarker CreateLegendItem(StdLegendMarkers marker, ElementStyle style, string text, SeriesMarker seriesMarker)
    {
      LegendEntry entry = new LegendEntry();
      entry.Markers = marker;
      entry.Text = text;
      entry.Style = seriesMarker;
      OutlineStyle os = style as OutlineStyle;
      if (os != null)
      {
        entry.Symbol = os.Highlight;
        entry.Fill = new LineBorderElement(os.Outline, 0);
        entry.Line = os.Stroke;
      }
      return new LegendMarker2(entry);
    }

    /// <summary>
    /// Example of the trimming below: x values 0,0,1,2,2 give a count of 5. The equal last pair
    /// lowers it to 4, and the equal first pair lowers it to 3 with first = 1, so ev holds the
    /// points at x 0, 1 and 2.
    /// </summary>
    protected override void DrawSegment(
        GraphicsStateBase c, 
        System.Collections.ArrayList list, 
        SeriesDescriptor s)
    {
      OutlineStyle os = s.Style as OutlineStyle;
      if (os == null)
        return;

      int count = list.Count;
      if (count < 2)
        return;

      // A duplicated x at either end comes from the baseline points added by the base class; they
      // are dropped so the ribbon only spans data points.
      if (((PointF) list[count - 1]).X == ((PointF) list[count - 2]).X)
        count--;

      int first = 0;
      if (((PointF) list[0]).X == ((PointF) list[1]).X)
      {
        count--;
        first = 1;
      }

      // Trimming can leave fewer than two points, and then nothing is drawn.
      if (count < 2)
        return;

      PointF[] ev = new PointF[count];
      for (int i = 0; i < count; i++)
        ev[i] = (PointF) list[i + first];

      // Highlight's backdrop takes priority over Fill.
      Backdrop bd = null;
      if (os.Highlight != null)
        bd = os.Highlight.Backdrop;
      else if (os.Fill != null)
        bd = os.Fill.Backdrop;

      // The ribbon depth is the base class's BarWidth scaled by the style's Gap.
      BeveledLine xem = new BeveledLine(os.Stroke, bd, BarWidth * os.Gap, os.Thickness, ev);

      // A zero-weight stroke is dropped so only the fill is drawn; if neither is left nothing is
      // drawn.
      if (xem.Line != null && xem.Line.Weight == 0)
        xem.Line = null;

      if (xem.Line != null || xem.Backdrop != null)
        c.DrawObject(xem);
    }

    /// <summary>
    /// For an outline style, Gap is used as the bar width. Other styles use the base computation.
    /// </summary>
    protected override float GetBarWidth(SeriesDescriptor s)
    {
      OutlineStyle os = s.Style as OutlineStyle;
      if (os != null)
        return os.Gap;
      return base.GetBarWidth(s);
    }
  }

  /// <summary>
  /// Draws each visible series as polylines through its (x, y) points and records every plotted
  /// point for later lookup.
  /// </summary>
  internal class LineSeries2 : SeriesRenderer
  {
    public LineSeries2(LabelLayer x) : base(x)
    {
    }

    /// <summary>
    /// Each series is drawn with its position in the visible-series enumeration as its slot in the
    /// layout. SetItems then takes the same enumeration, so the slots match only while that order
    /// stays the same between calls.
    /// </summary>
    public override void DrawSeries(GraphicsStateBase c, ref SeriesData r)
    {
      int seriesCount = 0;
      int pointCount = 0;
      // The layout is sized by the longest visible series, so shorter series leave unused slots.
      foreach (SeriesDescriptor s in GetVisibleSeries())
      {
        pointCount = Math.Max(pointCount, s.Data.Count);
        seriesCount++;
      }
      PointLayout layout = new PointLayout(Model, r.offset, r.index, false);
      layout.AllocatePoints(seriesCount, pointCount);
      int index = 0;
      foreach (SeriesDescriptor s in GetVisibleSeries())
        DrawLine(c, s, index++, layout);
      layout.SetItems(GetVisibleSeries());
      r.Items.Add(layout);
    }

    /// <summary>
    /// Example: with 5 points where point 2 has a hidden value, runs [0,1] and [3,4] are drawn
    /// separately and layout slot 2 for this series is never set.
    /// </summary>
    protected void DrawLine(GraphicsStateBase c, SeriesDescriptor s, int ofs, PointLayout layout)
    {
      int sz = s.Data.Count;
      if (sz <= 0)
        return;
      // Needs x and y entries; fewer than two is an error rather than an empty line.
      if (s.Entries.Count < 2)
        throw new InvalidOperationException(ResourceStringTable.GetResourceString(7648));
      SeriesView xValues = s.Entries[0];
      SeriesView yValues = s.Entries[1];
      ArrayList list = new ArrayList();
      ShapeBase2 shape = CreateGeometry(s.Style);
      LineJoin join = GetLineJoin(s.Style);
      for (int i = 0; i < sz; i++)
      {
        // A hidden x or y ends the current run, so gaps break the line instead of bridging it.
        if (xValues.IsColumnHidden(i) || yValues.IsColumnHidden(i))
        {
          if (list.Count > 0)
          {
            using (new ChartHelpers.MouseHandlerScope(s.MouseHandler, c))
              DrawGeometry(c, shape, (PointF[])list.ToArray(typeof(PointF)), join);
          }
          list.Clear();
        }
        else
        {
          // Both coordinates come from the model's axes, so the values must be on the axes'
          // scales.
          PointF point = new PointF(Model.HorizontalAxis.ValueToPosition(xValues[i]), Model.VerticalAxis.ValueToPosition(yValues[i]));
          layout.SetPoint(ofs, i, point);
          list.Add(point);
        }
      }
      // Flushes the run that is still open after the last point.
      if (list.Count > 0)
      {
        using (new ChartHelpers.MouseHandlerScope(s.MouseHandler, c))
          DrawGeometry(c, shape, (PointF[])list.ToArray(typeof(PointF)), join);
      }
    }

    /// <summary>
    /// Styles other than LineStyle2 get the enum's default join.
    /// </summary>
    private static LineJoin GetLineJoin(ElementStyle style)
    {
      LineJoin res = default(LineJoin);
      var st = style as LineStyle2;
      if (st != null)
        res = st.Join;
      return res;
    }

    /// <summary>
    /// Only a LineStyle2 gives the path a stroke. For other styles Line stays unset, and the base
    /// DrawGeometry then skips drawing.
    /// </summary>
    protected virtual ShapeBase2 CreateGeometry(ElementStyle style)
    {
      LineStyle2 st = style as LineStyle2;
      LinePath path = new LinePath();
      if (st != null)
        path.Line = st.Stroke;
      return path;
    }

    /// <summary>
    /// Callers that give no join get a miter join.
    /// </summary>
    protected virtual void DrawGeometry(GraphicsStateBase c, ShapeBase2 o, PointF[] points)
    {
      DrawGeometry(c, o, points, LineJoin.Miter);
    }

    /// <summary>
    /// The cast expects the LinePath made by CreateGeometry, so a subclass that returns another
    /// shape must override this overload too.
    /// </summary>
    protected virtual void DrawGeometry(GraphicsStateBase c, ShapeBase2 o, PointF[] points, LineJoin join)
    {
      LinePath path = o as LinePath;
      path.LineJoin = join;
      // A single point, or a missing stroke, draws nothing, though its point is still recorded for
      // hit testing.
      if (points.Length > 1 && path.Line != null)
      {
        path.Points = points;
        c.DrawObject(path);
      }
    }

    /// <summary>
    /// Series data has two entries, x at 0 and y at 1. Value and YValue both resolve to the y
    /// entry, and unknown kinds give -1.
    /// </summary>
    public override int GetSeriesIndex(SeriesIndexes type)
    {
      switch (type)
      {
        case SeriesIndexes.Count: return 2;
        case SeriesIndexes.Value: return 1;
        case SeriesIndexes.XValue: return 0;
        case SeriesIndexes.YValue: return 1;
        default: return -1;
      }
    }

    public override LegendMarker[] GetLegendItems(SeriesDescriptor s)
    {
      return BuildLegendItems(s, StdLegendMarkers.Line);
    }
  }

  /// <summary>
  /// Splits runs the same way as LineSeries2, but draws each run as a beveled ribbon. The backdrop
  /// comes only from Fill, and Gap is used directly as the depth.
  /// </summary>
  internal sealed class FilledLineSeries : LineSeries2
  {
    public FilledLineSeries(LabelLayer x) : base(x)
    {
    }

    protected override ShapeBase2 CreateGeometry(ElementStyle style)
    {
      OutlineStyle os = style as OutlineStyle;
      BeveledLine line = null;
      if (os != null)
        line = new BeveledLine(os.Stroke, os.Fill != null ? os.Fill.Backdrop : null, os.Gap, os.Thickness, null);
      return line;
    }

    /// <summary>
    /// The join is not used. Runs of one point are still recorded in the layout but are not drawn.
    /// </summary>
    protected override void DrawGeometry(GraphicsStateBase c, ShapeBase2 o, PointF[] points, LineJoin join)
    {
      var line = o as BeveledLine;
      if (points.Length > 1)
      {
        line.Points = points;
        c.DrawObject(line);
      }
    }
  }

  /// <summary>
  /// Joins the points of each segment from the bar base class with one stroked path instead of
  /// drawing bars.
  /// </summary>
  internal sealed class ConnectedBarSeries : BarSeriesBase2
  {
    public ConnectedBarSeries(LabelLayer x) : base(x)
    {
    }

    public override LegendMarker[] GetLegendItems(SeriesDescriptor s)
    {
      return BuildLegendItems(s, StdLegendMarkers.Line);
    }

    protected override void DrawSegment(
        GraphicsStateBase c, 
        ArrayList list, 
        SeriesDescriptor s)
    {
      LineStyle2 st = s.Style as LineStyle2;
      // The path is drawn only when there is a stroke, there are at least two points and the
      // Outline weight is nonzero.
      if (st == null || st.Stroke == null || list.Count < 2 || st.Outline.Weight == 0)
        return;
      c.DrawObject(new LinePath(st.Stroke, (PointF[])list.ToArray(typeof(PointF)), st.Join));
    }
  }

  /// <summary>
  /// Records point positions and legend entries but draws no geometry.
  /// </summary>
  internal sealed class NullLineSeries : LineSeries2
  {
    public NullLineSeries(LabelLayer x) : base(x)
    {
    }

    protected override void DrawGeometry(GraphicsStateBase c, ShapeBase2 o, PointF[] points)
    {
    }

    protected override void DrawGeometry(GraphicsStateBase c, ShapeBase2 o, PointF[] points, LineJoin join)
    {
    }

    /// <summary>
    /// Gives no marker, matching a series that draws nothing.
    /// </summary>
    public override LegendMarker[] GetLegendItems(SeriesDescriptor s)
    {
      return BuildLegendItems(s, StdLegendMarkers.None);
    }
  }
}
