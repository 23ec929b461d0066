/*
 * Lays out and measures bar plots on cartesian axes. It reads bar geometry from the plot-level bar
 * option first and then the global one, clamps it, and caches the result in nullable fields, so
 * later calls return the first computed value. It also gives each visible series a cluster name
 * and a slot index inside that cluster, and tunes axis padding, radial offset, percentage ranges
 * and overlays for bars. `_layoutContent` picks the point space policy before base layout runs.
 * `_getStackedValueByPoint` builds its lookup on its first call and reuses it after that.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization;
    using GrapeCity.DataVisualization.Options;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Drawing;
    using GrapeCity.DataVisualization.Infrastructure;
    using GrapeCity.DataVisualization.LiveCharting;
    
    /// <summary>
    /// Generic over the layout view that owns it. Each group data model is wrapped in a
    /// `_BarCartesianGroupView` that refers back to this plot view.
    /// </summary>
    public class _BarCartesianPlotView<TOwnerView> : _BaseCartesianPlotView<TOwnerView, ICartesianGroupView, ICartesianSeriesView, IBarCartesianPointView>, IBarCartesianPlotView, ICartesianPlotView, IPlotView, IView, IQueryInterface , IIdentityView , IViewModel , IModel
	where TOwnerView : IPlotListLayoutView
    {
        /// <summary>
        /// Null until `_barWidth` first runs; after that it holds the width returned by the bar
        /// width policy.
        /// </summary>
        private System.Nullable<double> __barWidth;
        
        /// <summary>
        /// Cached bottom width, clamped to 0..1, or 0.7 when no usable option is found.
        /// </summary>
        private System.Nullable<double> __barBottom;
        
        /// <summary>
        /// Cached top width, with the same 0..1 range and 0.7 default as the bottom width.
        /// </summary>
        private System.Nullable<double> __barTop;
        
        /// <summary>
        /// Cached overlap ratio, clamped to -1..1, or 0 when unset or NaN.
        /// </summary>
        private System.Nullable<double> __barOverlap;
        
        /// <summary>
        /// Keyed first by a series' bar index in its cluster, then by a point's x value index. Each
        /// entry holds the display values of every point that shares that slot and x index, across
        /// all groups. It stays null until `_getStackedValueByPoint` first needs it.
        /// </summary>
        private _Map<double, _Map<double, List<Nullable<double>>>> _groupViewGroupByClusterAndXValueIndex;
        
        /// <summary>
        /// Created on first request by `_getBarPointViewRender` and reused afterwards.
        /// </summary>
        private IViewRender _barPointViewRender;
        
        /// <summary>
        /// Assigned in `_layoutContent`; it is null before the first layout.
        /// </summary>
        private IPointSpacePolicy _pointSpacePolicy;
        
        public _BarCartesianPlotView(TOwnerView layoutView, ICartesianPlotDefinition definition, ICartesianPlotDataModel plotData) : 
        base(layoutView, definition, plotData)
	    {
            
        // Every cache starts empty, so the first call to each getter computes and stores its
        // value.
        this.__barWidth = default(System.Nullable<double>);
        
        this.__barBottom = default(System.Nullable<double>);
        
        this.__barTop = default(System.Nullable<double>);
        
        this.__barOverlap = default(System.Nullable<double>);
        
        this._groupViewGroupByClusterAndXValueIndex = null;
        
        this._pointSpacePolicy = null;
    
	    }
        
        protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
        {
            return new _BarCartesianGroupView(this, data);
        }
        
        /// <summary>
        /// Linear axes use the cartesian bar label render. Every other axis mode uses the radial
        /// render, which is given the label option's overlapping setting.
        /// </summary>
        public override IDataLabelsRender _getDataLabelsRender()
        {
            if (this._getAxisMode() == AxisMode.Linear)
            {
                return new _CartesianBarDataLabelsRender(this);
            }
            return new _RadialBarDataLabelsRender(this._dataPointDataLabelOption().overlappingLabels);
        }
        
        /// <summary>
        /// Returns null if called before `_layoutContent` has assigned the policy.
        /// </summary>
        public IPointSpacePolicy _getPointSpacePolicy()
        {
            return this._pointSpacePolicy;
        }
        
        /// <summary>
        /// Plot-level bar settings; the getters below check these before the global ones.
        /// </summary>
        public IPlotBarOption _plotBarOption()
        {
            return this._definition._plotConfigOption.bar;
        }
        
        /// <summary>
        /// Global bar settings, used as the fallback for any plot-level value that is missing.
        /// </summary>
        public IBarOption _globalBarOption()
        {
            return this._definition._dvConfigOption.bar;
        }
        
        /// <summary>
        /// Starts from the larger of the bottom and top widths; for a funnel with a non-default
        /// funnel type it starts from null instead. A valid plot width, or only when that is absent
        /// or NaN a valid global width, can then raise it through max. The result goes to the bar
        /// width policy picked from the plugins, and the policy's value is cached. Example: bottom
        /// 0.7, top 0.3 and plot width 0.5 give max(0.5, 0.7) = 0.7 as the policy input.
        /// </summary>
        public double _barWidth()
        {
            if (this.__barWidth.HasValue)
            {
                return this.__barWidth.Value;
            }
            System.Nullable<double> width;
            // `_isFunnel` only reads the bottom and top widths, so calling it here cannot recurse
            // back into `_barWidth`.
            if (this._isFunnel() && this._globalBarOption().funnelType != FunnelType.Default)
            {
                width = null;
            }
            else
            {
                width = TypeScript.Math.max(this._barBottom(), this._barTop());
            }
            var plotWidth = this._plotBarOption().width;
            if (plotWidth.HasValue && !TypeScript.Functions.isNaN(this._plotBarOption().width))
            {
                width = TypeScript.Math.max(new System.Nullable<double>[] { this._plotBarOption().width, width });
            }
            else
            {
                var globalWidth = this._globalBarOption().width;
                if (globalWidth.HasValue && !TypeScript.Functions.isNaN(this._globalBarOption().width))
                {
                    width = TypeScript.Math.max(new System.Nullable<double>[] { this._globalBarOption().width, width });
                }
            }
            this.__barWidth = _BuildInBarWidthOptionPolicyBuilderCollection._defaultBuildInBarWidthOptionPolicyBuilders()._barWidthOptionPolicy(this._definition._plotConfigOption.plugins, this._definition._pluginCollection).buildBarWidthOption(this, width);
            return this.__barWidth.Value;
        }
        
        /// <summary>
        /// Tries, in order, plot `bottomWidth`, global `bottomWidth`, plot `width` and global
        /// `width`, and the first one with a value wins. NaN is only checked after the chain, so a
        /// NaN plot `bottomWidth` stops the search and gives 0.7 rather than falling through to the
        /// global value.
        /// </summary>
        public double _barBottom()
        {
            if (this.__barBottom.HasValue)
            {
                return this.__barBottom.Value;
            }
            System.Nullable<double> bottomWidth = this._plotBarOption().bottomWidth;
            if (!bottomWidth.HasValue)
            {
                bottomWidth = this._globalBarOption().bottomWidth;
            }
            if (!bottomWidth.HasValue)
            {
                bottomWidth = this._plotBarOption().width;
            }
            if (!bottomWidth.HasValue)
            {
                bottomWidth = this._globalBarOption().width;
            }
            if (!bottomWidth.HasValue || TypeScript.Functions.isNaN(bottomWidth))
            {
                this.__barBottom = 0.7;
                return this.__barBottom.Value;
            }
            // Clamps into 0..1; for example, 1.4 becomes 1 and -0.2 becomes 0.
            if (bottomWidth > 1d)
            {
                bottomWidth = 1d;
            }
            if (bottomWidth < 0d)
            {
                bottomWidth = 0d;
            }
            this.__barBottom = bottomWidth.Value;
            return this.__barBottom.Value;
        }
        
        /// <summary>
        /// Mirrors `_barBottom` using `topWidth`, with the same fallback order, NaN handling, 0.7
        /// default and 0..1 clamp.
        /// </summary>
        public double _barTop()
        {
            if (this.__barTop.HasValue)
            {
                return this.__barTop.Value;
            }
            System.Nullable<double> topWidth = this._plotBarOption().topWidth;
            if (!topWidth.HasValue)
            {
                topWidth = this._globalBarOption().topWidth;
            }
            if (!topWidth.HasValue)
            {
                topWidth = this._plotBarOption().width;
            }
            if (!topWidth.HasValue)
            {
                topWidth = this._globalBarOption().width;
            }
            if (!topWidth.HasValue || TypeScript.Functions.isNaN(topWidth))
            {
                this.__barTop = 0.7;
                return this.__barTop.Value;
            }
            if (topWidth > 1d)
            {
                topWidth = 1d;
            }
            if (topWidth < 0d)
            {
                topWidth = 0d;
            }
            this.__barTop = topWidth.Value;
            return this.__barTop.Value;
        }
        
        /// <summary>
        /// Plot value first, then global. It is not cached and not clamped, and NaN or a missing
        /// value gives 0.
        /// </summary>
        public double _neckHeight()
        {
            System.Nullable<double> neckHeight = this._plotBarOption().neckHeight;
            if (!neckHeight.HasValue)
            {
                neckHeight = this._globalBarOption().neckHeight;
            }
            if (!neckHeight.HasValue || TypeScript.Functions.isNaN(neckHeight))
            {
                return 0d;
            }
            return neckHeight.Value;
        }
        
        /// <summary>
        /// Plot `overlap` first, then global `overlap`. The local named `width` holds the overlap
        /// ratio. The range is -1..1, so negative values are allowed here, unlike the width
        /// getters.
        /// </summary>
        public double _barOverlap()
        {
            if (this.__barOverlap.HasValue)
            {
                return this.__barOverlap.Value;
            }
            System.Nullable<double> width = this._plotBarOption().overlap;
            if (!width.HasValue)
            {
                width = this._globalBarOption().overlap;
            }
            if (!width.HasValue || TypeScript.Functions.isNaN(width))
            {
                this.__barOverlap = 0d;
                return this.__barOverlap.Value;
            }
            if (width > 1d)
            {
                width = 1d;
            }
            if (width < -1d)
            {
                width = -1d;
            }
            this.__barOverlap = width.Value;
            return this.__barOverlap.Value;
        }
        
        /// <summary>
        /// Fills the given map in place; entries already in it are kept and extended.
        /// </summary>
        public void _resetClusterGroups(_Map<string, _Map<string, double>> clusterGroups)
        {
            this._analysisClusterGroups(clusterGroups);
        }
        
        /// <summary>
        /// Skips filtered series and null-only series whose value definition excludes nulls. For
        /// each remaining series it finds the cluster name and the cluster's key-to-index map, then
        /// builds a key. A new key gets the map's current size as its index, so indices run 0, 1, 2
        /// in the order keys are first seen. Series that share a key share an index. Example: keys
        /// "a", "b", "a" in one cluster give slots 0, 1, 0.
        /// </summary>
        public void _analysisClusterGroups(_Map<string, _Map<string, double>> clusterGroups)
        {
            var clusterKeyBuilders = _BuildInClusterKeyBuilderCollection._defaultBuildInClusterKeyBuilders()._clusterKeyBuilders(this._definition._plotConfigOption.plugins, this._definition._pluginCollection);
            // Each builder is tried in collection order and the first non-null key wins; if no
            // builder gives a key, the result is null.
            var clusterKeyFunc = new Func<IBarCartesianPlotView, ICartesianSeriesDataModel, string>((view, dataSeries) =>
            {
                foreach (var clusterKeyBuilder in clusterKeyBuilders)
                {
                    var clusterKey = clusterKeyBuilder._buildClusterKey(view, dataSeries, this._getAxisMode());
                    if (clusterKey != null)
                    {
                        return clusterKey;
                    }
                }
                return null;
            });
            foreach (var groupView in this._groupViews )
            {
                foreach (var seriesView in groupView._getCartesianSeriesViews() )
                {
                    if (seriesView._isFiltered())
                    {
                        continue;
                    }
                    var dataModel = seriesView._getCartesianSeriesDataModel();
                    var valueDefinition = dataModel._valueDefinition();
                    if (valueDefinition != null && valueDefinition._excludeNulls && dataModel._isNulls())
                    {
                        continue;
                    }
                    var cluster = this._getClusterName(dataModel);
                    _Map<string, double> map;
                    if (clusterGroups._has(cluster))
                    {
                        map = clusterGroups._get(cluster);
                    }
                    else
                    {
                        map = new _Map<string, double>();
                        // The cluster map is created before the key is known, so a cluster can
                        // exist with no entries when every key comes back null.
                        clusterGroups._set(cluster, map);
                    }
                    var clusterKey = clusterKeyFunc(this, dataModel);
                    // A series without a key is not given a cluster or slot here and keeps
                    // whatever values it had before.
                    if (clusterKey == null)
                    {
                        continue;
                    }
                    double index;
                    if (map._has(clusterKey))
                    {
                        index = map._get(clusterKey);
                    }
                    else
                    {
                        // Storing the size before adding makes the new key's index equal to its
                        // position among the cluster's distinct keys.
                        index = map._size;
                        map._set(clusterKey, index);
                    }
                    (seriesView as _BarCartesianSeriesView)._setCluster(cluster);
                    (seriesView as _BarCartesianSeriesView)._setBarIndexInCluster(index);
                }
            }
        }
        
        /// <summary>
        /// Matches a configured group by the series' value field identifier and detail key. A group
        /// with a null key matches a series that has no detail value. The first match wins, and no
        /// match returns "", so all unmatched series share one default cluster.
        /// </summary>
        private string _getClusterName(ICartesianSeriesDataModel dataSeries)
        {
            string cluster = null;
            var groups = this._plotBarOption().groups;
            if (groups != null && groups.Count > 0 && dataSeries._valueDefinition() != null)
            {
                var identifier = dataSeries._valueDefinition()._getIdentifier();
                foreach (var item in groups)
                {
                    if (identifier == item.valueField && dataSeries._detailValue() != null && _OptionUtility._isDataEqualsConfigData(dataSeries._detailValue()._key(), item.key))
                    {
                        cluster = item.cluster;
                        break;
                    }
                    if (identifier == item.valueField && dataSeries._detailValue() == null && item.key == (DataValueType)null)
                    {
                        cluster = item.cluster;
                        break;
                    }
                }
            }
            if (cluster == null)
            {
                return "";
            }
            return cluster;
        }
        
        /// <summary>
        /// Uses the same matching rule as `_getClusterName` but returns that group's `width`. It
        /// returns null when there are no groups, no value definition, no match, or the matched
        /// group has no width. `_initAxis` falls back to `_barWidth` in those cases.
        /// </summary>
        public System.Nullable<double> __getClusterWidth(ICartesianSeriesDataModel dataSeries)
        {
            var groups = this._plotBarOption().groups;
            if (groups == null)
            {
                return null;
            }
            if (dataSeries._valueDefinition() == null)
            {
                return null;
            }
            var identifier = dataSeries._valueDefinition()._getIdentifier();
            foreach (var item in groups)
            {
                if (identifier == item.valueField && dataSeries._detailValue() != null && _OptionUtility._isDataEqualsConfigData(dataSeries._detailValue()._key(), item.key))
                {
                    return item.width;
                }
                if (identifier == item.valueField && dataSeries._detailValue() == null && item.key == (DataValueType)null)
                {
                    return item.width;
                }
            }
            return null;
        }
        
        /// <summary>
        /// This writes to the option object itself, so on linear axes any later reader sees Show in
        /// place of Auto; the base preparation runs after the change.
        /// </summary>
        protected override void _prepareDataLabelOverlay()
        {
            var dataLabelOption = this._dataPointDataLabelOption();
            if (this._getAxisMode() == AxisMode.Linear && dataLabelOption.overlappingLabels == OverlappingLabels.Auto)
            {
                dataLabelOption.overlappingLabels = OverlappingLabels.Show;
            }
            base._prepareDataLabelOverlay();
        }
        
        /// <summary>
        /// Only linear, non-funnel bars count as rectangles.
        /// </summary>
        public virtual bool _isRectangleBar()
        {
            if (this._getAxisMode() != AxisMode.Linear)
            {
                return false;
            }
            if (this._isFunnel())
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// With radial axes and swapped axes, the axis is not expanded when the scale is ordinal,
        /// the data is category data, or any xy value definition has a string or boolean x field.
        /// In every other case the base class decides.
        /// </summary>
        protected override bool _isExpandAxis(IAxisView axisView)
        {
            if (this._getAxisMode() == AxisMode.Radial && this._swapAxes())
            {
                var scale = axisView._getDefinition()._option.scale;
                if (scale != null && scale.type == ValueScaleType.Ordinal)
                {
                    return false;
                }
                if (this._dataModel is ICartesianCategoryPlotDataModel)
                {
                    return false;
                }
                var valueDefinitions = this._definition._valueDefinitions();
                for (var i = 0; i < valueDefinitions.Length; i++)
                {
                    var xValueDefinition = valueDefinitions[i] as IXyValueEncodingDefinition;
                    if (xValueDefinition == null)
                    {
                        continue;
                    }
                    var xFieldDefinition = xValueDefinition._getXFieldEncodingDefinition();
                    if (xFieldDefinition._getXDataFieldDefinition()._dataField is IStringDataField)
                    {
                        return false;
                    }
                    if (xFieldDefinition._getXDataFieldDefinition()._dataField is IBooleanDataField)
                    {
                        return false;
                    }
                }
            }
            return base._isExpandAxis(axisView);
        }
        
        /// <summary>
        /// For category data it returns 0.5 for linear mode, radial mode with swapped axes, or any
        /// mode without swapped axes, so only polygonal mode with swapped axes falls through. For
        /// other data, the first xy definition whose mode uses the axis decides. An ordinal x scale
        /// gives 0.5, and a number or date x field gives half the smallest gap between values: a
        /// gap of 2 gives padding 1, and an unknown gap gives 0.5.
        /// </summary>
        protected override double _xPadding()
        {
            if (this._dataModel is ICartesianCategoryPlotDataModel)
            {
                if (this._getAxisMode() == AxisMode.Linear)
                {
                    return 0.5;
                }
                if (this._getAxisMode() == AxisMode.Radial && this._swapAxes())
                {
                    return 0.5;
                }
                if (!this._swapAxes())
                {
                    return 0.5;
                }
            }
            var valueDefinitions = this._definition._valueDefinitions();
            for (var i = 0; i < valueDefinitions.Length; i++)
            {
                var xValueDefinition = valueDefinitions[i] as IXyValueEncodingDefinition;
                if (xValueDefinition == null)
                {
                    continue;
                }
                var xDataField = xValueDefinition._getXFieldEncodingDefinition()._getXDataFieldDefinition()._dataField;
                // `useAxis` does not depend on the loop index, so when it is false every
                // definition is skipped and the base padding is used.
                var useAxis = this._getAxisMode() == AxisMode.Linear
                    || this._getAxisMode() == AxisMode.Radial
                    || (this._getAxisMode() == AxisMode.Polygonal && !this._swapAxes());
                if (!useAxis)
                {
                    continue;
                }
                if (this._xAxisView() != null && this._xAxisView()._scaleModel._scale is IOrdinalAxisScale)
                {
                    return 0.5;
                }
                if (xDataField is INumberDataField || xDataField is IDateDataField)
                {
                    var minDistance = this._minDistanceInDimensionValues();
                    if (minDistance.HasValue)
                    {
                        return 0.5 * minDistance.Value;
                    }
                    return 0.5;
                }
            }
            return base._xPadding();
        }
        
        /// <summary>
        /// The empty body stops the base fit-range padding analysis from running for bar plots.
        /// </summary>
        protected override void _analysisFitRangePadding()
        {
            
        }
        
        /// <summary>
        /// Runs after the base attach step so the percentage adjustment works on ranges the
        /// coordinate system has already set.
        /// </summary>
        protected override void _afterAttachCoordinateSystem()
        {
            base._afterAttachCoordinateSystem();
            this._percentageDimension();
        }
        
        /// <summary>
        /// Only applies to percentage plots. It makes each group's linear y range include zero: a
        /// range of 20..80 becomes 0..80, and -50..-10 becomes -50..0. Groups whose y dimension is
        /// not linear are left as they are.
        /// </summary>
        public void _percentageDimension()
        {
            if (!this._isPercentage())
            {
                return;
            }
            foreach (var groupView in this._dataModel._groups())
            {
                var linearDimension = groupView._y() as ILinearDimension;
                if (linearDimension == null)
                {
                    continue;
                }
                var min = linearDimension._min();
                if (min.HasValue && min > 0d)
                {
                    linearDimension._setMin(0d);
                }
                var max = linearDimension._max();
                if (max.HasValue && max < 0d)
                {
                    linearDimension._setMax(0d);
                }
            }
        }
        
        /// <summary>
        /// Base overlays come first; a waterfall overlay is added only when the plugins give a
        /// definition and that definition builds a view.
        /// </summary>
        protected override List<IOverlayView> _createOverlayViews()
        {
            var overlayViews = base._createOverlayViews();
            var plugins = this._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = this._getDefinition()._pluginCollection;
            var waterfallDefinition = _BuildInWaterfallOverlayDefinitionBuilderCollection._builders()._waterfall(this._getDefinition(), plugins, pluginCollection);
            if (waterfallDefinition != null)
            {
                var waterfallOverlayView = waterfallDefinition._buildOverlayView(this);
                if (waterfallOverlayView != null)
                {
                    ArrayExtension.push<IOverlayView>(overlayViews, waterfallOverlayView);
                }
            }
            return overlayViews;
        }
        
        /// <summary>
        /// The Default type counts as a funnel only when bottom and top widths differ, for example
        /// 0.7 and 0.3. EqualBar and Bar always count, and any other type does not.
        /// </summary>
        public bool _isFunnel()
        {
            var funnelType = this._globalBarOption().funnelType;
            if (funnelType == FunnelType.Default && this._barBottom() != this._barTop())
            {
                return true;
            }
            if (funnelType == FunnelType.EqualBar)
            {
                return true;
            }
            if (funnelType == FunnelType.Bar)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Never true on linear axes. A group marks the plot as pie-like when its category-side
        /// dimension (x, or y when axes are swapped) has no value definition, or is a category or
        /// ordinal dimension with at most one value. The result is then also required to have a bar
        /// extension cluster count of exactly 1.
        /// </summary>
        public bool _isPie()
        {
            if (this._getAxisMode() == AxisMode.Linear)
            {
                return false;
            }
            var result = false;
            foreach (var groupView in this._dataModel._groups())
            {
                var dimension = this._swapAxes() ? groupView._y() : groupView._x();
                var valueDefinition = this._swapAxes() ? groupView._yValueDefinition() : groupView._xValueDefinition();
                if (valueDefinition == null)
                {
                    result = true;
                }
                else if (dimension is ICategoryDimension)
                {
                    result = (dimension as ICategoryDimension)._count() <= 1d || result;
                }
                else if (dimension is IOrdinalDimension)
                {
                    result = (dimension as IOrdinalDimension)._count() <= 1d || result;
                }
            }
            if (!result)
            {
                return false;
            }
            return _BarExtension._barExtension(this._cartesianCoordinateSystemView())._cluster() == 1d;
        }
        
        /// <summary>
        /// Built once through the "Point" view render builder and then cached.
        /// </summary>
        public IViewRender _getBarPointViewRender()
        {
            if (this._barPointViewRender == null)
            {
                this._barPointViewRender = _BuildInViewRenderBuilderCollection._defaultBuildInViewRenderBuilders()._viewRender("Point", this, this._definition._plotOption.config.plugins, this._definition._pluginCollection);
            }
            return this._barPointViewRender;
        }
        
        /// <summary>
        /// Returns null when there are no series views. Otherwise it computes gap × barWidth / (n +
        /// o − o·n), where n is the cluster count, o is the overlap, and the gap defaults to 1.
        /// Example: gap 1, barWidth 0.7, n = 3, o = 0 gives 0.7 / 3 ≈ 0.233. With o = 1 the
        /// denominator is 1, so bars take the full width on top of each other; with o = −1 it is 2n
        /// − 1 = 5.
        /// </summary>
        public System.Nullable<double> _getWidth(double clusterCount, double barWidth)
        {
            if (_CartesianPlotViewUtility._calculateSeriesViewCount(this) <= 0)
            {
                return null;
            }
            var minDistanceInDimensionValues = this._minDistanceInDimensionValues();
            if (!minDistanceInDimensionValues.HasValue)
            {
                minDistanceInDimensionValues = 1d;
            }
            System.Nullable<double> width = minDistanceInDimensionValues * barWidth;
            var denominator = clusterCount + this._barOverlap() - this._barOverlap() * clusterCount;
            if (!width.HasValue)
            {
                return null;
            }
            return width.Value / denominator;
        }
        
        /// <summary>
        /// Only runs in polygonal or radial mode when axes are not swapped. Because width scales
        /// linearly with barWidth, each series' offset is fullWidth × (barWidth − 1) / 2. Example:
        /// full 0.5 and barWidth 0.7 give −0.075. The largest offset across series is kept and then
        /// applied to each group's radial axis, but only where it is lower than that axis's current
        /// offset.
        /// </summary>
        public override void _initAxis()
        {
            base._initAxis();
            if (this._getAxisMode() != AxisMode.Polygonal && this._getAxisMode() != AxisMode.Radial)
            {
                return;
            }
            if (this._swapAxes())
            {
                return;
            }
            var radiusOffset = double.NaN;
            var barExtension = _BarExtension._barExtension(this._cartesianCoordinateSystemView());
            foreach (var groupView in this._groupViews)
            {
                foreach (var seriesView in groupView._getCartesianSeriesViews())
                {
                    var axisView = this._horizontalAxisView();
                    // When the horizontal axis uses a log scale, every series is skipped, so
                    // `radiusOffset` stays NaN and no axis is changed.
                    if (axisView != null && axisView._scaleModel._scale is ILogAxisScale)
                    {
                        continue;
                    }
                    var cluster = (seriesView as _BarCartesianSeriesView)._getCluster();
                    var barWidth = this.__getClusterWidth(seriesView._getCartesianSeriesDataModel());
                    // A group width that is missing or NaN falls back to the plot's bar width.
                    if (TypeScript.Functions.isNaN(barWidth) || !barWidth.HasValue)
                    {
                        barWidth = this._barWidth();
                    }
                    var width = this._getWidth(barExtension._clusterCount(cluster), barWidth.Value);
                    var fullWidth = this._getWidth(barExtension._clusterCount(cluster), 1d);
                    if (!width.HasValue || !fullWidth.HasValue)
                    {
                        continue;
                    }
                    var offset = (width.Value - fullWidth.Value) / 2d;
                    if (TypeScript.Functions.isNaN(radiusOffset) || radiusOffset < offset)
                    {
                        radiusOffset = offset;
                    }
                }
            }
            if (TypeScript.Functions.isNaN(radiusOffset))
            {
                return;
            }
            foreach (var groupView in this._groupViews)
            {
                // The cast assumes that in these axis modes each group's horizontal axis is a
                // radial axis.
                var radialAxisView = (IRadialAxisView)groupView._horizontalAxisView();
                if (radiusOffset < radialAxisView._getRadiusOffset())
                {
                    radialAxisView._setRadiusOffset(radiusOffset);
                }
            }
        }
        
        /// <summary>
        /// For pie-like plots it returns −1 when exactly one of two things is true: the axis is
        /// reversed, or the value is at or below the x origin. Example: not reversed, value 5,
        /// origin 0 gives 1, while value −2 gives −1.
        /// </summary>
        public override double _xAxisDirection(double value)
        {
            if (this._isPie())
            {
                if(this._xAxisView()._scaleModel._getReversed()==true!=(value <= this._xOrigin()))
                {
                    return -1;
                }
                else
                {
                    {
                        return 1;
                    }
                }
            }
            return base._xAxisDirection(value);
        }
        
        /// <summary>
        /// The lookup is built by one traversal of all groups on the first call and reused
        /// afterwards. It returns null when the point's slot has no entry or the point has no x
        /// value index. Otherwise it returns the list of display values stacked at that slot and x
        /// index.
        /// </summary>
        public System.Collections.Generic.List<System.Nullable<double>> _getStackedValueByPoint(IBarCartesianPointView pointView)
        {
            if (this._groupViewGroupByClusterAndXValueIndex == null)
            {
                this._groupViewGroupByClusterAndXValueIndex = new _Map<double, _Map<double, List<Nullable<double>>>>();
                this._traverseCartesianGroupView<ITraverseContext>(new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>(this._eachGroupPointView_), null);
            }
            var cluster = (pointView._getCartesianSeriesView() as IBarCartesianSeriesView)._getBarIndexInCluster();
            var xValueIndex = pointView._getXValueIndex();
            var byCluster = this._groupViewGroupByClusterAndXValueIndex._get(cluster);
            if (byCluster == null || !xValueIndex.HasValue)
            {
                return null;
            }
            return byCluster._get(xValueIndex.Value);
        }
        
        /// <summary>
        /// The policy is picked before base layout so that anything reading `_getPointSpacePolicy`
        /// during layout gets the current policy.
        /// </summary>
        protected override void _layoutContent(IRender render, TypeScript.IRectangle rectangle, IRenderContext context)
        {
            var pointSpacePolicies = this._definition._plotConfigOption.plugins;
            var pointSpacePolicyCollection = this._definition._pluginCollection;
            this._pointSpacePolicy = _BuildInPointSpacePolicyBuilderCollection._buildInPointSpacePolicyBuilders()._pointSpacePolicy(this, pointSpacePolicies, pointSpacePolicyCollection);
            base._layoutContent(render, rectangle, context);
        }
        
        /// <summary>
        /// Uses the same null-exclusion rule as `_analysisClusterGroups`, so the slots used here
        /// match the ones assigned there. A list is created for an x index before its display value
        /// is checked, so a slot can end up holding an empty list. Values are appended in traversal
        /// order.
        /// </summary>
        private void _eachGroupPointView_(ICartesianGroupView groupView, ITraverseContext traverseContext)
        {
            foreach (var seriesView in groupView._getCartesianSeriesViews() )
            {
                var dataModel = seriesView._getCartesianSeriesDataModel();
                var valueDefinition = dataModel._valueDefinition();
                if (valueDefinition != null && valueDefinition._excludeNulls && dataModel._isNulls())
                {
                    continue;
                }
                var cluster = ((seriesView as IBarCartesianSeriesView))._getBarIndexInCluster();
                var byClusterData = this._groupViewGroupByClusterAndXValueIndex._get(cluster);
                if (byClusterData==null)
                {
                    byClusterData = new _Map<double, List<Nullable<double>>>();
                    this._groupViewGroupByClusterAndXValueIndex._set(cluster, byClusterData);
                }
                foreach (var pointView in seriesView._getCartesianPointViews() )
                {
                    var xValueIndex = pointView._getXValueIndex();
                    if (!xValueIndex.HasValue)
                    {
                        continue;
                    }
                    var list = byClusterData._get(xValueIndex.Value);
                    if (list == null)
                    {
                        list = new List<Nullable<double>>();
                        byClusterData._set(xValueIndex.Value, list);
                    }
                    var value = pointView._getDisplayValue();
                    if (value == null)
                    {
                        continue;
                    }
                    ArrayExtension.push<Nullable<double>>(list, value.value);
                }
            }
        }
        
    }
}
