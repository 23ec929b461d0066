using System;
namespace GrapeCity.ActiveReports.Chart.Internal
{
  /// <summary>
  /// Represents a point of a chart item that keeps its original and its target location.
  /// </summary>
  internal sealed class SelectablePoint
  {
    /// <summary>
    /// Gets/sets the target location of the point.
    /// </summary>
    public System.Drawing.PointF Target
    {
      get { return target; }
      set { target = value; }
    }

    /// <summary>
    /// Gets the x-coordinate of the original location of the point.
    /// </summary>
    public float OriginX { get { return origin.X; } }

    /// <summary>
    /// Gets the y-coordinate of the original location of the point.
    /// </summary>
    public float OriginY { get { return origin.Y; } }

    /// <summary>
    /// Gets/sets whether the point is selected.
    /// </summary>
    public bool Selected
    {
      get { return selected; }
      set { selected = value; }
    }
    private bool selected;

    /// <summary>
    /// Initializes a new instance of the <b>SelectablePoint</b> class
    /// with the specified coordinates.
    /// </summary>
    public SelectablePoint(float x, float y)
      : this(new System.Drawing.PointF(x, y)) { }

    /// <summary>
    /// Initializes a new instance of the <b>SelectablePoint</b> class
    /// with the specified location.
    /// </summary>
    public SelectablePoint(System.Drawing.PointF location)
    {
      // Both locations start out equal; only Target can change later, so Origin keeps the place
      // where the point was created.
      this.target = origin = location;
    }
    private System.Drawing.PointF origin, target;
  }

  /// <summary>
  /// Represents a segment between two points.
  /// </summary>
  internal class ChartSegment : DataSeries
  {
    /// <summary>
    /// Initializes a new instance of the <b>ChartSegment</b> class.
    /// </summary>
    public ChartSegment()
    {
      start = new SelectablePoint(0, 0);
      end = new SelectablePoint(0, 0);
    }

    /// <summary>
    /// Gets/sets the start point of the segment.
    /// </summary>
    public SelectablePoint Start
    {
      get { return start; }
      set { start = value; }
    }
    private SelectablePoint start;

    /// <summary>
    /// Gets/sets the end point of the segment.
    /// </summary>
    public SelectablePoint End
    {
      get { return end; }
      set { end = value; }
    }
    private SelectablePoint end;

    /// <summary>
    /// Returns the segment point at the specified index.
    /// </summary>
    /// <param name="index">Point index, 0 for the start point and 1 for the end point.</param>
    internal override SelectablePoint GetItem(int index)
    {
      switch (index)
      {
        case 0: return this.start;
        case 1: return this.end;
        default: throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(8125));
      }
    }

    /// <summary>
    /// Returns the number of the segment points.
    /// </summary>
    internal override int ItemCount { get { return 2; } }

