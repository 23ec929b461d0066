/*
 * Fits a sunburst into a rectangle by searching for the largest radius whose laid-out visible arcs
 * still fit. _layout estimates an upper radius from the bare ring outline, then findRadius
 * binary-searches between zero and that bound. Each probe runs the layout over the point view tree
 * and unions the arc bounds that collectBounds gathers. The center is then shifted so the measured
 * extent sits in the rectangle, and a final layout pass applies the result.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using System.Collections.Generic;
  using GrapeCity.DataVisualization.TypeScript;

  public class _DefaultSunburstPlotViewLayout : ISunburstPlotViewLayout
  {
    /// <summary>
    /// Bounds an annular sector by sampling its outer and inner edges in one-degree steps; here
    /// innerRadius is an absolute length. For example, a quarter sweep gives about 91 angles and
    /// twice as many points. A sweep of zero or less samples only the end angle.
    /// </summary>
    private IRectangle getArcBounds(IPoint center, double radius, double startAngle, double sweep, double innerRadius)
    {
      var points = new List<IPoint>();
      var endAngle = _Utility._toFixed(startAngle + sweep, 16, true);
      var angles = new List<double>();
      var angle = startAngle;
      while (angle < endAngle)
      {
        angles.push(_Utility._toFixed(angle, 16, true));
        angle += Math.PI / 180;
      }

      // The end angle is added so the last partial step is still covered.
      angles.push(endAngle);

      foreach (var current in angles)
      {
        var cos = Math.cos(current);
        var sin = Math.sin(current);
        var outer = center.clone();
        outer.x += (radius * cos);
        outer.y += (radius * sin);
        points.push(outer);
        var inner = center.clone();
        inner.x += (innerRadius * cos);
        inner.y += (innerRadius * sin);
        points.push(inner);
      }

      // NaN marks "no point yet", so the first point seeds all four extremes.
      var minX = double.NaN;
      var minY = double.NaN;
      var maxX = double.NaN;
      var maxY = double.NaN;
      foreach (var point in points)
      {
        minX = Functions.isNaN(minX) ? point.x : Math.min(point.x, minX);
        maxX = Functions.isNaN(maxX) ? point.x : Math.max(point.x, maxX);
        minY = Functions.isNaN(minY) ? point.y : Math.min(point.y, minY);
        maxY = Functions.isNaN(maxY) ? point.y : Math.max(point.y, maxY);
      }

      return new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// Depth-first; a hidden child is skipped together with its whole subtree.
    /// </summary>
    private void collectBounds(IHierarchicalPointView pointView, List<IRectangle> bounds)
    {
      if (pointView == null)
        return;
      using (var it = pointView._children.GetEnumerator())
      {
        while (it.MoveNext())
        {
          var child = it.Current;
          var sunburstPointView = child as ISunburstPointView;
          if (!sunburstPointView._isVisible())
            continue;
          var rect = this.getArcBounds(sunburstPointView._getCenter(), sunburstPointView._getRadius(), sunburstPointView._getStartAngle(), sunburstPointView._getSweep(), sunburstPointView._getInnerRadius());
          bounds.push(rect);
          this.collectBounds(child, bounds);
        }
      }
    }

    private IRectangle measureLayout(IRender render, IRectangle rectangle, IRenderContext context, IPoint center, double radius, IHierarchicalPointView rootPointView, double startAngle, double sweep, double innerRadius, double? offset)
    {
      var layout = new SunburstLayout();
      // Here innerRadius is a fraction of the radius and is scaled to a length before layout.
      layout.covert(rootPointView, center.x, center.y, startAngle, sweep, innerRadius * radius, radius, offset, render);
      var bounds = new List<IRectangle>();
      this.collectBounds(rootPointView, bounds);
      IRectangle result = null;
      using (var it = bounds.GetEnumerator())
      {
        while (it.MoveNext())
        {
          var current = it.Current;

          if (result != null) 
          {
            result = _RectangleUtility._unionOfRectangles(result, current.clone());
          }
          else 
          {
            result = current.clone();
          }
        }
      }

      // With no visible arcs, the available rectangle is used instead.
      if (result == null)
        result = rectangle.clone();

      return result;
    }

    /// <summary>
    /// Halves [minRadius, maxRadius] with 0.1 margins. Bounds that are too wide or too tall lower
    /// the upper end, and bounds strictly smaller in both dimensions raise the lower end. Otherwise
    /// a dimension matches exactly and the search stops. For example, a range of 0 to 150 probes 75
    /// first. Returns the last probed radius and its bounds; bounds stays null if the range is
    /// empty.
    /// </summary>
    private List<object> findRadius(IRender render, IRectangle rectangle, IRenderContext context, IPoint center, double minRadius, double maxRadius, IHierarchicalPointView rootPointView, double startAngle, double sweep, double innerRadius, double? offset)
    {
      var radius = minRadius;
      IRectangle bounds = null;
      var low = minRadius;
      var high = maxRadius;
      while (low <= high)
      {
        radius = (((high - low) / 2) + low);
        bounds = this.measureLayout(render, rectangle, context, center, radius, rootPointView, startAngle, sweep, innerRadius, offset);
        if ((bounds.width > rectangle.width) || (bounds.height > rectangle.height))
          high = (radius - 0.1);
        else if ((bounds.width < rectangle.width) && (bounds.height < rectangle.height))
          low = (radius + 0.1);
        else
          break;
      }

      return new List<object> { (object)radius, (object)bounds };
    }

    private IPoint adjustCenter(IPoint point, double left, double right, double top, double bottom)
    {
      // Moves the center by half the summed edge offsets; for example, left 10 and right -2 move x
      // left by 4.
      if (left > Math.abs(right))
        point.x -= (Math.abs((left + right)) * 0.5);

      else
        point.x += (Math.abs((left + right)) * 0.5);

      if (top > Math.abs(bottom))
        point.y -= (Math.abs((top + bottom)) * 0.5);

      else
        point.y += (Math.abs((top + bottom)) * 0.5);

      return point;
    }

    public void _layout(IRender render, IRectangle rectangle, IRenderContext context, IHierarchicalPointView rootPointView, double startAngle, double sweep, double innerRadius, double? offset)
    {
      IPoint center = new Point((rectangle.left + (rectangle.width / 2)), (rectangle.top + (rectangle.height / 2)));
      // Probe radius used only to measure the ring's proportions.
      double radius = 1000;
      var bounds = rectangle.clone();
      var arcBounds = this.getArcBounds(center, radius, startAngle, sweep, innerRadius * radius);
      // Scales the probe to the largest radius at which the bare ring fits; for example, a 400x300
      // rectangle and 2000x2000 full-circle bounds give min(0.2, 0.15) * 1000 = 150.
      var maxRadius = (Math.min((bounds.width / arcBounds.width), (bounds.height / arcBounds.height)) * radius);
      double minRadius = 0;
      var result = this.findRadius(render, bounds, context, center, minRadius, maxRadius, rootPointView, startAngle, sweep, innerRadius, offset);
      radius = (double)result[0];
      IRectangle fitted = (IRectangle)result[1];
      if (fitted != null)
      {
        center = new Point((center.x - fitted.left), (center.y - fitted.top));
        var measured = this.measureLayout(render, bounds, context, center, radius, rootPointView, startAngle, sweep, innerRadius, offset);
        if (measured != null)
        {
          var left = measured.left - bounds.left;
          var right = measured.right - bounds.right;
          var top = measured.top - bounds.top;
          var bottom = measured.bottom - bounds.bottom;
          center = this.adjustCenter(center, left, right, top, bottom);
        }
      }

      // Runs the layout once more because the last measurement may have used a different center.
      var layout = new SunburstLayout();
      layout.covert(rootPointView, center.x, center.y, startAngle, sweep, innerRadius * radius, radius, offset, render);
    }
  }
}
