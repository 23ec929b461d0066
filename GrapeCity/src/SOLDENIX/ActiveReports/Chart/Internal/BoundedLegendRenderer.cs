/*
 * Gives derived legend renderers a shared drawing window. DrawSeries counts the visible series and
 * clips the horizontal axis range to the shortest of them. It stores the start, the length and the
 * series count in protected fields, and only then calls DrawSeriesCore, so subclasses can read
 * those fields during that call. Nothing is drawn when no series is visible or the window is
 * empty.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    using GrapeCity.ActiveReports.Chart.Core;
    using System;
    using System.Collections;

    internal abstract class BoundedLegendRenderer : SeriesRenderer
    {
        /// <summary>
        /// Window state written by DrawSeries just before DrawSeriesCore runs.
        /// </summary>
        protected int firstIndex;
        protected int pointCount;
        protected int seriesCount;

        protected BoundedLegendRenderer(LabelLayer layer)
            : base(layer)
        {
        }

        protected abstract void DrawSeriesCore(GraphicsStateBase graphics, ref SeriesData data);

        public override void DrawSeries(GraphicsStateBase graphics, ref SeriesData data)
        {
            // Starts at int.MaxValue so the first series sets the cap. It keeps that value only
            // when no series is visible, and that case returns below.
            int maxPointCount = int.MaxValue;
            System.Collections.IEnumerable visibleSeries = this.GetVisibleSeries();
            this.seriesCount = 0;
            foreach (SeriesDescriptor series in visibleSeries)
            {
                this.seriesCount++;
                // The window is capped by the shortest visible series.
                maxPointCount = System.Math.Min(maxPointCount, series.boro.Count);
            }

            if (this.seriesCount == 0)
            {
                return;
            }

            Axis2 axis = this.Model.HorizontalAxis;
            this.firstIndex = (int)axis.ActualMinimum;
            // Example: an axis from 2 to 10 with a shortest series of 7 points gives firstIndex 2
            // and pointCount min(10, 7) - 2 = 5.
            this.pointCount = System.Math.Min((int)axis.ActualMaximum, maxPointCount) - this.firstIndex;
            if (this.pointCount <= 0 || axis.ActualMaximum <= axis.ActualMinimum)
            {
                return;
            }

            DrawSeriesCore(graphics, ref data);
        }

        /// <summary>
        /// Count is 1, Value and YValue both map to entry 0, and any other index gives -1.
        /// </summary>
        public override int GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes index)
        {
            switch (index)
            {
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count:
                    return 1;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value:
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue:
                    return 0;
                default:
                    break;
            }

            return -1;
        }
    }
}
