/*
 * Shared base for the funnel renderers. Draw takes the first visible series, reserves room for its
 * widest and tallest label, places the drawing area in the axis space and calls the subclass's
 * DrawShapes inside a renderer state scope. GetSliceValues turns the series points into
 * FunnelSlice entries with a minimum-height floor and a total, which the subclasses use to size
 * their slices.
 */
using System.Collections;
using ChartAggregateFunc = GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc;
using DrawingSize = System.Drawing.SizeF;
using DrawingPointF = System.Drawing.PointF;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal abstract class FunnelLayerBase : SeriesRenderer
  {
    protected abstract void DrawShapes(ProjectionRenderer renderer, SeriesView layer, DrawingPointF center,
      float width, float height, ChartSeries2 series);

    protected FunnelLayerBase(SeriesView layer) : base(layer)
    {
    }

    public override void Draw(ProjectionRenderer device, ref RenderContext layerDrawContext)
    {
      float availableWidth = this.Layer.AxisX.WorldWidth;
      // Under a non-identical projection, the 3D renderers have their width limited to the layer
      // depth layerZScale.
      bool is3D = this is Column3DRenderer || this is FunnelSolidLayer;
      if (device.Projection != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Identical & is3D)
      {
        availableWidth = System.Math.Min(this.Layer.layerZScale, availableWidth);
      }

      float availableHeight = this.Layer.AxisY.WorldWidth;
      ChartSeries2 seriesView = null;
      // Only the first series returned is drawn, and GetFilteredSeriesColl yields at most the
      // first visible one.
      foreach (object obj in this.GetFilteredSeriesColl())
      {
        seriesView = (ChartSeries2) obj;
        break;
      }

      if (seriesView == null)
      {
        return;
      }

      DrawingSize textSize;
      this.MeasureLabels(device, seriesView, out textSize);
      // The drawing area gives up the largest label width and height to make room for labels and
      // callouts.
      DrawingSize bounds = new DrawingSize(availableWidth - textSize.Width,
        availableHeight - textSize.Height);
      // When the width is the full axis width, center.X - width / 2 is 0, so the label room lies
      // to the right; the Y start keeps half a label height free at each end.
      DrawingPointF point = new DrawingPointF(
        (this.Layer.AxisX.WorldWidth - textSize.Width) / 2f,
        textSize.Height / 2f);
      FunnelSeriesStyle style = seriesView.Style as FunnelSeriesStyle;
      // Left placement shifts the area right by the label width so the label room is on the left.
      if (style != null && style.OutsideLabelsPlacement == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement.Left)
      {
        point.X += textSize.Width;
      }

      // Inside the state scope the plane origin is moved to half the layer depth before the shapes
      // are drawn.
      using (ProjectionRenderer.StateScope _ = new ProjectionRenderer.StateScope(device))
      {
        Vector3d origin = device.PlaneOrigin;
        origin.Z = this.Layer.layerZScale * 0.5f;
        device.SetPlane(origin, device.PlaneAxisX, device.PlaneAxisY);
        this.DrawShapes(device, this.Layer, point, bounds.Width,
          bounds.Height, seriesView);
      }
    }

    /// <summary>
    /// Returns the largest label width and height over all points, counting a visible border's
    /// weight twice on width and once on height; the result is zero when the style is not a
    /// FunnelSeriesStyle.
    /// </summary>
    protected void MeasureLabels(ProjectionRenderer renderer, ChartSeries2 series, out DrawingSize size)
    {
      float maxWidth = 0.0f;
      float maxHeight = 0.0f;
      FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
      if (style != null)
      {
        int count = series.Series.Count;
        for (int index = 0; index < count; ++index)
        {
          // A point without its own marker uses the series marker.
          SeriesMarker marker = series.Point[index].Marker ?? series.Marker;
          if (marker != null && marker.Label != null)
          {
            DataLabel2 label = marker.Label;
            int weight = 0;
            if (label.BorderLine != null && label.BorderLine.Style != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None)
            {
              weight = label.BorderLine.Weight;
            }

            TextLabel textPrimitive = new TextLabel(new TextStyle
              {
                Font = label.Font.SysFont
              }, DrawingPointF.Empty,
              this.Layer.GetLabelText(series, index, label.Format));
            System.Drawing.RectangleF boundingRectangle =
              GeometryHelper.GetBoundingRectangle(
                renderer.TransformLabel(textPrimitive, false));
            maxWidth =
              System.Math.Max(maxWidth, boundingRectangle.Width + weight * 2);
            maxHeight =
              System.Math.Max(maxHeight, boundingRectangle.Height + weight);
          }
        }
      }

      size = new DrawingSize(maxWidth, maxHeight);
    }

    /// <summary>
    /// Builds slices for non-empty points, each keeping its original point index, and floors each
    /// value at MinPointHeight percent of the positive sum; total receives the sum of the floored
    /// values.
    /// </summary>
    protected FunnelLayerBase.FunnelSlice[] GetSliceValues(ChartSeries2 series, out double total)
    {
      int count = series.Series.Count;
      double sum = series.Series.CalcAggValue(ChartAggregateFunc.PosSum);
      ArrayList slices = new ArrayList(count);
      FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
      double minValue = 0.0;
      if (style != null)
      {
        // For example, a positive sum of 200 and MinPointHeight 5 give a floor of 10, so a value
        // of 3 becomes 10 and adds 10 to total.
        minValue = sum * style.MinPointHeight / 100.0;
      }

      total = 0.0;
      for (int index = 0; index < count; ++index)
      {
        if (!series.Series.IsEmpty(index))
        {
          double value = System.Math.Max(minValue, series.Series[index]);
          slices.Add(new FunnelLayerBase.FunnelSlice(index, value));
          total += value;
        }
      }

      return (FunnelLayerBase.FunnelSlice[]) slices.ToArray(typeof (FunnelLayerBase.FunnelSlice));
    }

    public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
    {
      return this.BuildLegendItems(seriesView, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Bar);
    }

    /// <summary>
    /// Yields at most one series, the first visible one.
    /// </summary>
    public override IEnumerable GetFilteredSeriesColl()
    {
      ArrayList arrayList = new ArrayList();
      foreach (ChartSeries2 seriesView in this.Layer.SeriesViews)
      {
        if (seriesView.Visible)
        {
          arrayList.Add(seriesView);
          break;
        }
      }

      return arrayList;
    }

    /// <summary>
    /// Count maps to 1 and Value to 0; other index kinds return -1.
    /// </summary>
    public override int SeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes idx)
    {
      int num = -1;
      switch (idx)
      {
        case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count:
          num = 1;
          break;
        case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value:
          num = 0;
          break;
      }

      return num;
    }

    /// <summary>
    /// One drawable point. Index is its position in the series, which can differ from its position
    /// among the slices because empty points are skipped.
    /// </summary>
    internal struct FunnelSlice
    {
      public int Index;
      public double Value;

      public FunnelSlice(int index, double value)
      {
        this.Index = index;
        this.Value = value;
      }

      public bool IsZero
      {
        // True for zero and negative values, which the layouts draw as minimal slices.
        get { return this.Value <= double.Epsilon; }
      }
    }
  }
}
