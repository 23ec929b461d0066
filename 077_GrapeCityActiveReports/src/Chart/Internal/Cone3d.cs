/*
 * Draws a cone or truncated cone standing on the renderer's current plane as an elliptical bottom
 * cap, an elliptical top cap and a side surface between them. Bounds give the base position, the
 * full width and the height; Depth stretches the ellipses along the axis away from the plane,
 * TopRadiusFactor sets the ratio of the two radii, and SpikeDirection chooses which end is narrow.
 * DrawContent orders the parts by whether each cap faces the viewer, and GetElementFill picks each
 * part's fill.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Graphics.Shapes;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal sealed class Cone3d : SceneItem
  {
    private Line lineStyle;
    private Backdrop fillStyle;
    private RectangleF bounds;
    private float topRadiusFactor = 1f;
    private float depth = 1f;
    private SpikeDirections spikeDirection;

    public Line LineStyle
    {
      get
      {
        return lineStyle;
      }
      set
      {
        lineStyle = value;
      }
    }

    public Backdrop FillStyle
    {
      get
      {
        return fillStyle;
      }
      set
      {
        fillStyle = value;
      }
    }

    public RectangleF Bounds
    {
      get
      {
        return bounds;
      }
      set
      {
        bounds = value;
      }
    }

    public float TopRadiusFactor
    {
      get
      {
        return topRadiusFactor;
      }
      set
      {
        // The allowed range is 0 to 10 inclusive; 0 gives a pointed end with no cap.
        if (value < 0.0 || value > 10.0)
          throw new ArgumentOutOfRangeException("Cone3D.TopRadiusFactor", value, "Should be positive and less than 10");
        topRadiusFactor = value;
      }
    }

    public float Depth
    {
      get
      {
        return depth;
      }
      set
      {
        // Zero is allowed and flattens both caps to lines along the plane's X axis.
        if (value < 0.0)
          throw new ArgumentOutOfRangeException("Cone3D.Depth", value, "Should be positive");
        depth = value;
      }
    }

    public SpikeDirections SpikeDirection
    {
      get
      {
        return spikeDirection;
      }
      set
      {
        spikeDirection = value;
      }
    }

    public Cone3d(
      Line lineStyle,
      Backdrop fillStyle,
      RectangleF bounds)
    {
      this.lineStyle = lineStyle;
      this.fillStyle = fillStyle;
      this.bounds = bounds;
    }

    protected override void DrawContent(ProjectionRenderer renderer)
    {
      using (new ProjectionRenderer.StateScope(renderer))
      {
        Vector3d axisX = renderer.PlaneAxisX;
        Vector3d axisY = renderer.PlaneAxisY;
        // axisZ is the negated plane normal; both caps lie in the plane of axisX and this axis.
        Vector3d axisZ = -renderer.PlaneNormal;
        float radiusX = bounds.Width / 2f;
        float radiusZ = bounds.Width / 2f * depth;
        float height = bounds.Height;
        Vector3d planeOrigin = renderer.PlaneOrigin;
        // origin is the centre of the base: the middle of bounds horizontally, at bounds.Y
        // vertically.
        Vector3d origin = planeOrigin + axisX * (bounds.X + radiusX) + axisY * bounds.Y;
        // The wider end always gets scale 1 so the cone fills Bounds.Width: factor 0.25 gives top
        // 0.25 and bottom 1, while factor 2 gives top 1 and bottom 0.5.
        bool narrowsToTop = topRadiusFactor <= 1.0;
        float topScale = narrowsToTop ? topRadiusFactor : 1f;
        float bottomScale = narrowsToTop ? 1f : 1f / topRadiusFactor;
        // Down swaps the two scales, so the narrow end goes to the bottom.
        if (SpikeDirection == SpikeDirections.Down)
        {
          float swap = topScale;
          topScale = bottomScale;
          bottomScale = swap;
        }
        // A cap turned away is drawn in pass 0, before the side, so the side covers it; a cap
        // facing the viewer waits for pass 1, and the side always goes in pass 0. The bottom plane
        // uses -axisZ and the top uses axisZ, so their normals point opposite ways.
        int bottomPass = !renderer.IsPlaneOrientedToObserver(origin, axisX, -axisZ) ? 0 : 1;
        int topPass = !renderer.IsPlaneOrientedToObserver(origin + axisY * height, axisX, axisZ) ? 0 : 1;
        int sidePass = 0;
        var bottomRectangle = new RectangleF(-radiusX * bottomScale, -radiusZ * bottomScale, 2f * radiusX * bottomScale, 2f * radiusZ * bottomScale);
        var topRectangle = new RectangleF(-radiusX * topScale, -radiusZ * topScale, 2f * radiusX * topScale, 2f * radiusZ * topScale);
        for (int index = 0; index < 2; ++index)
        {
          // A zero scale makes that end a point, so its cap is skipped.
          if (index == bottomPass && bottomScale != 0.0)
          {
            var backdrop = GetElementFill(ConeElements.Bottom);
            backdrop.FitToRectangle(bottomRectangle);
            renderer.SetPlane(origin, axisX, -axisZ);
            // Angles 0 to 6.2831855 (2π) draw the whole ellipse.
            renderer.FillSector(lineStyle, backdrop, new PointF(0f, 0f), 0f, 0f, bottomRectangle.Width / 2f, bottomRectangle.Height / 2f, 0f, 6.2831855f, false);
          }
          if (index == topPass && topScale != 0.0)
          {
            var backdrop = GetElementFill(ConeElements.Top);
            backdrop.FitToRectangle(topRectangle);
            renderer.SetPlane(origin + axisY * height, axisX, axisZ);
            renderer.FillSector(lineStyle, backdrop, new PointF(0f, 0f), 0f, 0f, topRectangle.Width / 2f, topRectangle.Height / 2f, 0f, 6.2831855f, false);
          }
          // Zero height skips the side; the caps are still drawn.
          if (index == sidePass && height >= float.Epsilon)
          {
            var backdrop = GetElementFill(ConeElements.Side);
            backdrop.FitToRectangle(bounds);
            if (SpikeDirection == SpikeDirections.Up)
            {
              renderer.SetPlane(origin, axisX, axisZ);
              // The last argument is the far end's scale over the near end's; for Up the divisor
              // is 1 or 1/factor, and for Down it is the swapped value of the same kind, so it is
              // never zero.
              renderer.FillArc(null, backdrop, new PointF(0f, 0f), bottomRectangle, height, 0f, 6.2831855f, topScale / bottomScale);
            }
            else
            {
              // For Down the side is built from the top end: the plane starts at the top with
              // axisX reversed.
              renderer.SetPlane(origin + axisY * height, -axisX, axisZ);
              renderer.FillArc(null, backdrop, new PointF(0f, 0f), topRectangle, height, 0f, 6.2831855f, bottomScale / topScale);
            }
          }
        }
      }
    }

    public override float GetVerticalPosition()
    {
      // RectangleF.Bottom is Y plus Height.
      return bounds.Bottom;
    }

    private enum ConeElements
    {
      Top,
      Bottom,
      Side,
    }

    private Backdrop GetElementFill(Cone3d.ConeElements element)
    {
      // With a vertical gradient the caps get solid colours, Color2 on top and Color on the
      // bottom, while the side keeps the gradient; every other case returns the shared fillStyle
      // itself, which the caller then passes to FitToRectangle.
      if (fillStyle.Style == GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient)
      {
        if (element == Cone3d.ConeElements.Top && fillStyle.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical)
          return new Backdrop(fillStyle.Color2, fillStyle.Alpha);
        if (element == Cone3d.ConeElements.Bottom && fillStyle.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical)
          return new Backdrop(fillStyle.Color, fillStyle.Alpha);
      }
      return fillStyle;
    }
  }
}
