/*
 * Scene item that draws its points as a smooth curve, passing the line style, tension and points
 * straight to ProjectionRenderer.DrawCurve.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal sealed class SplineItem : SceneItem
  {
    private Line lineStyle;
    private PointF[] points;
    /// <summary>
    /// Starts at the same value as DEF_TENSION.
    /// </summary>
    private float tension = 0.5f;
    public const float DEF_TENSION = 0.5f;

    public SplineItem() { }

    public SplineItem(Line lineStyle, PointF[] pointData)
    {
      this.lineStyle = lineStyle;
      points = pointData;
    }

    public PointF[] Points
    {
      get
      {
        return points;
      }
      set
      {
        points = value;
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

    public float Tension
    {
      get
      {
        return tension;
      }
      set
      {
        tension = value;
      }
    }

    protected override void DrawContent(ProjectionRenderer renderer)
    {
      // A curve needs at least two points, so null, empty and single-point arrays draw nothing.
      if (points == null || points.Length <= 1)
        return;
      renderer.DrawCurve(LineStyle, Tension, points);
    }
  }
}
