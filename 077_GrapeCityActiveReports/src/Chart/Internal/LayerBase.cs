/*
 * Base renderer for chart types that draw one shape per data point from the first visible series
 * of the layer. DrawLayer checks that the series view holds enough value series and calls
 * Initialize. It then calls PositionPoint once for each non-empty point in the X axis range,
 * passing the horizontal centre of that point's slot, and finally calls Reset. Subclasses supply
 * these three steps. SeriesIndexA maps value indexes one to one onto the series.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Chart.Internal {
  internal abstract class LayerBase : ChartSeriesRenderer {
    protected LayerBase(SeriesView view) : base(view) {
    }

    /// <summary>
    /// Stops at the first visible series, so the result holds at most one item, or none when all
    /// are hidden.
    /// </summary>
    public override IEnumerable GetFilteredSeriesColl() {
      ArrayList list = new ArrayList();
      foreach (ChartSeries2 item in Layer.SeriesViews) {
        if (item.Visible) {
          list.Add(item);
          break;
        }
      }
      return list;
    }

    protected sealed override void DrawLayer(ProjectionRenderer device, ref RenderContext context) {
      ChartSeries2 seriesView = null;
      foreach (ChartSeries2 series in GetFilteredSeriesColl()) {
        seriesView = series;
        break;
      }

      if (seriesView == null) {
        return;
      }

      PointF[] arrayOfPoints = new PointF[seriesView.Series.Count];

      // Too few series for this chart type raises an error instead of producing a partial drawing;
      // the message reports the required count.
      if (seriesView.SeriesSet.Count <
          SeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count)) {
        throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                           "You should specify at least {0} series in the series view for this chart type",
                                                           SeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes
                                                                                      .Count)));
      }

      Initialize(device, seriesView);
      AggregatableSeriesData serSetmy = seriesView.Series;
      Layer.AxisX.GetPointsRange(out var index, out var pointCount);
      // Walks the pointCount points of the axis range starting at index; arrayOfPoints is filled only
      // for non-empty points.
      for (int i = 0; i < pointCount; i++) {
        if (!serSetmy.IsEmpty(index)) {
          // Each point is positioned inside a mouse-handler scope bound to its index, which is
          // disposed before the next point.
          using (var streamRow = new ChartUtilities.MouseHandlerScope(seriesView.ControlMouseHandler, device, index)) {
            Layer.AxisX.GetPointBounds(index, out var startX, out var endX);
            // The point sits midway between its slot bounds; for startX 10 and endX 30, centerX is
            // 20.
            float centerX = (float)((startX + endX) / 2.0);
            PositionPoint(device, centerX, index, out arrayOfPoints[i]);
          }
        }

        index++;
      }

      Reset(device, seriesView);
    }

    protected abstract void Initialize(ProjectionRenderer device, ChartSeries2 seriesView);

    protected abstract void Reset(ProjectionRenderer device, ChartSeries2 seriesView);

    protected abstract void PositionPoint(ProjectionRenderer device, float x, int pointIndex, out PointF point);

    public override int[] SeriesIndexA(SeriesIndexes idx) {
      int count = SeriesIndex(SeriesIndexes.Count);

      // Value and YValue indexes map straight to series positions; a count of 4 yields 0, 1, 2, 3.
      // Other kinds use the base mapping.
      if (idx == SeriesIndexes.Value || idx == SeriesIndexes.YValue) {
        int[] result = new int[count];
        for (int i = 0; i < count; i++) {
          result[i] = i;
        }

        return result;
      } else {
        return base.SeriesIndexA(idx);
      }
    }
  }
}
