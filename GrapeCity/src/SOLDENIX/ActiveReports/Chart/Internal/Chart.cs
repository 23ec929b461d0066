/*
 * Renders three kinds of series. A four-value series draws one geometry per point. A swing series
 * turns its values into a stepped line and splits it into up and down segments wherever a value
 * leaves the range of the step before it. An abstract base shifts each enabled series' drawing
 * origin along the first vector and walks its columns in runs of visible points, passing each run
 * to overridable hooks. FinancialSeries state exists only between OnBeginSeries and OnEndSeries.
 * In BarSeriesBase2, PrepareLayout must run before DrawBar, and FinishLayout restores the vector
 * that PrepareLayout saved.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  /// <summary>
  /// Draws one FinancialGeometry per point from four parallel value entries of the series, all
  /// mapped onto the vertical axis.
  /// </summary>
  internal class FinancialSeries : PointSeriesRenderer
  {
    /// <summary>
    /// Per-series state set in OnBeginSeries and cleared in OnEndSeries, so ComputePointPosition
    /// only works between those two calls.
    /// </summary>
    protected SeriesViewCollection SeriesEntries;
    protected FinancialGeometry Geometry;
    protected SeriesDescriptor CurrentSeries;

    public FinancialSeries(LabelLayer x) : base(x)
    {
    }

    protected override void OnBeginSeries(GraphicsStateBase c, SeriesDescriptor s)
    {
      SeriesEntries = s.Entries;
      Geometry = new FinancialGeometry();
      CurrentSeries = s;
    }

    protected override void OnEndSeries(GraphicsStateBase c, SeriesDescriptor s)
    {
      SeriesEntries = null;
      Geometry = null;
      CurrentSeries = null;
    }

    /// <summary>
    /// Skips the point, giving an empty target, if its column is hidden in any of the four entries.
    /// Otherwise it converts all four values to vertical positions and renders the geometry at
    /// once. The returned anchor uses the first entry's position as its Y.
    /// </summary>
    protected override void ComputePointPosition(GraphicsStateBase c, float x, int index, out PointF tar)
    {
      if (SeriesEntries[0].IsColumnHidden(index)
          || SeriesEntries[1].IsColumnHidden(index)
          || SeriesEntries[2].IsColumnHidden(index)
          || SeriesEntries[3].IsColumnHidden(index))
      {
        tar = PointF.Empty;
        return;
      }

      Axis2 ac = Model.VerticalAxis;

      double count = ac.ValueToPosition(SeriesEntries[0][index]);
      double xValue = ac.ValueToPosition(SeriesEntries[1][index]);
      double yValue = ac.ValueToPosition(SeriesEntries[2][index]);
      double value = ac.ValueToPosition(SeriesEntries[3][index]);
      Geometry.SetGeometry(x, count, xValue, yValue, value);
      // Options are indexed from firstIndex, so index is relative to the first shown column; a
      // style that is not a LeaderStyle leaves Bracket null.
      Geometry.Bracket = CurrentSeries.Options[firstIndex + index].Style as LeaderStyle;

      Geometry.Render(c);
      tar = new PointF(x, (float)count);
    }

    public override int GetSeriesIndex(SeriesIndexes type)
    {
      if (type == SeriesIndexes.Count)
      {
        // Four value entries per point, matching the four entries read in ComputePointPosition.
        return 4;
      }
      return base.GetSeriesIndex(type);
    }

    public override LegendMarker[] GetLegendItems(SeriesDescriptor s)
    {
      // True unless a subclass changes the count reported by GetSeriesIndex.
      bool visible = GetSeriesIndex(SeriesIndexes.Count) == 4;
      LegendMarker ld = new SymbolLegendMarker(s, SeriesRenderer.GetSeriesName(s), visible);
      return new LegendMarker[1] { ld };
    }
  }

  /// <summary>
  /// Draws a series as a horizontal-then-vertical step line, coloured by swing direction.
  /// </summary>
  internal class SwingSeries : UpDownRendererBase
  {
    public SwingSeries(LabelLayer x) : this(x, false)
    {
    }

    protected SwingSeries(LabelLayer x, bool rangeType) : base(x, rangeType)
    {
    }

    protected override void DrawSeries(GraphicsStateBase c, SeriesDescriptor s, int ofs, ref PointLayout r)
    {
      Vector3 origin = c.FirstVector;
      // Moves the origin's Top by half of StartX times Scale before anything is drawn for this
      // series.
      origin.Top = origin.Top + Model.StartX * Model.Scale / 2f;
      c.SetVectors(origin, c.SecondVector, c.ThirdVector);

      IGridSource data = s.Data;
      int first, sz;
      Model.HorizontalAxis.GetPadding(out first, out sz);
      // A negative padding start is clipped to zero and the count shrunk to match, e.g. first -2
      // and sz 10 become first 0 and sz 8.
      if (first < 0)
      {
        sz += first;
        first = 0;
      }
      sz = Math.Min(sz, data.Count - first);
      // At least two values are needed, because the first direction compares data[first] with
      // data[first + 1].
      if (sz < 2)
        return;
      ArrayList segments = new ArrayList();
      ArrayList list = new ArrayList();
      float x, x2;
      Model.HorizontalAxis.GetOffsets(first, out x, out x2);
      x = (x + x2) / 2f;
      double startValue = data[first];
      PointF start = new PointF(x, Model.VerticalAxis.ValueToPosition(startValue));
      list.Add(start);
      r.SetPoint(ofs, 0, start);
      float y1 = (float)startValue;
      float y2 = (float)data[first + 1];
      // Equal first two values count as an upswing.
      Direction direction = Math.Sign(y2 - startValue) >= 0 ? Direction.Upswing : Direction.Downswing;
      float low = Math.Min(y1, y2);
      float high = Math.Max(y1, y2);
      // Each step first adds a point at the new X with the previous value, then the new value. A
      // new segment starts when the new value leaves the low..high range of the previous pair. For
      // 10, 12, 15, 11: 15 exceeds 12, so a segment ends at 12 and an upswing starts there. Then
      // 11 falls below 12, so a segment ends at 12 and a downswing begins from 12.
      for (int i = 1; i < sz; i++)
      {
        y2 = (float)data[first + i];
        Model.HorizontalAxis.GetOffsets(first + i, out x, out x2);
        x = (x + x2) / 2f;
        list.Add(new PointF(x, Model.VerticalAxis.ValueToPosition(y1)));
        if (y2 > high || y2 < low)
        {
          PointF turn;
          Direction next;
          if (y2 > high)
          {
            turn = new PointF(x, Model.VerticalAxis.ValueToPosition(high));
            next = Direction.Upswing;
          }
          else
          {
            turn = new PointF(x, Model.VerticalAxis.ValueToPosition(low));
            next = Direction.Downswing;
          }
          list.Add(turn);
          ShapeBase2 segment = CreateSegment((PointF[])list.ToArray(typeof(PointF)), direction, s);
          segments.Add(segment);
          list.Clear();
          // The turn point is shared by the closed segment and the next one, so the line stays
          // continuous.
          list.Add(turn);
          direction = next;
        }
        PointF point = new PointF(x, Model.VerticalAxis.ValueToPosition(y2));
        list.Add(point);
        r.SetPoint(ofs, i, point);
        // The range for the next test comes only from the latest pair, not from the whole swing.
        low = Math.Min(y1, y2);
        high = Math.Max(y1, y2);
        y1 = y2;
      }
      segments.Add(CreateSegment((PointF[])list.ToArray(typeof(PointF)), direction, s));

      SortItems(segments, c);
      using (new ChartHelpers.MouseHandlerScope(s.MouseHandler, c, new DrawParams(-1, Model.HorizontalAxis)))
        c.DrawCollection(segments);
    }

    /// <summary>
    /// Picks the Decrease line for downswings and Increase otherwise, with Blue or Coral defaults
    /// when the style leaves them null.
    /// </summary>
    protected virtual ShapeBase2 CreateSegment(PointF[] points, Direction direction, SeriesDescriptor s)
    {
      ReversalStyle style = s.Style as ReversalStyle;
      Line line = direction == Direction.Downswing ? style.Decrease : style.Increase;
      if (line == null)
        line = CreateSwingLine(direction);
      return new LinePath(line, points);
    }

    protected static Line CreateSwingLine(Direction direction)
    {
      if (direction != Direction.Downswing)
        return new Line(Color.Coral);
      return new Line(Color.Blue);
    }

    /// <summary>
    /// Two line markers, increase first then decrease, using the same defaults as the segments.
    /// </summary>
    public override LegendMarker[] GetLegendItems(SeriesDescriptor s)
    {
      ReversalStyle style = s.Style as ReversalStyle;
      return CreateLegendEntries(
          StdLegendMarkers.Line,
          style.Increase == null ? CreateSwingLine(Direction.Upswing) : style.Increase,
          null,
          StdLegendMarkers.Line,
          style.Decrease == null ? CreateSwingLine(Direction.Downswing) : style.Decrease,
          null,
          SeriesRenderer.GetSeriesName(s));
    }
  }

  /// <summary>
  /// Swing series whose segments are drawn as a BeveledLine with a backdrop rather than a plain
  /// path.
  /// </summary>
  internal sealed class BackdropSwingSeries : SwingSeries
  {
    public BackdropSwingSeries(LabelLayer x) : base(x, true)
    {
    }

    protected override ShapeBase2 CreateSegment(PointF[] points, Direction direction, SeriesDescriptor s)
    {
      ReversalBackdropStyle style = s.Style as ReversalBackdropStyle;
      Line line = direction == Direction.Downswing ? style.Decrease : style.Increase;
      Backdrop backdrop = direction == Direction.Downswing ? style.NegativeBackdrop : style.PositiveBackdrop;
      if (line == null)
        line = direction == Direction.Downswing ? new Line(Color.Blue) : new Line(Color.Coral);
      if (backdrop == null)
        backdrop = direction == Direction.Downswing ? new Backdrop(Color.Blue) : new Backdrop(Color.Coral);
      // The width is the smaller of the scaled StartX and the style's Spacing.
      return new BackdropSwingElement(line, backdrop, Math.Min(Model.StartX * Model.Scale, style.Spacing), points);
    }

    /// <summary>
    /// Wraps one beveled segment and exposes the centre of its points' bounding box as its anchor
    /// point.
    /// </summary>
    private class BackdropSwingElement : ShapeBase2, UpDownRendererBase.IPointSource
    {
      private ShapeBase2 shape;
      private PointF anchor;

      public PointF Anchor
      {
        get { return anchor; }
      }

      public BackdropSwingElement(Line line, Backdrop backdrop, float width, PointF[] points)
      {
        RectangleF bounds = GeometryUtil.GetBounds(points);
        shape = new BeveledLine(line, backdrop, width, 0f, points);
        anchor = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
      }

      protected override void ProcessRender(GraphicsStateBase c)
      {
        c.DrawObject(shape);
      }
    }
  }

  /// <summary>
  /// Base for series that offset each enabled series along the first vector and hand runs of
  /// visible points to subclasses.
  /// </summary>
  internal abstract class BarSeriesBase2 : BoundedLegendRenderer
  {
    /// <summary>
    /// Origin before PrepareLayout, restored by FinishLayout.
    /// </summary>
    private Vector3 preStartBase;
    /// <summary>
    /// Running origin, advanced by DrawBar once per enabled series.
    /// </summary>
    private Vector3 startBase;
    private float widthScale;
    private float delta;
    private readonly bool reversed;
    /// <summary>
    /// NaN until set; the drawn baseline is the result of ClampToAxis on this value.
    /// </summary>
    private double baseValue = double.NaN;

    protected BarSeriesBase2(LabelLayer x) : base(x)
    {
    }

    protected BarSeriesBase2(LabelLayer x, bool reversed) : this(x)
    {
      this.reversed = reversed;
    }

    protected float BarWidth
    {
      get { return widthScale; }
    }

    public double BaseValue
    {
      get { return baseValue; }
      set { baseValue = value; }
    }

    protected bool Reversed
    {
      get { return reversed; }
    }

    protected sealed override void DrawSeriesCore(GraphicsStateBase c, ref SeriesData r)
    {
      PrepareLayout(c);
      PointLayout layout = new PointLayout(Model, r.offset, r.index, reversed);
      layout.AllocatePoints(seriesCount, pointCount);
      // When reversed, series are visited from last to first and layout slots count down from
      // seriesCount - 1.
      int ofs = reversed ? seriesCount - 1 : 0;
      var map = Model.Series;
      int total = map.Count;
      double baseLine = ClusteredBarRenderer.ClampToAxis(BaseValue, Model.HorizontalAxis, Model.VerticalAxis);
      for (int i = 0; i < total; i++)
      {
        SeriesDescriptor s = map[reversed ? total - i - 1 : i];
        if (!s.Enabled)
          continue;
        DrawBar(c, s, ofs);
        if (s.MouseHandler != null)
          c.EndDrawing();
        SeriesView data = s.Data;
        ArrayList list = new ArrayList(data.Count);
        ArrayList outline = new ArrayList(data.Count + 2);
        PointF last = PointF.Empty;
        bool starting = true;
        // j runs one past pointCount so the last open run is flushed by the same code that handles
        // a hidden column.
        for (int j = 0; j <= pointCount; j++)
        {
          int column = firstIndex + j;
          if (!starting && (j == pointCount || data.IsColumnHidden(column)))
          {
            // Closes the outline down to the baseline under the run's last point. column - 1 is
            // that point, since runs hold only adjacent visible columns.
            if (baseLine != data[column - 1])
              outline.Add(new PointF(last.X, Model.VerticalAxis.ValueToPosition(baseLine)));
            try
            {
              FlushSegment(c, outline, s);
              // FlushSegment gets the outline closed to the baseline; DrawSegment gets only the
              // data points. For values 3, 5 and baseline 0, the outline is base, 3, 5, base and
              // the list is 3, 5.
              DrawSegment(c, list, s);
            }
            catch (Exception)
            {
            }
            starting = true;
            outline.Clear();
            list.Clear();
          }
          if (j == pointCount)
            break;
          if (!data.IsColumnHidden(column))
          {
            double y1 = data[column];
            float x, x2;
            Model.HorizontalAxis.GetOffsets(column, out x, out x2);
            last = new PointF((x + x2) / 2f, Model.VerticalAxis.ValueToPosition(y1));
            if (starting)
            {
              // The outline opens at the baseline under the first point unless that point already
              // lies on it.
              if (y1 != baseLine)
                outline.Add(new PointF(last.X, Model.VerticalAxis.ValueToPosition(baseLine)));
              starting = false;
            }
            layout.SetPoint(ofs, j, last);
            outline.Add(last);
            list.Add(last);
          }
        }
        if (s.MouseHandler != null)
          c.DrawMouseHandler(s.MouseHandler, new DrawParams(-1, Model.HorizontalAxis));
        EndBar(c, s, ofs);
        layout.AddItem(s);
        ofs += reversed ? -1 : 1;
      }
      r.Items.Add(layout);
      FinishLayout(c);
    }

    /// <summary>
    /// Sums GetBarWidth over every series. If the total fits in Scale * StartX, widths keep their
    /// size and the leftover is split into count + 1 equal gaps. For a slot of 10 with widths 2 and
    /// 3, each gap is 5/3. If the total exceeds the slot, widths are scaled to fill it with no
    /// gaps: for widths 8 and 4, the scale is 10/12.
    /// </summary>
    protected void PrepareLayout(GraphicsStateBase c)
    {
      preStartBase = c.FirstVector;
      var map = Model.Series;
      float fTop = 0;
      foreach (SeriesDescriptor mapElem in map)
        fTop += GetBarWidth(mapElem);

      float lTop = Model.Scale * Model.StartX - fTop;
      if (lTop < 0)
      {
        widthScale = Model.Scale * Model.StartX / fTop;
        delta = 0;
      }
      else
      {
        widthScale = 1.0f;
        delta = lTop / (map.Count + 1);
      }
      startBase = preStartBase;
      // Starts half a slot back, so the per-series advances in DrawBar move across the slot.
      startBase.Top -= Model.Scale * Model.StartX / 2.0f;
      c.SetVectors(startBase, Model.HorizontalAxis.Orientation, Model.VerticalAxis.Orientation);
    }

    protected void FinishLayout(GraphicsStateBase c)
    {
      c.SetVectors(preStartBase, Model.HorizontalAxis.Orientation, Model.VerticalAxis.Orientation);
    }

    protected void DrawBar(GraphicsStateBase c, SeriesDescriptor s, int index)
    {
      // Each call advances by one gap plus this series' scaled width, so calls must follow series
      // order.
      startBase.Top += delta + widthScale * GetBarWidth(s);
      c.SetVectors(startBase, Model.HorizontalAxis.Orientation, Model.VerticalAxis.Orientation);
    }

    protected void EndBar(GraphicsStateBase c, SeriesDescriptor s, int index)
    {
    }

    /// <summary>
    /// Zero by default, so with no override no width is reserved and only gaps shift the origin.
    /// </summary>
    protected virtual float GetBarWidth(SeriesDescriptor s)
    {
      return 0f;
    }

    protected virtual void DrawSegment(GraphicsStateBase c, ArrayList list, SeriesDescriptor s)
    {
    }

    protected virtual void FlushSegment(GraphicsStateBase c, ArrayList list, SeriesDescriptor s)
    {
    }
  }
}
