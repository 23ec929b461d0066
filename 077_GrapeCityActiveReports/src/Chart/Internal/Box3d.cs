/*
 * Draws a filled box standing on the renderer's current plane by building six faces, each an
 * origin plus two edge vectors, and mapping one shared 1000-by-1000 RectangleShape onto each face
 * that should show. Faces turned toward the observer are always drawn. Faces turned away are drawn
 * first, but only for transparent fills outside an orthogonal projection, so that they show
 * through the front faces.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal sealed class Box3d : SceneItem
  {
    /// <summary>
    /// Indices of faces in the array built in DrawContent; ApplyFaceFill uses the same numbers as
    /// literals.
    /// </summary>
    private const int TOP_PLANE_IDX = 0;
    private const int BOTTOM_PLANE_IDX = 1;
    private const int RIGHT_PLANE_IDX = 3;
    private const int LEFT_PLANE_IDX = 5;

    private RectangleF bounds;
    private Line lineStyle;
    private Backdrop fillStyle;
    private float depth;
    private float offsetZ;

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

    public float Depth
    {
      get
      {
        return depth;
      }
      set
      {
        depth = value;
      }
    }

    public float OffsetZ
    {
      get
      {
        return offsetZ;
      }
      set
      {
        offsetZ = value;
      }
    }

    public Box3d(Line lineStyle, Backdrop fillStyle, RectangleF bounds)
    {
      this.lineStyle = lineStyle;
      this.fillStyle = fillStyle;
      this.bounds = bounds;
    }

    protected override void DrawContent(ProjectionRenderer renderer)
    {
      if (fillStyle == null)
        return;
      using (new ProjectionRenderer.StateScope(renderer))
      {
        // corner is where bounds.X and bounds.Y fall on the plane, moved OffsetZ along world Z; oy
        // spans the width along the plane's X axis and ox spans the height along its Y axis.
        Vector3d corner = (renderer.PlaneOrigin + renderer.PlaneAxisX * bounds.X) + renderer.PlaneAxisY * bounds.Y + Vector3d.UnitZ * offsetZ;
        Vector3d oy = renderer.PlaneAxisX * bounds.Width;
        Vector3d ox = renderer.PlaneAxisY * bounds.Height;
        // The depth edge is perpendicular to both, scaled to length Depth and flipped for a
        // left-handed world; Width and Height must both be nonzero, or the length it is divided by
        // is zero.
        Vector3d origin = -(oy ^ ox);
        origin *= depth / origin.Length;
        if (renderer.LeftHandWorld)
          origin = -origin;
        // Face 0 is at the far height edge, 1 at bounds.Y, 2 on the plane itself, 3 at the far
        // width edge, 4 at full depth and 5 at bounds.X; the order of each face's two axes is what
        // IsPlaneOrientedToObserver is given.
        Box3d.PlaneFace[] faces = new Box3d.PlaneFace[6]{ new Box3d.PlaneFace(corner + ox, oy, origin), new Box3d.PlaneFace(corner + origin, oy, -origin), new Box3d.PlaneFace(corner, oy, ox), new Box3d.PlaneFace(corner + oy, origin, ox), new Box3d.PlaneFace(corner + oy + origin, -oy, ox), new Box3d.PlaneFace(corner + origin, -origin, ox) };
        bool hasTransparency = fillStyle.HasTransparency;
        // The shape lives in a fixed 1000-unit square and SetPlane divides each face's axes by
        // 1000, so the square lands exactly on the face: a 40-unit edge becomes 0.04 per unit, and
        // 1000 units of that give 40.
        var rectangle = new RectangleF(0, 0, 1000, 1000);
        var shape = new RectangleShape(lineStyle, fillStyle, rectangle);
        fillStyle.FitToRectangle(rectangle);
        if (hasTransparency && renderer.Projection != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Orthogonal)
        {
          for (int index = 0; index < faces.Length; ++index)
          {
            Box3d.PlaneFace face = faces[index];
            if (!renderer.IsPlaneOrientedToObserver(face.Origin, face.AxisX, face.AxisY))
            {
              renderer.SetPlane(face.Origin, face.AxisX / 1000f, face.AxisY / 1000f);
              this.ApplyFaceFill(shape, index);
              renderer.AddItem(shape);
            }
          }
        }
        for (int index = 0; index < faces.Length; ++index)
        {
          Box3d.PlaneFace face = faces[index];
          if (renderer.IsPlaneOrientedToObserver(face.Origin, face.AxisX, face.AxisY))
          {
            renderer.SetPlane(face.Origin, face.AxisX / 1000f, face.AxisY / 1000f);
            this.ApplyFaceFill(shape, index);
            renderer.AddItem(shape);
          }
        }
      }
    }

    private void ApplyFaceFill(
      RectangleShape shape,
      int faceIndex)
    {
      if (fillStyle.Style != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient)
        return;
      // Vertical gradients get solid Color on face 0 and Color2 on face 1, horizontal ones solid
      // Color on face 5 and Color2 on face 3; every other face is reset to the full gradient,
      // which is needed because the shape is shared and the previous face may have left a solid
      // fill.
      if (faceIndex == 0 && fillStyle.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical ||
          faceIndex == 5 && fillStyle.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Horizontal)
        shape.FillStyle = new Backdrop(fillStyle.Color, fillStyle.Alpha);
      else
      {
        if (faceIndex == 1 && fillStyle.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical ||
            faceIndex == 3 && fillStyle.Gradient == GrapeCity.ActiveReports.Chart.Graphics.GradientType.Horizontal)
          shape.FillStyle = new Backdrop(fillStyle.Color2, fillStyle.Alpha);
        else
          shape.FillStyle = fillStyle;
      }
    }

    private sealed class PlaneFace
    {
      public readonly Vector3d Origin;
      public readonly Vector3d AxisX;
      public readonly Vector3d AxisY;

      public PlaneFace(Vector3d origin, Vector3d axisX, Vector3d axisY)
      {
        Origin = origin;
        AxisX = axisX;
        AxisY = axisY;
      }
    }
  }
}
