/*
 * Base class for chart series renderers. A layer is attached with AttachLayer, after which the
 * Layer property, the visible-series filter and the marker helpers all work through it. Subclasses
 * implement Draw and SeriesIndex, and can override legend items, axis ranging, clipping and
 * min/max calculation.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class SeriesRenderer2
    {
        private Series2 layer;

		public abstract void Draw(Viewport3D graphics);

        public abstract int SeriesIndex(SeriesIndexes indType);

        public virtual void Prepare(IRenderContext2 lgObj)
        {
        }
        /// <summary>
        /// Returns the layer's visible series in their original order; AttachLayer must have been
        /// called first.
        /// </summary>
        public virtual IEnumerable GetFilteredSeriesColl()
        {
            ArrayList alPrepared = new ArrayList();
            foreach (SeriesView series in this.layer.SeriesViews)
            {
                if (series.Visible)
                {
                    alPrepared.Add(series);
                }
            }
            return alPrepared;
        }

        public virtual bool IsAxisRanged => true;

        public virtual LegendItemBase[] CreateLegendItems(SeriesView series)
        {
            return null;
        }

        public virtual int[] SeriesIndexA(SeriesIndexes indType)
		{
			// Wraps the single index in a one-element array, or returns null when SeriesIndex
			// reports a negative value.
			int indSeries = this.SeriesIndex(indType);
			if (indSeries >= 0)
			{
				return new int[] { indSeries };
			}

			return null;
		}

		internal void AttachLayer(Series2 layer)
        {
            this.layer = layer;
        }

        protected void ReserveMarkers(int nNOS, int nPDPS)
        {
        }

        /// <summary>
        /// Positions are stored in the layer's marker data, and DrawMarkers draws them later.
        /// </summary>
        protected void SetMarkerPosition(int nSer, int nPoint, PointF midPointItem)
        {
            this.Layer.MarkerData.PutPosition(nSer, nPoint, midPointItem);
        }

        protected void DrawMarkers(Viewport3D graphics, Series2 layer)
        {
            this.Layer.MarkerData.DrawMarkers(graphics);
        }

        /// <summary>
        /// With per-point style overrides, makes one item per overridden point in ascending point
        /// index and skips points whose legend text is empty. Otherwise it makes one item for the
        /// whole series.
        /// </summary>
        protected LegendItemBase[] CreateLegendMarkers(SeriesView series, StdLegendMarkers markers)
        {
            ArrayList alLegendItems = new ArrayList();
            Hashtable pointLegends = LegendItem2.GetPointLegendItems(series);
            if (pointLegends.Count > 0)
            {
                int[] indexes = new int[pointLegends.Count];
                pointLegends.Keys.CopyTo(indexes, 0);
                Array.Sort(indexes);
                foreach (int ind in indexes)
                {
                    SeriesStyleOverride info = pointLegends[ind] as SeriesStyleOverride;
                    string text = LegendItem2.GetLegendText(series, info.SeriesStyle as BorderedSeriesStyle, ind);
                    if (text.Length > 0)
                    {
                        LegendItem2 legendItem = new LegendItem2(markers, info.SeriesStyle as BorderedSeriesStyle, text, info.Marker);
                        alLegendItems.Add(legendItem);
                    }
                }
            }
            else
            {
                LegendItem2 legendItem = new LegendItem2(markers, series, series.LegendText);
                alLegendItems.Add(legendItem);
            }
            return alLegendItems.ToArray(typeof(LegendItemBase)) as LegendItemBase[];
        }

        public virtual bool ClippingRequired => false;
        public Series2 Layer => this.layer;

        /// <summary>
        /// Delegates to the wrapped series' own min/max computation.
        /// </summary>
        public virtual void CalcMinMaxValue(WrappedSeries list, out double minValue, out double maxValue)
        {
            list.GetMinMax(out minValue, out maxValue);
        }
    }
}
