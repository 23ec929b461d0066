/*
 * Works out the geometry of a bar plot, assigns its series to clusters and to bar slots within
 * them, and adjusts the axes for Cartesian, radial and polygonal layouts. Each bar setting (width,
 * bottom and top width, neck height, overlap) is read first from the plot's bar option and then
 * from the global bar option, and most results are cached on first use. _analysisClusterGroups
 * stores a cluster name and a bar index on each series view. _initAxis and the stacked-value
 * lookup read those values later, so the cluster analysis has to run first. The point space policy
 * is built only in _layoutContent, so _getPointSpacePolicy returns null before the first layout.
 */
namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Generic bar plot view whose owner must be a plot list layout view; it creates
    /// _BarCartesianGroupView groups and uses IBarCartesianPointView points.
    /// </summary>
    public class _BarCartesianPlotView<TOwnerView> : _BaseCartesianPlotView<TOwnerView, ICartesianGroupView, ICartesianSeriesView, IBarCartesianPointView>, IBarCartesianPlotView, ICartesianPlotView, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel where TOwnerView : IPlotListLayoutView {
        /// <summary>
        /// Null means not yet computed; this class fills it only inside _barWidth and never clears
        /// it afterwards. The three fields below behave the same way.
        /// </summary>
        private double? cachedBarWidth;
        private double? cachedBarBottom;
        private double? cachedBarTop;
        private double? cachedBarOverlap;
        /// <summary>
        /// Stacked display values, keyed first by a series' bar index in its cluster and then by a
        /// point's x value index. It is built lazily on the first call to _getStackedValueByPoint.
        /// </summary>
        private _Map<double, _Map<double, global::System.Collections.Generic.List<double?>>> stackedValues;
        /// <summary>
        /// Created lazily by _getBarPointViewRender and reused after that.
        /// </summary>
        private IViewRender barPointViewRender;
        /// <summary>
        /// Rebuilt at the start of every _layoutContent call.
        /// </summary>
        private IPointSpacePolicy pointSpacePolicy;
        public _BarCartesianPlotView(TOwnerView layoutView, ICartesianPlotDefinition definition, ICartesianPlotDataModel plotData) : base(layoutView, definition, plotData) {
            cachedBarWidth = null;
            this.cachedBarBottom = null;
            this.cachedBarTop = null;
            cachedBarOverlap = null;
            this.stackedValues = null;
            this.pointSpacePolicy = null;
        }
        protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data) {
            return new _BarCartesianGroupView(this, data);
        }
        /// <summary>
        /// Cartesian mode gets a label render bound to this view; the other axis modes get a radial
        /// render that takes only the overlapping-labels setting.
        /// </summary>
        public override IDataLabelsRender _getDataLabelsRender() {
            if (_getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Cartesian) {
                return new _CartesianBarDataLabelsRender(this);
            }
            return new _RadialBarDataLabelsRender(_dataPointDataLabelOption().overlappingLabels);
        }
        public IPointSpacePolicy _getPointSpacePolicy() {
            return pointSpacePolicy;
        }
        public GrapeCity.DataVisualization.Options.IPlotBarOption _plotBarOption() {
            return _definition._plotConfigOption.bar;
        }
        public GrapeCity.DataVisualization.Options.IBarOption _globalBarOption() {
            return _definition._dvConfigOption.bar;
        }
        /// <summary>
        /// Starts from the larger of the bottom and top widths, then takes the max with an explicit
        /// plot width (or, if none, a global width). A plugin-selected policy turns that into the
        /// final value, and the result is cached. Example: only the plot width is set, to 0.5;
        /// bottom and top both fall back to 0.5, so the width going into the policy is 0.5.
        /// </summary>
        public double _barWidth() {
            double? width;
            if (cachedBarWidth != null) {
                return (double) cachedBarWidth;
            }
            // A plain bar, or a Default-type funnel, seeds the width from bottom and top. EqualBar
            // and Bar funnels start from null, so only an explicit width option feeds the max.
            // _isFunnel itself reads _barBottom and _barTop, which do not call back into
            // _barWidth.
            if (!_isFunnel() || _globalBarOption().funnelType == GrapeCity.DataVisualization.Options.FunnelType.Default) {
                width = GrapeCity.DataVisualization.TypeScript.Math.Max(_barBottom(), _barTop());
            } else {
                width = null;
            }
            if (_plotBarOption().width != null && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(_plotBarOption().width)) {
                width = GrapeCity.DataVisualization.TypeScript.Math.max(new double?[] { _plotBarOption().width, width });
            } else if (_globalBarOption().width != null && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(_globalBarOption().width)) {
                width = GrapeCity.DataVisualization.TypeScript.Math.max(new double?[] { _globalBarOption().width, width });
            }
            // The policy is applied only once per cached value, because later calls return at the
            // cache check above.
            IBarWidthOptionPolicy policy = _BuildInBarWidthOptionPolicyBuilderCollection._defaultBuildInBarWidthOptionPolicyBuilders()._barWidthOptionPolicy(_definition._plotConfigOption.plugins, _definition._pluginCollection);
            cachedBarWidth = policy.buildBarWidthOption(this, width);
            return (double) cachedBarWidth;
        }
        /// <summary>
        /// The fallback chain is plot bottomWidth, global bottomWidth, plot width, global width.
        /// The chain stops at the first non-null value, even if it is NaN, and NaN or all-null
        /// gives 0.7. Anything else is clamped to [0, 1]: 1.4 becomes 1 and -0.2 becomes 0.
        /// </summary>
        public double _barBottom() {
            double? bottomWidth;
            if (this.cachedBarBottom != null) {
                return (double) this.cachedBarBottom;
            }
            bottomWidth = _plotBarOption().bottomWidth;
            if (bottomWidth == null) {
                bottomWidth = _globalBarOption().bottomWidth;
            }
            if (bottomWidth == null) {
                bottomWidth = _plotBarOption().width;
            }
            if (bottomWidth == null) {
                bottomWidth = _globalBarOption().width;
            }
            if (bottomWidth == null || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(bottomWidth)) {
                this.cachedBarBottom = 0.7;
            } else {
                if (bottomWidth > 1) {
                    bottomWidth = 1;
                }
                if (bottomWidth < 0) {
                    bottomWidth = 0;
                }
                this.cachedBarBottom = (double) bottomWidth;
            }
            return (double) this.cachedBarBottom;
        }
        /// <summary>
        /// Mirrors _barBottom using topWidth. It has the same fallback to the plain width options,
        /// the same 0.7 default and the same [0, 1] clamp.
        /// </summary>
        public double _barTop() {
            double? topWidth;
            if (this.cachedBarTop != null) {
                return (double) this.cachedBarTop;
            }
            topWidth = _plotBarOption().topWidth;
            if (topWidth == null) {
                topWidth = _globalBarOption().topWidth;
            }
            if (topWidth == null) {
                topWidth = _plotBarOption().width;
            }
            if (topWidth == null) {
                topWidth = _globalBarOption().width;
            }
            if (topWidth == null || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(topWidth)) {
                this.cachedBarTop = 0.7;
            } else {
                if (topWidth > 1) {
                    topWidth = 1;
                }
                if (topWidth < 0) {
                    topWidth = 0;
                }
                this.cachedBarTop = (double) topWidth;
            }
            return (double) this.cachedBarTop;
        }
        /// <summary>
        /// Unlike the other settings, this one is neither cached nor clamped. It is 0 when both
        /// options are null or the chosen one is NaN.
        /// </summary>
        public double _neckHeight() {
            double? neckHeight = _plotBarOption().neckHeight;
            if (neckHeight == null) {
                neckHeight = _globalBarOption().neckHeight;
            }
            if (neckHeight == null || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(neckHeight)) {
                return 0;
            }
            return (double) neckHeight;
        }
        /// <summary>
        /// Plot overlap, then global overlap. A null or NaN value gives 0, and everything else is
        /// clamped to [-1, 1]. _getWidth uses the result to spread bars apart or merge them.
        /// </summary>
        public double _barOverlap() {
            double? overlap;
            if (cachedBarOverlap != null) {
                return (double) cachedBarOverlap;
            }
            overlap = _plotBarOption().overlap;
            if (overlap == null) {
                overlap = _globalBarOption().overlap;
            }
            if (overlap == null || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(overlap)) {
                cachedBarOverlap = 0;
            } else {
                if (overlap > 1) {
                    overlap = 1;
                }
                if (overlap < -1) {
                    overlap = -1;
                }
                cachedBarOverlap = (double) overlap;
            }
            return (double) cachedBarOverlap;
        }
        public void _resetClusterGroups(_Map<string, _Map<string, double>> clusterGroups) {
            _analysisClusterGroups(clusterGroups);
        }
        /// <summary>
        /// For every series that is not filtered, and is not all-null under an excludeNulls value
        /// definition, this finds its cluster name and a key from the cluster key builders. Each
        /// new key in a cluster gets the next index in first-seen order, so keys a, b, a give
        /// indices 0, 1, 0, and the two "a" series share a bar slot. The passed map is mutated, so
        /// keys already present keep their indices.
        /// </summary>
        public void _analysisClusterGroups(_Map<string, _Map<string, double>> clusterGroups) {
            ClusterKeyProvider provider = new ClusterKeyProvider();
            provider.owner = this;
            provider.clusterKeyBuilders = _BuildInClusterKeyBuilderCollection._defaultBuildInClusterKeyBuilders()._clusterKeyBuilders(_definition._plotConfigOption.plugins, _definition._pluginCollection);
            // Wraps the provider so the first non-null key from the plugin-selected builders is
            // used.
            LabelFormatter buildClusterKey = new LabelFormatter(provider.BuildClusterKey);
            foreach (ICartesianGroupView groupView in _groupViews) {
                foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews()) {
                    if (seriesView._isFiltered()) {
                        continue;
                    }
                    ICartesianSeriesDataModel seriesData = seriesView._getCartesianSeriesDataModel();
                    IValueEncodingDefinition def = seriesData._valueDefinition();
                    if (def != null && def._excludeNulls && seriesData._isNulls()) {
                        continue;
                    }
                    string cluster = _getGroupCluster(seriesData);
                    _Map<string, double> clusterMap;
                    if (clusterGroups._has(cluster)) {
                        clusterMap = clusterGroups._get(cluster);
                    } else {
                        clusterMap = new _Map<string, double>();
                        // The cluster entry is created even if the key below turns out to be null.
                        clusterGroups._set(cluster, clusterMap);
                    }
                    string key = buildClusterKey.Invoke(this, seriesData);
                    if (key == null) {
                        // A series with no key gets no cluster or bar index in this pass.
                        continue;
                    }
                    double index;
                    if (clusterMap._has(key)) {
                        index = clusterMap._get(key);
                    } else {
                        // The current size is used as the index before insertion, so indices stay
                        // contiguous from 0.
                        index = clusterMap._size;
                        clusterMap._set(key, index);
                    }
                    (seriesView as _BarCartesianSeriesView)._setCluster(cluster);
                    (seriesView as _BarCartesianSeriesView)._setBarIndexInCluster(index);
                }
            }
        }
        /// <summary>
        /// A group matches on the value field identifier plus either an equal detail key, or no
        /// detail value and a null group key. The first matching group wins. Unmatched series get
        /// the empty string, so they all share one default cluster.
        /// </summary>
        private string _getGroupCluster(ICartesianSeriesDataModel dataSeries) {
            string cluster = null;
            global::System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IBarGroupOption> groups = _plotBarOption().groups;
            if (groups != null && groups.Count > 0 && dataSeries._valueDefinition() != null) {
                string valueField = dataSeries._valueDefinition()._getIdentifier();
                foreach (GrapeCity.DataVisualization.Options.IBarGroupOption group in groups) {
                    if (valueField == group.valueField && dataSeries._detailValue() != null && _OptionUtility._isDataEqualsConfigData(dataSeries._detailValue()._key(), group.key)) {
                        cluster = group.cluster;
                        break;
                    }
                    if (valueField == group.valueField && dataSeries._detailValue() == null && group.key == (GrapeCity.DataVisualization.Options.DataValueType) null) {
                        cluster = group.cluster;
                        break;
                    }
                }
            }
            if (cluster == null) {
                return "";
            }
            return cluster;
        }
        /// <summary>
        /// Uses the same matching rules as _getGroupCluster but returns the matched group's width.
        /// It returns null when there are no groups, no value definition or no match, and _initAxis
        /// then falls back to _barWidth.
        /// </summary>
        public double? __getClusterWidth(ICartesianSeriesDataModel dataSeries) {
            global::System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IBarGroupOption> groups = _plotBarOption().groups;
            if (groups == null) {
                return null;
            }
            if (dataSeries._valueDefinition() == null) {
                return null;
            }
            string valueField = dataSeries._valueDefinition()._getIdentifier();
            foreach (GrapeCity.DataVisualization.Options.IBarGroupOption group in groups) {
                if (valueField == group.valueField && dataSeries._detailValue() != null && _OptionUtility._isDataEqualsConfigData(dataSeries._detailValue()._key(), group.key)) {
                    return group.width;
                }
                if (valueField == group.valueField && dataSeries._detailValue() == null && group.key == (GrapeCity.DataVisualization.Options.DataValueType) null) {
                    return group.width;
                }
            }
            return null;
        }
        protected override void _prepareDataLabelOverlay() {
            GrapeCity.DataVisualization.Options.IDataLabelOption labelOption = _dataPointDataLabelOption();
            // In Cartesian mode, Auto overlapping labels become Show before the base preparation
            // runs. The shared option object is changed in place.
            if (_getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Cartesian && labelOption.overlappingLabels == GrapeCity.DataVisualization.Options.OverlappingLabels.Auto) {
                labelOption.overlappingLabels = GrapeCity.DataVisualization.Options.OverlappingLabels.Show;
            }
            base._prepareDataLabelOverlay();
        }
        /// <summary>
        /// True only for Cartesian plots that are not funnels.
        /// </summary>
        public virtual bool _isRectangleBar() {
            if (_getAxisMode() != GrapeCity.DataVisualization.Options.AxisMode.Cartesian) {
                return false;
            }
            if (_isFunnel()) {
                return false;
            }
            return true;
        }
        protected override bool _isExpandAxis(IAxisView axisView) {
            // When the radial axes are swapped, the axis is not expanded for an ordinal scale, for
            // category data, or when any x field is a string or boolean field. Every other case
            // defers to the base class.
            if (_getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Radial && _swapAxes()) {
                if (axisView._getDefinition()._option.scale != null && axisView._getDefinition()._option.scale.type == GrapeCity.DataVisualization.Options.ValueScaleType.Ordinal) {
                    return false;
                }
                if (_dataModel is ICartesianCategoryPlotDataModel) {
                    return false;
                }
                foreach (IValueEncodingDefinition valueDefinition in _definition._valueDefinitions()) {
                    IXyValueEncodingDefinition xyDefinition = valueDefinition as IXyValueEncodingDefinition;
                    if (xyDefinition == null) {
                        continue;
                    }
                    IXFieldEncodingDefinition xFieldDefinition = xyDefinition._getXFieldEncodingDefinition();
                    IDataField dataField = xFieldDefinition._getXDataFieldDefinition()._dataField;
                    if (dataField is IStringDataField || dataField is IBooleanDataField) {
                        return false;
                    }
                }
            }
            return base._isExpandAxis(axisView);
        }
        protected override double _xPadding() {
            // Category data gets half a slot in Cartesian mode, in swapped radial mode and in any
            // unswapped mode. Only swapped modes other than Cartesian and radial fall through to
            // the loop.
            if (_dataModel is ICartesianCategoryPlotDataModel) {
                if (_getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Cartesian) {
                    return 0.5;
                }
                if (_getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Radial && _swapAxes()) {
                    return 0.5;
                }
                if (!_swapAxes()) {
                    return 0.5;
                }
            }
            foreach (IValueEncodingDefinition valueDefinition in _definition._valueDefinitions()) {
                IXyValueEncodingDefinition xyDefinition = valueDefinition as IXyValueEncodingDefinition;
                if (xyDefinition == null) {
                    continue;
                }
                IDataField dataField = xyDefinition._getXFieldEncodingDefinition()._getXDataFieldDefinition()._dataField;
                // Cartesian, radial and unswapped polygonal modes qualify, and the first
                // qualifying xy definition that returns below decides the padding.
                bool applies = _getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Cartesian
                    || _getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Radial
                    || (_getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Polygonal && !_swapAxes());
                if (!applies) {
                    continue;
                }
                if (_xAxisView() != null && _xAxisView()._scaleModel._scale is IOrdinalAxisScale) {
                    return 0.5;
                }
                if (dataField is INumberDataField || dataField is IDateDataField) {
                    double? minDimension = _minDistanceInDimensionValues();
                    if (minDimension != null) {
                        // Half the smallest gap between dimension values. For example, a gap of 10
                        // gives 5, so the edge bars are not clipped.
                        return 0.5 * (double) minDimension;
                    }
                    return 0.5;
                }
            }
            return base._xPadding();
        }
        /// <summary>
        /// An empty override, so the base class's fit-range padding analysis does not run for bar
        /// plots.
        /// </summary>
        protected override void _analysisFitRangePadding() {
        }
        protected override void _afterAttachCoordinateSystem() {
            base._afterAttachCoordinateSystem();
            // Runs after the coordinate system is attached, because it adjusts the group
            // dimensions that the attachment provides.
            _percentageDimension();
        }
        /// <summary>
        /// Only for percentage plots, this stretches each linear Y dimension to include zero. A min
        /// of 20 becomes 0, a max of -5 becomes 0, and a null min or max is left unchanged because
        /// the comparison is false.
        /// </summary>
        public void _percentageDimension() {
            if (!(_isPercentage())) {
                return;
            }
            foreach (ICartesianGroupDataModel group in _dataModel._groups()) {
                IDimension dimension = group.Y();
                if (!(dimension is ILinearDimension)) {
                    continue;
                }
                ILinearDimension linearDimension = dimension as ILinearDimension;
                double? dmin = linearDimension._min();
                if (dmin > 0) {
                    linearDimension._setMin(0);
                }
                double? dmax = linearDimension._max();
                if (dmax < 0) {
                    linearDimension._setMax(0);
                }
            }
        }
        protected override global::System.Collections.Generic.List<IOverlayView> _createOverlayViews() {
            global::System.Collections.Generic.List<IOverlayView> overlayViews = base._createOverlayViews();
            // Adds a waterfall overlay only when a plugin builder is found and it returns a view;
            // otherwise the base overlays are returned unchanged.
            IOverlayDefinition builder = _BuildInWaterfallOverlayDefinitionBuilderCollection._builders()._waterfall(_getDefinition(), _getDefinition()._plotConfigOption.plugins, _getDefinition()._pluginCollection);
            if (builder == null) {
                return overlayViews;
            }
            IOverlayView overlayView = builder._buildOverlayView(this);
            if (overlayView != null) {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IOverlayView>(overlayViews, overlayView);
            }
            return overlayViews;
        }
        /// <summary>
        /// EqualBar and Bar always count as funnels. Default counts as one only when the bottom and
        /// top widths differ, for example 0.7 and 0.3.
        /// </summary>
        public bool _isFunnel() {
            GrapeCity.DataVisualization.Options.FunnelType funnelType = _globalBarOption().funnelType;
            if (funnelType == GrapeCity.DataVisualization.Options.FunnelType.Default && this._barBottom() != this._barTop()) {
                return true;
            }
            if (funnelType == GrapeCity.DataVisualization.Options.FunnelType.EqualBar) {
                return true;
            }
            if (funnelType == GrapeCity.DataVisualization.Options.FunnelType.Bar) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Never a pie in Cartesian mode. A group counts toward a pie when its category side (y if
        /// swapped, x otherwise) has no value definition or has a category or ordinal dimension
        /// with at most one entry. At least one group must qualify, and the coordinate system's bar
        /// extension must also report exactly one cluster.
        /// </summary>
        public bool _isPie() {
            if (this._getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Cartesian) {
                return false;
            }
            bool result = false;
            foreach (ICartesianGroupDataModel groupDataModel in _dataModel._groups()) {
                IDimension dimension = _swapAxes() ? groupDataModel.Y() : groupDataModel.X();
                IValueEncodingDefinition valueDefinition = _swapAxes() ? groupDataModel._yValueDefinition() : groupDataModel._xValueDefinition();
                if (valueDefinition == null) {
                    result = true;
                    continue;
                }
                if (dimension is ICategoryDimension) {
                    // The non-short-circuit OR keeps any true result from an earlier group.
                    result = ((ICategoryDimension) dimension)._count() <= 1 | result;
                } else if (dimension is IOrdinalDimension) {
                    result = ((IOrdinalDimension) dimension)._count() <= 1 | result;
                }
            }
            if (!result) {
                return false;
            }
            return _BarExtension._barExtension(_cartesianCoordinateSystemView())._cluster() == 1;
        }
        public IViewRender _getBarPointViewRender() {
            if (this.barPointViewRender == null) {
                // Looks up the "Point" render through the view render builders and the plot's
                // plugins, and keeps it for later calls.
                this.barPointViewRender = _BuildInViewRenderBuilderCollection._defaultBuildInViewRenderBuilders()._viewRender("Point", this, _definition._plotOption.config.plugins, _definition._pluginCollection);
            }
            return this.barPointViewRender;
        }
        /// <summary>
        /// Returns null when the plot has no series views. Otherwise it divides the slot width
        /// (smallest value gap, or 1 if unknown, times barWidth) by clusterCount + overlap -
        /// overlap * clusterCount. With gap 1, barWidth 0.7 and 3 bars: overlap 0 gives 0.7/3 ≈
        /// 0.233, overlap 1 gives 0.7/1 so the bars coincide, and overlap -1 gives 0.7/5 = 0.14.
        /// </summary>
        public double? _getWidth(double clusterCount, double barWidth) {
            if (_CartesianPlotViewUtility._calculateSeriesViewCount(this) <= 0) {
                return null;
            }
            double? minDistance = _minDistanceInDimensionValues();
            if (minDistance == null) {
                minDistance = 1;
            }
            double width = (double) minDistance * barWidth;
            double divisor = clusterCount + _barOverlap() - _barOverlap() * clusterCount;
            return width / divisor;
        }
        /// <summary>
        /// Only unswapped polygonal or radial plots are adjusted. For each series it computes half
        /// the difference between its bar width and a full-width slot, and keeps the largest. Each
        /// group's radial axis offset is then lowered to that value if the current offset is
        /// bigger. Example: gap 1, one bar, overlap 0, width 0.7 gives (0.7 - 1) / 2 = -0.15.
        /// </summary>
        public override void _initAxis() {
            base._initAxis();
            if (this._getAxisMode() != GrapeCity.DataVisualization.Options.AxisMode.Polygonal && this._getAxisMode() != GrapeCity.DataVisualization.Options.AxisMode.Radial) {
                return;
            }
            if (this._swapAxes()) {
                return;
            }
            double offset = double.NaN;
            _BarExtension be = _BarExtension._barExtension(_cartesianCoordinateSystemView());
            foreach (ICartesianGroupView groupView in _groupViews) {
                foreach (ICartesianSeriesView barCartesianSeriesView in groupView._getCartesianSeriesViews()) {
                    IAxisView axisView = _horizontalAxisView();
                    // Log-scaled horizontal axes are skipped entirely, since the check does not
                    // depend on the series.
                    if (axisView != null && axisView._scaleModel._scale is ILogAxisScale) {
                        continue;
                    }
                    string cluster = (barCartesianSeriesView as _BarCartesianSeriesView)._getCluster();
                    double? wdt = __getClusterWidth(barCartesianSeriesView._getCartesianSeriesDataModel());
                    if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(wdt) || wdt == null) {
                        // A per-cluster width from the bar groups takes priority over the general
                        // bar width.
                        wdt = _barWidth();
                    }
                    double? widthValue = _getWidth(be._clusterCount(cluster), (double) wdt);
                    double? widthValue2 = _getWidth(be._clusterCount(cluster), 1);
                    if (widthValue == null || widthValue2 == null) {
                        continue;
                    }
                    double num = ((double) widthValue - (double) widthValue2) / 2;
                    if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(offset) || offset < num) {
                        offset = num;
                    }
                }
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(offset)) {
                return;
            }
            foreach (ICartesianGroupView groupView in _groupViews) {
                // In these modes the horizontal axis is cast to a radial axis view.
                IRadialAxisView radialAxisView = (IRadialAxisView) groupView._horizontalAxisView();
                if (offset < radialAxisView._getRadiusOffset()) {
                    radialAxisView._setRadiusOffset(offset);
                }
            }
        }
        /// <summary>
        /// For pies, a value above the x origin points to +1 and anything at or below it points to
        /// -1, flipped when the x scale is reversed. With origin 0 and not reversed, 0 gives -1 and
        /// 3 gives 1.
        /// </summary>
        public override double _xAxisDirection(double value) {
            if (!_isPie()) {
                return base._xAxisDirection(value);
            }
            bool reversed = this._xAxisView()._scaleModel._getReversed();
            bool positive = !(value <= this._xOrigin());
            if (reversed) {
                positive = !positive;
            }
            if (positive) {
                return 1;
            }
            return -1;
        }
        /// <summary>
        /// The first call builds the whole stacked-value table. The lookup then goes through the
        /// series' bar index and the point's x value index, and returns null when either is
        /// missing. It relies on the bar indices from _analysisClusterGroups, and the table is not
        /// rebuilt afterwards.
        /// </summary>
        public global::System.Collections.Generic.List<double?> _getStackedValueByPoint(IBarCartesianPointView pointView) {
            if (this.stackedValues == null) {
                this.stackedValues = new _Map<double, _Map<double, global::System.Collections.Generic.List<double?>>>();
                this._traverseCartesianGroupView<ITraverseContext>(new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>(this._collectStackedValues), null);
            }
            double barIndex = (pointView._getCartesianSeriesView() as IBarCartesianSeriesView)._getBarIndexInCluster();
            double? xValue = pointView._getXValueIndex();
            _Map<double, global::System.Collections.Generic.List<double?>> map = this.stackedValues._get(barIndex);
            if (map == null) {
                return null;
            }
            if (xValue == null) {
                return null;
            }
            return map._get((double) xValue);
        }
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
            // The point space policy is rebuilt from the plugins before each layout, so later
            // readers see the policy for the current layout.
            this.pointSpacePolicy = _BuildInPointSpacePolicyBuilderCollection._buildInPointSpacePolicyBuilders()._pointSpacePolicy(this, _definition._plotConfigOption.plugins, _definition._pluginCollection);
            base._layoutContent(render, rectangle, context);
        }
        /// <summary>
        /// Uses the same series filtering as the cluster analysis. Each point's display value is
        /// appended to the list for its bar index and x value index, in group, series and point
        /// order. A list is created even when the point has no display value.
        /// </summary>
        private void _collectStackedValues(ICartesianGroupView groupView, ITraverseContext context) {
            foreach (ICartesianSeriesView barCartesianSeriesView in groupView._getCartesianSeriesViews()) {
                if (barCartesianSeriesView._isFiltered()) {
                    continue;
                }
                ICartesianSeriesDataModel model = barCartesianSeriesView._getCartesianSeriesDataModel();
                IValueEncodingDefinition valueDef = model._valueDefinition();
                if (valueDef != null && valueDef._excludeNulls && model._isNulls()) {
                    continue;
                }
                double number = (barCartesianSeriesView as IBarCartesianSeriesView)._getBarIndexInCluster();
                _Map<double, global::System.Collections.Generic.List<double?>> map = this.stackedValues._get(number);
                if (map == null) {
                    map = new _Map<double, global::System.Collections.Generic.List<double?>>();
                    this.stackedValues._set(number, map);
                }
                foreach (ICartesianPointView cartesianPointView in barCartesianSeriesView._getCartesianPointViews()) {
                    double? xNumberValue = cartesianPointView._getXValueIndex();
                    if (xNumberValue == null) {
                        continue;
                    }
                    global::System.Collections.Generic.List<double?> valueArray = map._get((double) xNumberValue);
                    if (valueArray == null) {
                        valueArray = new global::System.Collections.Generic.List<double?>();
                        map._set((double) xNumberValue, valueArray);
                    }
                    INumberStackValue numberStack = cartesianPointView._getDisplayValue();
                    if (numberStack == null) {
                        continue;
                    }
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double?>(valueArray, numberStack.value);
                }
            }
        }
        /// <summary>
        /// Holds the plugin cluster key builders and the owning view. BuildClusterKey asks each
        /// builder in order, passing the owner's axis mode, returns the first non-null key, and
        /// returns null if none gives one.
        /// </summary>
        private sealed class ClusterKeyProvider {
            public global::System.Collections.Generic.List<IClusterKeyBuilder> clusterKeyBuilders;
            public _BarCartesianPlotView<TOwnerView> owner;
            public ClusterKeyProvider() {
            }
            internal string BuildClusterKey(IBarCartesianPlotView plotView, ICartesianSeriesDataModel seriesData) {
                foreach (IClusterKeyBuilder clusterKeyBuilder in clusterKeyBuilders) {
                    string result = clusterKeyBuilder._buildClusterKey(plotView, seriesData, this.owner._getAxisMode());
                    if (result != null) {
                        return result;
                    }
                }
                return null;
            }
        }
    }
}
