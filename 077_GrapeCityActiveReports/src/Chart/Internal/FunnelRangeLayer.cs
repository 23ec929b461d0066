/*
 * Draws each point as a floating bar between two values, taking the low end from the first data
 * set and the high end from the second. GetBarBounds maps both values to world Y within the
 * point's X slot, and BuildShape turns those bounds into a rectangle with the point's fill and
 * border.
 */
using System;
using System.Drawing;
using GraphicsBackdrop = GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
using ChartLine = GrapeCity.ActiveReports.Chart.Graphics.Line;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal class FunnelRangeLayer : BarSeriesViewBase
  {
    public FunnelRangeLayer(SeriesView layer) : base(layer)
    {
    }

    /// <summary>
    /// There are two data sets per series, low and high; Value and YValue both map to index 0 and
    /// other kinds to -1.
    /// </summary>
    public override int SeriesIndex(
      GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes idx)
    {
      int num =
        -1;
      switch (idx)
      {
        case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count:
          num = 2;
          break;
        case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value:
        case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue:
          num = 0;
          break;
      }

      return num;
    }

    /// <summary>
    /// For Value and YValue this returns one index per data set, here {0, 1}; other kinds go to the
    /// base.
    /// </summary>
    public override int[] SeriesIndexA(
      GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes idx)
    {
      int num =
        this.SeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count);
      if (idx == GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value ||
          idx == GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue)
      {
        int[] numArray = new int[num];
        for (int index = 0; index < num; ++index)
        {
          numArray[index] = index;
        }

        return numArray;
      }

      return base.SeriesIndexA(idx);
    }

    protected override bool GetBarBounds(ChartSeries2 series, int seriesIndex, int pointIndex,
      ref RectangleF bounds, ref PointF center)
    {
      AggregatableSeriesData lowData =
        series.SeriesSet[0];
      AggregatableSeriesData highData = series.SeriesSet[1];
      float lowY = this.Layer.AxisY.ToWorldFromValue(lowData[pointIndex]);
      float highY = this.Layer.AxisY.ToWorldFromValue(highData[pointIndex]);
      // The swap keeps the rectangle height non-negative whichever data set holds the larger
      // value.
      if (lowY > highY)
      {
        float swap = lowY;
        lowY = highY;
        highY = swap;
      }

      float left, right;
      this.Layer.AxisX.GetPointBounds(pointIndex, out left, out right);
      // Bars of several series sit side by side in a point's slot, each offset from the slot's
      // left edge by BarWidth per series index plus GroupOffset.
      bounds = new RectangleF(left + this.BarWidth * (float) seriesIndex + this.GroupOffset, lowY,
        this.BarWidth, highY - lowY);
      center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
      // Returns false when the bar is under 4 units high or wide, though the bounds are still
      // filled in.
      return !(Math.Abs(bounds.Height) < 4f || this.BarWidth < 4f);
    }

    protected override void BuildShape(ChartSeries2 series, int seriesIndex, int pointIndex,
      out SceneItem shape,
      out PointF labelPoint, MarkerLayer markers)
    {
      LineStyle2 style =
        series.Point[pointIndex].SeriesStyle as LineStyle2;
      RectangleF bounds = RectangleF.Empty;
      PointF center = PointF.Empty;
      this.GetBarBounds(series, seriesIndex, pointIndex, ref bounds, ref center);
      // Bars under 4 units high or wide get no border line.
      bool tooSmall = Math.Abs(bounds.Height) < 4f || this.BarWidth < 4f;
      bool hasBorder = style != null && style.BorderLine != null &&
                   style.BorderLine.Weight > 0;
      ChartLine line = !tooSmall & hasBorder ? style.BorderLine : null;
      GraphicsBackdrop backdrop = null;
      // Fill is applied only when the point style has a backdrop and the bar has positive height;
      // the backdrop is cloned before being inverted in Y and fitted to these bounds.
      if (style != null && style.Backdrop != null && bounds.Height > 0f)
      {
        backdrop = style.Backdrop.GraphicsBackdrop.Clone() as GraphicsBackdrop;
        backdrop.IsInvertedY = true;
        backdrop.FitToRectangle(bounds);
      }

      // A point with neither fill nor border gets no shape and an empty label point.
      if (backdrop != null || line != null)
      {
        shape = new RectangleShape(line, backdrop, bounds);
        labelPoint = center;
      }
      else
      {
        shape = null;
        labelPoint = PointF.Empty;
      }
    }
  }
}
