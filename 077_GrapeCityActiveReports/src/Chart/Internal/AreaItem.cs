/*
 * Holds the shared state of an area-like scene item: an outline style, a fill, a width and an
 * array of points, all settable after construction. It is abstract and does not implement
 * DrawContent, so each subclass decides how these values are drawn.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal abstract class AreaItem : SceneItem
  {
    private PointF[] pointData;
    private float width;
    private Line lineStyle;
    private Backdrop fillStyle;

    public PointF[] PointData
    {
      get
      {
        return pointData;
      }
      set
      {
        pointData = value;
      }
    }

    public float Width
    {
      get
      {
        return width;
      }
      set
      {
        width = value;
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

    public AreaItem(
      Line lineStyle,
      Backdrop fillStyle,
      float width,
      PointF[] pointData)
    {
      this.lineStyle = lineStyle;
      this.fillStyle = fillStyle;
      this.width = width;
      // The array is kept by reference, not copied, so later changes to the caller's array show up
      // in PointData.
      this.pointData = pointData;
    }
  }
}
