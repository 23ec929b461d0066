/*
 * Converts report item positions and sizes into integer twip rectangles for layout. A line may
 * have a negative width or height, meaning it runs left or up from its Left/Top, so for lines the
 * location is moved to the smaller corner and sizes take absolute values.
 */
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  static class LayoutExtensions
  {
    public static int ToLayoutUnits(this GrapeCity.ActiveReports.PageReportModel.Length length)
    {
      // The twip value is truncated toward zero, not rounded.
      return (int)(length.ToTwips());
    }
    public static Rect<int> GetBounds(this IReportItem item)
    {
      // A null item gives an empty rectangle instead of failing.
      if (item == null)
        return Rect<int>.Empty;
      return new Rect<int>(item.Location(), item.Size());
    }

    public static Point<int> Location(this IReportItem item)
    {
      var left = item.Left.ToLayoutUnits();
      var top = item.Top.ToLayoutUnits();
      // For example, a line with Left 100 and Width -40 starts at 60; Size then reports a width of
      // 40.
      if (item is ILine)
      {
        var width = item.Width.ToLayoutUnits();
        if (width < 0)
          left += width;
        var height = item.Height.ToLayoutUnits();
        if (height < 0)
          top += height;
      }
      return new Point<int>(left, top);
    }

    public static Size<int> Size(this IReportItem item)
    {
      var width = Math.Abs(item.Width.ToLayoutUnits());
      var height = Math.Abs(item.Height.ToLayoutUnits());
      return new Size<int>(width, height);
    }
  }
}
