/*
 * Base for trend-reversal renderers. DrawSeries picks the first visible series and, if it has at
 * least two values, reserves markers, lets the subclass draw its segments as series 0, then draws
 * the markers. The isComplexType flag passed by the subclass decides whether SortSegments orders
 * segments by horizontal distance from the observer.
 */
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class TrendRendererBase : SeriesLayerBase
    {
        private readonly bool isComplexType;
        protected abstract void DrawSegments(Viewport3D graphics, SeriesView connectorSeriesView, int n);
        protected TrendRendererBase(bool isComplexType)
        {
            this.isComplexType = isComplexType;
        }
		protected sealed override void DrawSeries(Viewport3D graphics, Series2 layer)
		{
			SeriesView connectorSeriesView = null;
			foreach (SeriesView px in this.GetFilteredSeriesColl())
			{
				connectorSeriesView = px;
				break;
			}
			// With no visible series nothing is drawn.
			if (connectorSeriesView == null) return;
			if (connectorSeriesView.Series.Count >= 2)
			{ // in minimum 2 series
				this.ReserveMarkers(seriesCount,
					pointCount);
				this.DrawSegments(graphics, connectorSeriesView, 0);
				this.DrawMarkers(graphics, layer);
			}
		}
		public override int SeriesIndex(SeriesIndexes indType)
        {
            int indSeries = -1;
            switch (indType)
            {
                // Count is 1, values are at index 0 and the data point index is at 1.
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count:
                    indSeries = 1;
                    break;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value:
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue:
                    indSeries = 0;
                    break;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.DataPointIndex:
                    indSeries = 1;
                    break;
            }
            return indSeries;
        }

		internal enum Direction { Uptrend=1, Downtrend=2 };

        protected void SortSegments(ArrayList priceDataList, Viewport3D graphics)
        {
            // Without the flag the list keeps its data order.
            if (this.isComplexType)
            {
                priceDataList.Sort(new ObserverXComparer(graphics));
            }
        }

        internal sealed class ObserverXComparer : IComparer
		{
			private Vector3d observer;
			public ObserverXComparer(Viewport3D graphics)
			{
				this.observer = graphics.GetObserverPoint();
			}

			/// <summary>
			/// Returns the sign of |observer.X - b| minus |observer.X - a|, so the item farther
			/// from the observer in X sorts first and is painted first. Both items must implement
			/// ICenteredItem or the cast throws.
			/// </summary>
			public int Compare(object a, object b)
			{
				if (a == b)
					return 0;
				ICenteredItem ca = (ICenteredItem)a;
				ICenteredItem cb = (ICenteredItem)b;
				double ad = System.Math.Abs(this.observer.X - ca.Center.X);
				return System.Math.Sign(System.Math.Abs(this.observer.X - cb.Center.X) - ad);
			}
		}

		internal interface ICenteredItem
        {
            PointF Center { get; }
        }
    }
}
