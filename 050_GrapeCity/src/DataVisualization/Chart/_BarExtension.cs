namespace GrapeCity.DataVisualization.Chart
{
    /// @~english
    /// @brief The bar extension class.
    /// @since 1.0.0
    public class _BarExtension
    {
        private readonly ICartesianCoordinateSystemView _ownerView;
        /// <summary>
        /// This maps each cluster name to an inner map. The inner map's size is the number of
        /// entries in that cluster.
        /// </summary>
        private _Map<string, _Map<string, double>> _clusters;

        /// @~english
        /// @brief Bar extension.
        /// @param ownerView View of coordinate system.
        /// @return Bar extension.
        /// 
        /// @~chinese
        /// @brief 条形图扩展。
        /// @param ownerView 坐标系视图。
        /// @return 条形图扩展。
        /// 
        /// @since 1.0.0
        public static _BarExtension _barExtension(ICartesianCoordinateSystemView ownerView)
        {
            // A null view gives null instead of throwing, so callers must check the result.
            if (ownerView == null)
            {
                return null;
            }
            var barExtension = ownerView._barExtension;
            if (barExtension == null)
            {
                // The extension is created lazily and cached on the view. Later calls return the
                // same instance, with the same cluster state.
                return ownerView._barExtension = new _BarExtension(ownerView);
            }
            return barExtension;
        }

        /// @~english
        /// @brief Get the count of a certain cluster.
        /// @param cluster The cluster of a certain count you want to get.
        /// @return The count of a certain cluster.
        /// 
        /// @~chinese
        /// @brief 获取某一堆积簇的数量。
        /// @param cluster 你想要得到的数量的某一堆积簇。
        /// @return 某一堆积簇的数量。
        /// 
        /// @since 1.0.0
        public double _clusterCount(string cluster)
        {
            // An unknown cluster counts as 0 rather than failing.
            if (_clusters._has(cluster))
            {
                return _clusters._get(cluster)._size;
            }
            return 0;
        }

        /// @~english
        /// @brief Get the count of clusters.
        /// @return The count of clusters.
        /// 
        /// @~chinese
        /// @brief 获取堆积簇的数量。
        /// @return 堆积簇的数量。
        /// 
        /// @since 1.0.0
        public double _cluster()
        {
            // This sums the sizes of the inner maps across every cluster. For example, clusters
            // holding 2 and 3 entries give 5, and no clusters give 0.
            double count = 0;
            if (this._clusters._size > 0)
            {
                foreach (var key in this._clusters._keys)
                {
                    count += this._clusters._get(key)._size;
                }
            }
            return count;
        }


        /// @~english
        /// @private 
        public _BarExtension(ICartesianCoordinateSystemView ownerView)
        {
            this._ownerView = ownerView;
            this._clusters = new _Map<string, _Map<string, double>>();
        }

        /// @~english
        /// @private 
        public void _resetClusterGroups()
        {
            // The map is cleared before the plots refill it, so stale groups from an earlier pass
            // are not counted twice.
            this._clusters._clear();
            var plotViews = this._ownerView._getPlotListView()._getPlotViews();
            for (var i = 0; i < plotViews.Length; i++)
            {
                var plotView = plotViews[i];
                // Only bar plots add clusters, and other plot kinds in the same coordinate system
                // are skipped. All bar plots write into one shared map, so their counts combine.
                if (!(plotView is IBarCartesianPlotView))
                {
                    continue;
                }
                (plotView as IBarCartesianPlotView)._resetClusterGroups(this._clusters);
            }
        }

        /// @~english
        /// @private 
        public bool showSymbol()
        {
            // Bar charts never draw series symbols here.
            return false;
        }
    }
}
