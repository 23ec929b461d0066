/*
 * Category axis where each data point is one integer index: labels come from a label provider or
 * fall back to a default format of the index plus one, and each point takes one cell centred on
 * its world position. The cell width is computed once, cached, and cleared by Prepare so each
 * layout starts fresh.
 */
using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  internal sealed class CategoryAxis :
    ActiveReports.Core.Rendering.Tablix2.AxisBase2
  {
    private float m_cellWidth = float.NaN;

    public CategoryAxis(GrapeCity.ActiveReports.Core.Rendering.Tablix2.FontedChartElement parent,
      GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection axisDirection) :
      base(parent, axisDirection)
    {
    }

    protected override string FormatLabel(int index, double value)
    {
      string rv = string.Empty;
      // Indexes past Max get an empty label.
      if (index <= Max)
      {
        if (this.LabelProvider != null)
          rv = LabelProvider.GetLabel((int) value, 0);

        // The default is used when there is no provider or it returns an empty label; the value is
        // passed plus one, so value 0 is formatted as 1.
        if (rv.Length == 0)
          rv = string.Format(
            System.Globalization.CultureInfo.InvariantCulture, DEF_LABEL_FORMAT, (int) value + 1);
      }
      return rv;
    }

    public override void Prepare(GrapeCity.ActiveReports.Core.Rendering.Tablix2.LayoutDevice device)
    {
      base.Prepare(device);
      m_cellWidth = float.NaN;
    }

    public override void GetPointsRange(
      out int startPointIndex, out int pointCount)
    {
      // A negative Min is clamped to 0; with Min -1 and Max 4 the range starts at 0 and holds 5
      // points.
      startPointIndex = (int) System.Math.Max(Min, 0);
      pointCount = (int) Max - startPointIndex + 1;
    }

    public override float CellWidth
    {
      get
      {
        // NaN marks the cache as empty; it is filled from bbyv on first read after Prepare.
        if (float.IsNaN(m_cellWidth))
          m_cellWidth = (float) bbyv;
        return m_cellWidth;
      }
    }

    public override void GetPointBounds(int pointIndex,
      out float startX, out float endX)
    {
      int firstIndex, pointCount;
      this.GetPointsRange(out firstIndex, out pointCount);
      // Points outside the range get a zero-width span at 0.
      if (firstIndex <= pointIndex && ((pointIndex - firstIndex) < pointCount))
      {
        startX = this.ToWorldFromValue(pointIndex) - this.CellWidth/2;
        endX = startX + this.CellWidth;
        return;
      }
      else
      {
        startX = endX = 0;
      }
    }
  }
}
