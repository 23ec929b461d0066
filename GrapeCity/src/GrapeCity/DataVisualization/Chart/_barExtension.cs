/*
 * Bar helper cached on a coordinate system view, used to count bar cluster groups. _barExtension
 * creates it lazily on the owner and reuses that instance afterwards. _resetClusterGroups clears
 * the shared map and has each bar plot view refill it. _clusterCount and _cluster only read that
 * map, so their counts are as current as the last reset.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BarExtension
    {
        readonly ICartesianCoordinateSystemView _ownerView;
        /// <summary>
        /// Maps a cluster name to an inner map; only the inner map's size is read here, as the
        /// cluster's count.
        /// </summary>
        private _Map<string, _Map<string, double>> _clusterGroups;

        public static _BarExtension _barExtension(
            ICartesianCoordinateSystemView ownerView
        )
        {
            _BarExtension ret = null;

            if (ownerView != null)
            {
                ret = ownerView._barExtension;
                if (ret == null)
                {
                    // Storing the new instance on the owner makes later calls return this same
                    // object.
                    ownerView._barExtension = ret = new _BarExtension(ownerView);
                }
                return ret;
            }
            return null;
        }

        public double _clusterCount(
            string cluster
        )
        {
            // An unknown cluster name gives 0 rather than failing.
            if (this._clusterGroups._has(cluster))
            {
                return this._clusterGroups._get(cluster)._size;
            }
            return 0;
        }

        public double _cluster()
        {
            if (this._clusterGroups._size > 0)
            {
                double left = 0;
                // Totals the entries across all clusters; for example, clusters holding 2 and 3
                // entries give 5.
                foreach (var key in this._clusterGroups._keys)
                {
                    left = left + this._clusterGroups._get(key)._size;
                }
                return left;
            }
            return 0;
        }

        public _BarExtension(
            ICartesianCoordinateSystemView ownerView
        )
        {
            this._ownerView = ownerView;
            this._clusterGroups = new _Map<string, _Map<string, double>>();
        }

        public void _resetClusterGroups()
        {
            // Clearing first stops groups from earlier resets from piling up; plot views that are
            // not bar plots add nothing.
            this._clusterGroups._clear();
            var plotViews = this._ownerView._getPlotListView()._getPlotViews();
            for (var i = 0; i < plotViews.Length; i++)
            {
                var plotView = plotViews[i];
                switch (plotView)
                {
                    case IBarCartesianPlotView _:
                        (plotView as IBarCartesianPlotView)._resetClusterGroups(this._clusterGroups);
                        break;
                    default: break;
                }
            }
        }

        public bool showSymbol()
        {
            return false;
        }
    }
}
