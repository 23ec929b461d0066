/*
 * Draws the funnel as 3D solids, reusing the BarFunnelLayer layouts but turning each slice into a
 * pyramid, cone, straight solid or necked funnel depending on where it lies relative to the neck.
 * Each solid sets up its own plane at the slice's wide end when drawn. OrderShapes sorts the
 * solids by their Y distance from the observer so that farther ones come first.
 */
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GraphicsBackdrop = GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
using GraphicsLine = GrapeCity.ActiveReports.Chart.Graphics.Line;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal sealed class FunnelSolidLayer : BarFunnelLayer
  {
    /// <summary>
    /// Lower limit on the neck width passed to the solids, so neck shapes never get zero width.
    /// </summary>
    private const float MinNeckWidth = 0.1f;

    public FunnelSolidLayer(SeriesView layer) : base(layer)
    {
    }

    /// <summary>
    /// Returns a solid for the slice in place of a flat polygon, with the same point fill and
    /// border.
    /// </summary>
    protected override SceneItem CreateShape(RectangleF bounds, float topFactor, float bottomFactor, int pointIndex,
      ChartSeries2 series)
    {
      FunnelSolidShape shape = new FunnelSolidShape(bounds, topFactor, bottomFactor, this, pointIndex, series);
      if (shape != null)
      {
        shape.FillStyle = series.GetPointFillStyle(pointIndex, bounds, false);
        shape.LineStyle = series.GetPointBorderStyle(pointIndex);
      }

      return shape;
    }

    protected override void OrderShapes(ArrayList shapes, ProjectionRenderer renderer)
    {
      // DepthComparer puts solids farther from the observer in Y first.
      shapes.Sort(new FunnelSolidShape.DepthComparer(renderer));
    }

    /// <summary>
    /// One 3D slice: it chooses a solid from the slice's position relative to the neck and draws it
    /// from the slice's wider edge.
    /// </summary>
    private class FunnelSolidShape : SceneItem
    {
      private const int VERTEX_COUNT = 4;
      private const float DEFAULT_DEPTH = 1f;
      private PointF center;
      private RectangleF bounds;
      private float topFactor;
      private float bottomFactor;
      private FunnelSolidLayer funnel;
      /// <summary>
      /// A square base gives pyramids and other base styles give cones; the value comes from the
      /// series' FunnelSeriesStyle when there is one.
      /// </summary>
      private BaseStyle baseStyle = BaseStyle.SquareBase;
      private float rotationAngle = 0f;
      private GraphicsLine lineStyle = null;
      private GraphicsBackdrop fillStyle = null;

      public FunnelSolidShape(RectangleF bounds, float topFactor, float bottomFactor, FunnelSolidLayer funnel,
        int itemIndex, ChartSeries2 series) : base(itemIndex, series.ControlMouseHandler)
      {
        this.bounds = bounds;
        this.topFactor = topFactor;
        this.bottomFactor = bottomFactor;
        this.funnel = funnel;
        // Center is fixed at construction, and DepthComparer sorts on it.
        center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
        FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
        if (style != null)
        {
          baseStyle = style.BaseStyle;
          rotationAngle = style.RotationAngle;
        }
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

      public PointF Center
      {
        get { return center; }
      }

      protected override void DrawContent(ProjectionRenderer renderer)
      {
        // Edge widths in drawing units; a slice whose two edges are both under 1 unit is not
        // drawn.
        float topWidth = topFactor * bounds.Width;
        float bottomWidth = bottomFactor * bounds.Width;
        if (topWidth < 1f && bottomWidth < 1f)
        {
          return;
        }

        float neckY = funnel.NeckHeightFactor;
        float neckW = System.Math.Max(funnel.NeckWidthFactor, MinNeckWidth);
        // The wider edge becomes the base, so the shape counts as inverted when the edge at
        // bounds.Y + Height is at least as wide as the one at bounds.Y. In the vertical layout
        // topFactor is 1 and bottomFactor is below 1: with 1 and 0.5 the shape is inverted, its
        // base is bounds.Width and radiusFactor is 0.5.
        bool inverted = !(topWidth / bottomWidth < 1f);
        Vector3d origin = renderer.PlaneOrigin;
        Vector3d axisX = renderer.PlaneAxisX;
        Vector3d axisY = renderer.PlaneAxisY;
        RectangleF shapeBounds;
        float radiusFactor;
        if (!inverted)
        {
          // shapeBounds is centred on the local origin with the base width, radiusFactor is the
          // narrow edge over the wide one, and the origin moves to the centre of the base edge.
          shapeBounds = new RectangleF(-bottomWidth / 2f, 0f, bottomWidth, bounds.Height);
          radiusFactor = topWidth / bottomWidth;
          origin += axisX * (bounds.X + bounds.Width / 2f) + axisY * bounds.Y;
        }
        else
        {
          shapeBounds = new RectangleF(-topWidth / 2f, 0f, topWidth, bounds.Height);
          radiusFactor = bottomWidth / topWidth;
          origin += axisX * (bounds.X + bounds.Width / 2f) + axisY * (bounds.Y + bounds.Height);
        }

        SceneItem shape;
        // The neck ends inside this slice, so a necked solid is built with the neck length
        // measured from bounds.Y.
        if (bounds.Y < neckY && neckY < bounds.Y + bounds.Height)
        {
          shape = CreateNeckShape(shapeBounds, neckW, neckY - bounds.Y);
        }
        else if (neckY <= bounds.Y)
        {
          // Slice wholly past the neck: a tapered solid.
          shape = CreateConeShape(shapeBounds, radiusFactor);
        }
        else
        {
          // Slice wholly inside the neck: a straight solid of base width.
          shape = CreateBottomShape(shapeBounds, neckW);
        }

        using (ProjectionRenderer.StateScope _ = new ProjectionRenderer.StateScope(renderer))
        {
          if (!inverted)
          {
            renderer.SetPlane(origin, axisX, axisY);
          }
          else
          {
            // When inverted, the origin sits at bounds.Y + Height and both axes are negated, so
            // the solid grows from there back toward bounds.Y.
            renderer.SetPlane(origin, -axisX, -axisY);
          }

          renderer.AddItem(shape);
        }
      }

      /// <summary>
      /// Tapered solid: a four-vertex pyramid with the series rotation for square bases, otherwise
      /// a cone, with the top set to radiusFactor times the base.
      /// </summary>
      protected SceneItem CreateConeShape(RectangleF shapeBounds, float radiusFactor)
      {
        SceneItem shape;
        if (baseStyle == BaseStyle.SquareBase)
        {
          shape = new Pyramid3D2(LineStyle, FillStyle, shapeBounds)
          {
            TopRadiusFactor = radiusFactor, RotationAngle = rotationAngle, VertexCount = 4, Depth = 1f
          };
        }
        else
        {
          shape = new Cone3d(LineStyle, FillStyle, shapeBounds) {TopRadiusFactor = radiusFactor, Depth = 1f};
        }

        return shape;
      }

      /// <summary>
      /// Straight solid whose top equals its base (TopRadiusFactor 1).
      /// </summary>
      protected SceneItem CreateBottomShape(RectangleF shapeBounds, float neckWidth)
      {
        SceneItem shape;
        if (baseStyle == BaseStyle.SquareBase)
        {
          shape = new Pyramid3D2(LineStyle, FillStyle, shapeBounds)
          {
            TopRadiusFactor = 1f, RotationAngle = rotationAngle, VertexCount = 4, Depth = 1f
          };
        }
        else
        {
          shape = new Cone3d(LineStyle, FillStyle, shapeBounds) {TopRadiusFactor = 1f, Depth = 1f};
        }

        return shape;
      }

      /// <summary>
      /// Square bases get one pyramid tapering from the base width to the neck width. Other bases
      /// get a FunnelNeck, or null when the neck width or height is not positive.
      /// </summary>
      protected SceneItem CreateNeckShape(RectangleF shapeBounds, float neckWidth, float neckHeight)
      {
        SceneItem shape;
        if (baseStyle == BaseStyle.SquareBase)
        {
          shape = new Pyramid3D2(LineStyle, FillStyle, shapeBounds)
          {
            TopRadiusFactor = neckWidth / shapeBounds.Width,
            RotationAngle = rotationAngle,
            VertexCount = 4,
            Depth = 1f
          };
        }
        else if (neckWidth > 0f && neckHeight > 0f)
        {
          shape = new FunnelNeck(LineStyle, FillStyle, shapeBounds, neckWidth, neckHeight);
        }
        else
        {
          shape = null;
        }

        return shape;
      }

      /// <summary>
      /// Sorts solids by descending Y distance between their Center and the observer point.
      /// </summary>
      internal sealed class DepthComparer : IComparer
      {
        private Vector3d observerPoint;

        public DepthComparer(ProjectionRenderer device)
        {
          observerPoint = device.GetObserverPoint();
        }

        public int Compare(object x, object y)
        {
          if (x == y)
          {
            return 0;
          }

          FunnelSolidShape d1 = (FunnelSolidShape) x;
          FunnelSolidShape d2 = (FunnelSolidShape) y;
          double f1 = System.Math.Abs(observerPoint.Y - d1.Center.Y);
          // Positive when y is farther than x: with observer Y 0 and centres 10 for x and 50 for
          // y, Sign(50 - 10) = 1 places y before x.
          return System.Math.Sign(System.Math.Abs(observerPoint.Y - d2.Center.Y) - f1);
        }
      }
    }

    /// <summary>
    /// Round necked solid: a frustum over the first height - neckHeight of its plane and a nearly
    /// straight neck over the rest, with disks closing both ends.
    /// </summary>
    private class FunnelNeck : SceneItem
    {
      private RectangleF bounds;
      private float neckWidth;
      private float neckHeight;
      private GraphicsLine lineStyle = null;
      private GraphicsBackdrop fillStyle = null;

      public FunnelNeck(GraphicsLine lineStyle, GraphicsBackdrop fillStyle, RectangleF bounds, float neckWidth,
        float neckHeight)
      {
        // Rejects a neck that is not positive, or that is wider or taller than the bounds by more
        // than 0.001.
        if (neckWidth <= 0f || neckWidth - bounds.Width > 0.001f)
        {
          throw new System.ArgumentException(
            "Neck.ctor: neckWidth must be in a valid range!");
        }

        if (neckHeight <= 0f || neckHeight - bounds.Height > 0.001f)
        {
          throw new System.ArgumentException(
            "Neck.ctor: neckHeight must be in a valid range!");
        }

        this.lineStyle = lineStyle;
        this.fillStyle = fillStyle;
        this.bounds = bounds;
        this.neckWidth = neckWidth;
        this.neckHeight = neckHeight;
      }

      protected override void DrawContent(ProjectionRenderer renderer)
      {
        using (ProjectionRenderer.StateScope _ = new ProjectionRenderer.StateScope(renderer))
        {
          Vector3d axisX = renderer.PlaneAxisX;
          Vector3d axisY = renderer.PlaneAxisY;
          Vector3d normal = -renderer.PlaneNormal;
          RectangleF neckRect = new RectangleF(-neckWidth / 2f, -neckWidth / 2f, neckWidth, neckWidth);
          RectangleF outerRect = new RectangleF(-bounds.Width / 2f, -bounds.Width / 2f,
            bounds.Width, bounds.Width);
          float ratio = neckWidth / bounds.Width;
          float height = bounds.Height;
          Vector3d origin = renderer.PlaneOrigin;
          origin += axisX * (bounds.X + bounds.Width / 2f);
          origin += axisY * bounds.Y;
          // Parts are drawn over four steps: an end disk facing the observer is drawn last (step
          // 3), otherwise first (step 0).
          int bottomStep = renderer.IsPlaneOrientedToObserver(origin, axisX, -normal) ? 3 : 0;
          int topStep = renderer.IsPlaneOrientedToObserver(origin + axisY * height, axisX, normal) ? 3 : 0;
          bool neckFacing = renderer.IsPlaneOrientedToObserver(origin + axisY * (height - neckHeight), axisX, normal);
          // If the plane where the neck starts faces the observer, the frustum goes at step 1 and
          // the neck at step 2; otherwise the order is swapped.
          int coneStep = neckFacing ? 1 : 2;
          int neckStep = neckFacing ? 2 : 1;
          for (int step = 0; step < 4; step++)
          {
            if (step == bottomStep)
            {
              renderer.SetPlane(origin, axisX, -normal);
              // Base disk of the outer radius, swept through a full circle of 6.2831855 radians.
              renderer.FillSector(lineStyle, fillStyle, new PointF(0f, 0f), 0f, 0f, outerRect.Width / 2f,
                outerRect.Width / 2f, 0f, 6.2831855f, false);
            }

            // Disk closing the neck end, skipped unless the neck is over 1 unit wide.
            if (step == topStep && neckWidth > 1f)
            {
              renderer.SetPlane(origin + axisY * height, axisX, normal);
              renderer.FillSector(lineStyle, fillStyle, new PointF(0f, 0f), 0f, 0f, neckWidth / 2f, neckWidth / 2f, 0f,
                6.2831855f, false);
            }

            if (step == coneStep)
            {
              renderer.SetPlane(origin, axisX, normal);
              // Frustum side over height - neckHeight, given ratio = neck width / outer width; for
              // example 20 and 100 give 0.2.
              renderer.FillArc(null, fillStyle, new PointF(0f, 0f), outerRect, height - neckHeight, 0f, 6.2831855f, ratio);
            }

            if (step == neckStep && neckHeight > 1f && neckRect.Width > 1f && neckRect.Height > 1f)
            {
              renderer.SetPlane(origin + axisY * (height - neckHeight), axisX, normal);
              // Neck side from the neck start over neckHeight with ratio 0.990, skipped unless the
              // neck is over 1 unit long and wide.
              renderer.FillArc(null, fillStyle, new PointF(0f, 0f), neckRect, neckHeight, 0f, 6.2831855f, 0.990f);
            }
          }
        }
      }
    }
  }
}