    /// <summary>
    /// Draws the segment.
    /// </summary>
    /// <param name="graphics"><see cref="GraphicsStateBase"/> where the segment will be drawn.</param>
    public override void DrawContent(GraphicsStateBase graphics)
    {
      var handler = base.MouseHandler;
      if (handler != null)
      {
        // Drawing is ended first when a mouse handler exists, and the handler is drawn after the
        // path so that it sits on top of the segment.
        graphics.EndDrawing();
      }
      LinePath path = new LinePath(this.Outline, Start.Target, End.Target);
      graphics.DrawObject(path);
      if (base.MouseHandler != null)
      {
        graphics.DrawMouseHandler(base.MouseHandler);
      }
    }
  }

  /// <summary>
  /// Lays out and paints a set of chart items.
  /// </summary>
  internal class ChartItemLayout
  {
    public ChartItemLayout()
    {
      this.items = new ChartItemCollection();
    }

    /// <summary>
    /// Gets the collection of <see cref="PlotElement"/>.
    /// </summary>
    public ChartItemCollection Items
    {
      get { return items; }
    }
    private ChartItemCollection items;

    /// <summary>
    /// Refreshes the positions of the items against the axes and then paints them.
    /// </summary>
    public void RenderItems(GraphicsStateBase graphics, Axis2 xAxis, Axis2 yAxis)
    {
      // Every position is resolved before anything is painted, so while painting an item can rely
      // on the positions of all the others.
      foreach (PlotElement item in Items)
      {
        item.ResolvePosition(xAxis, yAxis);
      }
      foreach (PlotElement item in Items)
      {
        item.Paint(graphics);
      }
    }
  }

  /// <summary>
  /// A rectangular box that shows a text in its center.
  /// </summary>
  internal class LabelBox : PlacedAnnotation
  {
    /// <summary>
    /// Initializes a new instance of the <b>LabelBox</b> class.
    /// </summary>
    public LabelBox()
    {
      // Nine slots, the same as SlotCount and the nine anchor indexes that GetPoint accepts.
      this.ajse = new System.Collections.ArrayList[9];
      LabelStyle = new LabelStyle2();
      Text = string.Empty;
    }

    /// <summary>
    /// Gets/sets the style of the text.
    /// </summary>
    public LabelStyle2 LabelStyle
    {
      get { return labelStyle; }
      set { labelStyle = value; }
    }
    private LabelStyle2 labelStyle;

    /// <summary>
    /// Gets/sets the text shown in the center of the box.
    /// </summary>
    public string Text
    {
      get { return text; }
      set { text = value; }
    }
    private string text;

    internal override System.Drawing.PointF GetPoint(int index)
    {
      System.Drawing.PointF point;
      // The indexes form a 3x3 grid: 0-2 at y = Height, 3-5 at half height and 6-8 at y = 0, each
      // row going left, middle, right. For a 40 x 20 box, index 4 gives (20, 10) before the anchor
      // offset is applied.
      switch (index)
      {
        case 7: point = new System.Drawing.PointF(this.Width / 2f, 0f); break;
        case 6: point = new System.Drawing.PointF(0f, 0f); break;
        case 8: point = new System.Drawing.PointF(this.Width, 0f); break;
        case 4: point = new System.Drawing.PointF(this.Width / 2f, this.Height / 2f); break;
        case 3: point = new System.Drawing.PointF(0f, this.Height / 2f); break;
        case 5: point = new System.Drawing.PointF(this.Width, this.Height / 2f); break;
        case 1: point = new System.Drawing.PointF(this.Width / 2f, this.Height); break;
        case 0: point = new System.Drawing.PointF(0f, this.Height); break;
        case 2: point = new System.Drawing.PointF(this.Width, this.Height); break;
        default: throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(8004));
      }
      return (System.Drawing.PointF)this.ComputeAnchorOffset((Vector22)point);
    }

    public override int SlotCount { get { return 9; } }

    /// <summary>
    /// Draws the box and its text.
    /// </summary>
    /// <param name="graphics"><see cref="GraphicsStateBase"/> where the box will be drawn.</param>
    public override void DrawContent(GraphicsStateBase graphics)
    {
      var handler = ((InteractiveElementBase)this).MouseHandler;
      if (handler != null)
      {
        graphics.EndDrawing();
      }
      // Corners 6, 8, 2 and 0 run around the box in order, so the closed path traces its outline
      // without crossing itself.
      System.Drawing.PointF[] corners = new System.Drawing.PointF[] { this.GetPoint(6), this.GetPoint(8), this.GetPoint(2), this.GetPoint(0) };
      ((PlotElement)this).Backdrop.BackdropSource.InvertedY = true;
      ((PlotElement)this).Backdrop.BackdropSource.FitToRectangle(corners);
      LinePath path = new LinePath(corners);
      path.Closed = true;
      path.Line = ((PlotElement)this).Outline;
      path.Backdrop = ((PlotElement)this).Backdrop.BackdropSource;
      graphics.DrawObject(path);
      GrapeCity.ActiveReports.Chart.Graphics.TextStyle style = this.LabelStyle.ToTextStyle();
      style.Align = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.TextAlign.Center;
      style.Anchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.Center;
      // Centre alignment and anchor put the middle of the text at the box centre, the same point
      // as GetPoint(4).
      TextLabel2 label = new TextLabel2(style, (System.Drawing.PointF)this.ComputeAnchorOffset(new Vector22(this.Width / 2f, this.Height / 2f)), this.Text);
      graphics.DrawObject(label);
      if (((InteractiveElementBase)this).MouseHandler != null)
      {
        graphics.DrawMouseHandler(((InteractiveElementBase)this).MouseHandler);
      }
    }
  }

  /// <summary>
  /// Represents an area chart series.
  /// </summary>
  internal class AreaSeries : BarSeriesBase2
  {
    /// <summary>
    /// The bounds start reversed so that the first Min and Max calls take the real values. They are
    /// never reset, so each later call to FlushSegment widens the range the earlier calls found.
    /// </summary>
    protected float minY = float.MaxValue, maxY = float.MinValue;

    /// <summary>
    /// Initializes a new instance of the <b>AreaSeries</b> class
    /// within the specified layer.
    /// </summary>
    public AreaSeries(LabelLayer layer)
      : base(layer) { }

    protected AreaSeries(LabelLayer layer, bool stacked)
      : base(layer, stacked) { }

    /// <summary>
    /// Returns the legend markers used for this series.
    /// </summary>
    public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
    {
      return this.BuildLegendItems(series, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Area);
    }

    /// <summary>
    /// Draws the filled area that represents the series.
    /// </summary>
    /// <param name="graphics"><see cref="GraphicsStateBase"/> where the area will be drawn.</param>
    /// <param name="points">The points of the series line.</param>
    /// <param name="series">The series being drawn.</param>
    protected override void FlushSegment(GraphicsStateBase graphics, System.Collections.ArrayList points, SeriesDescriptor series)
    {
      LineStyle2 lineStyle = series.Style as LineStyle2;
      if (lineStyle != null)
      {
        LineStyle2 style = lineStyle;
        BackdropElement fill = style.Fill;
        if (fill != null)
        {
          System.Drawing.PointF[] polygon = new System.Drawing.PointF[points.Count];
          System.Drawing.RectangleF bounds;
          GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
          // An empty points list makes polygon[0] throw below; at least one point is required.
          for (int i = points.Count; --i >= 0;)
          {
            polygon[i] = (System.Drawing.PointF)points[i];
            this.minY = Math.Min(this.minY, polygon[i].Y);
            this.maxY = Math.Max(this.maxY, polygon[i].Y);
          }
          // The width assumes the points are ordered by X; first and last X give the horizontal
          // extent, and minY/maxY give the vertical one. For points with X from 10 to 50 and Y
          // between 5 and 30, the rectangle is (10, 5, 40, 25).
          bounds = new System.Drawing.RectangleF(polygon[0].X, this.minY, polygon[points.Count - 1].X - polygon[0].X, this.maxY - this.minY);
          style.Fill.BackdropSource.InvertedY = true;
          style.Fill.BackdropSource.FitToRectangle(bounds);
          backdrop = style.Fill.BackdropSource;
          if (backdrop != null)
          {
            graphics.DrawBackdropOutline(backdrop, polygon);
          }
          if (style.Outline != null)
          {
            graphics.DrawLine(style.Outline, polygon, true);
          }
        }
      }
    }
  }

  /// <summary>
  /// Represents a step area chart series.
  /// </summary>
  internal sealed class StepAreaSeries : AreaSeries
  {
    /// <summary>
    /// Initializes a new instance of the <b>StepAreaSeries</b> class.
    /// </summary>
    public StepAreaSeries(LabelLayer layer)
      : base(layer, true) { }

    /// <summary>
    /// Draws the step line, its side walls and the filled area that represent the series.
    /// </summary>
    /// <param name="graphics"><see cref="GraphicsStateBase"/> where the series will be drawn.</param>
    /// <param name="points">The points of the series line.</param>
    /// <param name="series">The series being drawn.</param>
    protected override void FlushSegment(GraphicsStateBase graphics, System.Collections.ArrayList points, SeriesDescriptor series)
    {
      OutlineStyle style = series.Style as OutlineStyle;
      if (style == null)
      {
        return;
      }
      if (points.Count < 2)
      {
        return; // too few points
      }
      int count = points.Count;
      int first = 0;
      // A last point whose X equals the one before it is a vertical drop, so it is dropped from
      // the step line; a vertical first pair is dropped in the same way below.
      if (((System.Drawing.PointF)points[count - 1]).X == ((System.Drawing.PointF)points[count - 2]).X)
      {
        --count;
      }
      if (((System.Drawing.PointF)points[0]).X == ((System.Drawing.PointF)points[1]).X)
      {
        --count;
        first = 1;
      }
      // Dropping both ends of a short list can leave fewer than two points, and then nothing is
      // drawn.
      if (count < 2)
      {
        return;
      }
      System.Drawing.PointF[] steps = new System.Drawing.PointF[count];
      for (int i = 0; i < count; ++i)
      {
        steps[i] = (System.Drawing.PointF)points[i + first];
      }
      foreach (System.Drawing.PointF p in points)
      {
        this.minY = Math.Min(this.minY, p.Y);
        this.maxY = Math.Max(this.maxY, p.Y);
      }
      GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop = null;
      if (style.Highlight != null)
      {
        backdrop = style.Highlight.BackdropSource;
      }
      else if (style.Fill != null)
      {
        backdrop = style.Fill.BackdropSource;
      }
      // The stroke comes from LineStyle2, so this cast fails when the style is an OutlineStyle but
      // not a LineStyle2.
      BeveledLine line = new BeveledLine(((LineStyle2)style).Stroke, backdrop, this.BarWidth * style.Gap, style.Thickness, steps);
      line.BevelWidth = style.Thickness;
      line.bnom = this.BarWidth * style.Gap;
      // A stroke with weight 0 is cleared so that it does not count as a line to draw on pass 1.
      if (line.bnon != null && line.bnon.Weight == 0)
      {
        line.bnon = null;
      }
      // The passes run in painting order: pass -1 is one floor wall, passes 0 and 2 are the side
      // walls, pass 1 is the step line and the area fill, and pass 3 is the floor wall from the
      // opposite side. Which walls are drawn depends on the view direction.
      for (int pass = -1; pass < 4; ++pass)
      {
        if (pass == 1)
        {
          if (line.bnon != null || line.bnoo != null)
          {
            graphics.DrawObject(line);
          }
          base.FlushSegment(graphics, points, series);
        }
        else if (pass == 0 || pass == 2)
        {
          System.Drawing.PointF origin = (System.Drawing.PointF)points[0];
          bool hidden = !graphics.CheckVisible(Vector3.OrtX);
          // When the X axis direction is not visible the two side walls change ends, so the nearer
          // wall is still painted last.
          System.Drawing.PointF corner = steps[hidden ? (pass == 0 ? count - 1 : 0) : (pass == 0 ? 0 : count - 1)];
          // A wall of zero height is skipped.
          if (corner.Y != origin.Y)
          {
            this.DrawVerticalWall(graphics, style, origin, corner);
          }
        }
        else if ((pass == 3 && graphics.CheckVisible(-Vector3.OrtY)) || (pass == -1 && graphics.CheckVisible(Vector3.OrtY)))
        {
          System.Drawing.PointF start = (System.Drawing.PointF)points[0];
          System.Drawing.PointF end = steps[count - 1];
          // A floor of zero width is skipped.
          if (start.X != end.X)
          {
            this.DrawHorizontalWall(graphics, style, start, end);
          }
        }
      }
    }

    protected override float GetBarWidth(SeriesDescriptor series)
    {
      OutlineStyle style = series.Style as OutlineStyle;
      if (style != null)
      {
        // For an OutlineStyle the bar width is Gap itself, and the wall depth is BarWidth * Gap.
        return style.Gap;
      }
      return base.GetBarWidth(series);
    }

    /// <summary>
    /// Draws the side wall between the specified points.
    /// </summary>
    private void DrawVerticalWall(GraphicsStateBase graphics, OutlineStyle style, System.Drawing.PointF origin, System.Drawing.PointF corner)
    {
      using (new GraphicsStateBase.RenderScope(graphics))
      {
        graphics.SetVectors(graphics.FirstVector + graphics.SecondVector * corner.X + graphics.ThirdVector * origin.Y, -graphics.CrossVector, graphics.ThirdVector);
        float x = 0;
        float y = 0;
        float width = this.BarWidth * style.Gap;
        float height = this.maxY - this.minY;
        System.Drawing.RectangleF bounds = new System.Drawing.RectangleF(x, y, width, height);
        GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop = style.Fill != null ? style.Fill.BackdropSource : style.Highlight.BackdropSource;
        // A gradient with Gradient == 0 is replaced by a solid backdrop in its second colour
        // instead of being fitted to the wall.
        if (backdrop.GraphicsStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient && backdrop.Gradient == 0)
        {
          backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(backdrop.GraphicsColor2);
        }
        else
        {
          backdrop.FitToRectangle(bounds);
        }
        // The height can be negative when the corner lies below the origin; the rectangle then
        // extends the other way from the local origin.
        RectanglePath wall = new RectanglePath(((LineStyle2)style).Stroke, backdrop, 0f, 0f, this.BarWidth * style.Gap, corner.Y - origin.Y);
        graphics.DrawObject(wall);
      }
    }

    /// <summary>
    /// Draws the floor wall from the specified start point to the specified end point.
    /// </summary>
    private void DrawHorizontalWall(GraphicsStateBase graphics, OutlineStyle style, System.Drawing.PointF start, System.Drawing.PointF end)
    {
      using (new GraphicsStateBase.RenderScope(graphics))
      {
        graphics.SetVectors(graphics.FirstVector + graphics.SecondVector * start.X + graphics.ThirdVector * start.Y, graphics.SecondVector, -graphics.CrossVector);
        float x = 0;
        float y = 0;
        // The backdrop gets the absolute width while the wall keeps the signed width end.X -
        // start.X, so the fill fits even when end lies left of start.
        float width = Math.Abs(end.X - start.X);
        float height = this.BarWidth * style.Gap;
        System.Drawing.RectangleF bounds = new System.Drawing.RectangleF(x, y, width, height);
        GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop = style.Fill != null ? style.Fill.BackdropSource : style.Highlight.BackdropSource;
        if (backdrop.GraphicsStyle == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient && backdrop.Gradient == 0)
        {
          backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(backdrop.GraphicsColor2);
        }
        else
        {
          backdrop.FitToRectangle(bounds);
        }
        RectanglePath wall = new RectanglePath(((LineStyle2)style).Stroke, backdrop, 0f, 0f, end.X - start.X, this.BarWidth * style.Gap);
        graphics.DrawObject(wall);
      }
    }

    /// <summary>
    /// Returns the legend markers used for this series.
    /// </summary>
    public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
    {
      return this.BuildLegendItems(series, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Area);
    }
  }

  /// <summary>
  /// Bar series that draws each point as a plain rectangle.
  /// </summary>
  internal sealed class LineSeries : ClusteredBarRenderer
  {
    /// <summary>
    /// Initializes a new instance of the <b>LineSeries</b> class
    /// with initial setting.
    /// </summary>
    public LineSeries(LabelLayer layer)
      : base(layer) { }

    protected override void GetBarShape(SeriesDescriptor series, int lineIndex, int pointIndex, out ShapeBase2 shape, out System.Drawing.PointF location, PointLayout layout)
    {
      LineStyle2 style = series.Options[pointIndex].bols as LineStyle2;
      System.Drawing.RectangleF bounds = System.Drawing.RectangleF.Empty;
      System.Drawing.PointF point = System.Drawing.PointF.Empty;
      bool hidden = !this.__n5f4ccc7f5a249fe3e80d6add(series, lineIndex, pointIndex, ref bounds, ref point);
      bool hasOutline = style != null && style.Outline != null && style.Outline.Weight > 0;
      // The outline is kept only for a visible point with a stroke of positive weight.
      GrapeCity.ActiveReports.Chart.Graphics.Line outline = !hidden & hasOutline ? style.Outline : null;

      GrapeCity.ActiveReports.Chart.Graphics.Backdrop fill = null;
      // A bar of zero or negative height gets no fill.
      if (style != null && style.Fill != null && bounds.Height > 0f)
      {
        // The backdrop is cloned so that setting InvertedY on it does not change the shared style.
        fill = style.Fill.BackdropSource.Clone() as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
        fill.InvertedY = true;
      }
      if (fill != null || outline != null)
      {
        shape = new RectanglePath(outline, fill, bounds);
        location = point;
      }
      else
      {
        shape = null;
        location = System.Drawing.PointF.Empty;
      }
    }
  }

  /// <summary>
  /// Bar series whose bars are drawn as plain, pyramid-like or cone-like shapes.
  /// </summary>
  internal sealed class ShapedBarSeries : ClusteredBarRenderer
  {
    /// <summary>
    /// Initializes a new instance of the <b>ShapedBarSeries</b> class
    /// with initial setting.
    /// </summary>
    public ShapedBarSeries(LabelLayer layer)
      : base(layer) { }

    /// <summary>
    /// Returns the shape drawn for the point indexed by <paramref name="pointIndex"/> of the line indexed by <paramref name="lineIndex"/>
    /// and its location, taking into account the bar style. Returns null when nothing is to be drawn.
    /// </summary>
    protected override void GetBarShape(SeriesDescriptor series, int lineIndex, int pointIndex, out ShapeBase2 shape, out System.Drawing.PointF location, PointLayout layout)
    {
      LineStyle2 style = series.Options[pointIndex].bols as LineStyle2;
      System.Drawing.RectangleF bounds = System.Drawing.RectangleF.Empty;
      System.Drawing.PointF point = System.Drawing.PointF.Empty;
      bool hidden = !this.__n5f4ccc7f5a249fe3e80d6add(series, lineIndex, pointIndex, ref bounds, ref point);
      bool hasOutline = style != null && style.Outline != null && style.Outline.Weight > 0;
      GrapeCity.ActiveReports.Chart.Graphics.Line outline = !hidden & hasOutline ? style.Outline : null;

      GrapeCity.ActiveReports.Chart.Graphics.Backdrop fill = null;
      if (style != null && style.Fill != null && bounds.Height > 0f)
      {
        fill = style.Fill.BackdropSource.Clone() as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
        fill.InvertedY = true;
      }
      // With neither fill nor outline, or when ajur is below float.Epsilon, the point's layout
      // slot is set to empty and no shape is returned.
      if ((fill == null && outline == null) || this.ajur < float.Epsilon)
      {
        layout.SetPoint(lineIndex, pointIndex - this.ajun, System.Drawing.PointF.Empty);
        shape = null;
        location = System.Drawing.PointF.Empty;
        return;
      }
      BarElementStyle barStyle = style as BarElementStyle;
      // Values that are zero or positive point one way (0) and negative values point the other way
      // (1).
      GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections direction = (GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections)(series.boro[pointIndex] >= 0d ? 0 : 1);
      if (IsPlainBar(barStyle))
      {
        // With no BarElementStyle the radius defaults to 100, the full bar width.
        float radius = 100f;
        if (barStyle != null)
        {
          radius = barStyle.Radius;
        }
        ShadedWallRenderer bar = new ShadedWallRenderer(outline, fill, bounds);
        // The value is a percentage of the bar width, and the next value is half of it. For a
        // width of 20 and a radius of 50, that gives 10 and then 5.
        bar.bnoa = bounds.Width * radius / 100f;
        bar.bnob = bar.bnoa / 2f;
        shape = bar;
      }
      else if (barStyle.Shape == 0 || barStyle.Shape == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Pyramid || barStyle.Shape == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Custom)
      {
        shape = CreatePolygonBar(barStyle, bounds, fill, outline, direction);
      }
      else
      {
        shape = CreateConeBar(barStyle, bounds, fill, outline, direction);
      }
      location = point;
    }

    /// <summary>
    /// Returns a bar drawn as a pyramid with the specified number of sides.
    /// </summary>
    internal static ShapeBase2 CreatePolygonBar(BarElementStyle style, System.Drawing.RectangleF bounds, GrapeCity.ActiveReports.Chart.Graphics.Backdrop fill, GrapeCity.ActiveReports.Chart.Graphics.Line outline, GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections direction)
    {
      SpikeMarker marker = new SpikeMarker(outline, fill, bounds);
      int sides;
      float angle;
      if (style.Shape == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Custom)
      {
        // Custom bars take their side count from Depth and their start angle from Tilt; the other
        // shapes use 4 sides at 45 degrees.
        sides = style.Depth;
        angle = style.Tilt;
      }
      else
      {
        sides = 4;
        angle = 45f;
      }
      marker.SpikeLength = GetTopRatio(style);
      marker.Scale = style.Radius / 100f;
      marker.SideCount = sides;
      // The angle is given in degrees and is converted to radians here: 45 becomes about 0.785.
      marker.StartAngle = ((float)System.Math.PI) * angle / 180f;
      marker.Directions = direction;
      return marker;
    }

    /// <summary>
    /// Returns a bar drawn as a cone.
    /// </summary>
    internal static ShapeBase2 CreateConeBar(BarElementStyle style, System.Drawing.RectangleF bounds, GrapeCity.ActiveReports.Chart.Graphics.Backdrop fill, GrapeCity.ActiveReports.Chart.Graphics.Line outline, GrapeCity.ActiveReports.Chart.Graphics.Shapes.SpikeDirections direction)
    {
      ConeShape cone = new ConeShape(outline, fill, bounds);
      cone.bnof = GetTopRatio(style);
      cone.bnog = style.Radius / 100f;
      cone.bnoh = direction;
      return cone;
    }

    private static float GetTopRatio(BarElementStyle style)
    {
      GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle shape = style.Shape;
      int percent;
      switch (shape)
      {
        case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Pyramid:
          percent = 0;
          break;

        case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Cone:
        case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Custom:
          // Cone and Custom read the percentage from Opacity, so a value of 30 gives 0.3. Pyramid
          // gives 0 and every other shape gives 1.
          percent = style.Opacity;
          break;

        default:
          percent = 100;
          break;
      }
      return percent / 100f;
    }

    private static bool IsPlainBar(BarElementStyle style)
    {
      // A null style counts as a plain bar, so the caller never reads Shape from a null style.
      return style == null || style.Shape == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Bar;
    }
  }
}
