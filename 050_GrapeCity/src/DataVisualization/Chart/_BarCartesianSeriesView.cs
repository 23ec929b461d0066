/*
 * Builds the point views of a bar series, picking radial, polygonal, plain, range, funnel,
 * equal-bar funnel or bar funnel views from the axis mode, the y value definition and the bar
 * options. The funnel choice rests on _barBottom and _barTop, which resolve bottom and top width
 * fractions from plot and global options, clamp them to 0..1, default to 0.7 and cache the result.
 * When the two widths differ, the Auto funnel type yields a tapered funnel, otherwise a plain bar.
 * The series also keeps a cluster name and its bar index in that cluster through plain getter and
 * setter pairs.
 */
using GrapeCity.DataVisualization.Options;
using System;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BarCartesianSeriesView : _BaseCartesianSeriesView<ICartesianGroupView, IBarCartesianPointView>, IBarCartesianSeriesView, ICartesianSeriesView, ISeriesView, IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
    {
        /// <summary>
        /// Cached results of _barBottom and _barTop; null until the first call and never cleared
        /// here, so option changes made after that call do not reach this view.
        /// </summary>
        private double? _bottomWidthCache;
        private double? _topWidthCache;
        /// <summary>
        /// Position of this series inside its cluster, stored as a double and starting at 0.
        /// </summary>
        double _barIndexInCluster = 0;
        string _cluster = "";
        public _BarCartesianSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel data) : base(ownerView, data)
        {

        }
        /// <summary>
        /// Radial and polygonal axis modes win over any funnel setting. Elsewhere funnel views are
        /// made only when _isFunnel holds, and every case that falls through ends in a plain bar
        /// view.
        /// </summary>
        protected override IBarCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            var axisMode = this._getAxisMode(); switch (axisMode)
            {
                case GrapeCity.DataVisualization.Options.AxisMode.Radial:
                case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
                    return this._createRadialBarPointView(seriesView, data);
            }
            if (!this._isFunnel())
            {
                return this._createBarPointView(seriesView, data);
            }
            var funnelType = this._globalBarOption().funnelType;
            switch (funnelType)
            {
                case GrapeCity.DataVisualization.Options.FunnelType.Auto:
                    // Auto tapers only when the widths differ, e.g. bottom 0.7 and top 0.3; with
                    // both at 0.7 the break leads to the plain bar view at the end.
                    if (this._barBottom() != this._barTop())
                    {
                        return this._createFunnelPointView(seriesView, data);
                    }
                    break;
                case GrapeCity.DataVisualization.Options.FunnelType.EqualBar:
                    return this._createEqualBarFunnelPointView(seriesView, data);
                case GrapeCity.DataVisualization.Options.FunnelType.Bar:
                    return this._createBarFunnelPointView(seriesView, data);
            }
            return this._createBarPointView(seriesView, data);
        }
        protected _BarXyCartesianPointView _createBarPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            // A range y value definition gets a range bar view with the data cast to
            // IRangeValuePointDataModel. The new point's index is the count of point views already
            // in the series, so points are numbered in creation order.
            var valueDefinition = this._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            if (valueDefinition is IRangeValueEncodingDefinition)
            {
                return new _RangeBarCartesianPointView(seriesView, data as IRangeValuePointDataModel, seriesView._getPointViews().Count, this._getCartesianPlotView()._pointViewLayouter, null);
            }
            return new _BarXyCartesianPointView(seriesView, data, seriesView._getPointViews().Count, this._getCartesianPlotView()._pointViewLayouter, null);
        }
        protected IBarRadialCartesianPointView _createRadialBarPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            if (this._getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Polygonal)
            {
                return new _PolygonalBarCartesianPointView(seriesView, data, seriesView._getPointViews().Count, this._getCartesianPlotView()._pointViewLayouter, null);
            }
            return new _BarRadialCartesianPointView(seriesView, data, seriesView._getPointViews().Count, this._getCartesianPlotView()._pointViewLayouter, null);
        }
        protected _FunnelCartesianPointView _createFunnelPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            // Funnel views are built without the plot's point view layouter, unlike bar and radial
            // views.
            return new _FunnelCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
        }
        protected _FunnelCartesianPointView _createEqualBarFunnelPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            return new _EqualBarFunnelCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
        }
        protected _BarFunnelPointView _createBarFunnelPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            return new _BarFunnelPointView(seriesView, data, seriesView._getPointViews().Count, null);
        }
        /// <summary>
        /// Follows the same rule as the funnel branch of _createCartesianPointView: Bar and
        /// EqualBar always count as funnel, Auto only when bottom and top widths differ, and any
        /// other type does not.
        /// </summary>
        public bool _isFunnel()
        {
            switch (this._globalBarOption().funnelType)
            {
                case GrapeCity.DataVisualization.Options.FunnelType.Bar:
                case GrapeCity.DataVisualization.Options.FunnelType.EqualBar:
                    return true;
                case GrapeCity.DataVisualization.Options.FunnelType.Auto:
                    return this._barBottom() != this._barTop();
            }
            return false;
        }
        /// <summary>
        /// Chart-wide bar options, the fallback when the plot's own bar options leave a value null.
        /// </summary>
        public GrapeCity.DataVisualization.Options.IBarOption _globalBarOption()
        {
            return this._getDefinition()._dvConfigOption.bar;
        }
        public GrapeCity.DataVisualization.Options.IPlotBarOption _plotBarOption()
        {
            return this._getDefinition()._plotConfigOption.bar;
        }

        /// <summary>
        /// Lookup order is plot bottomWidth, global bottomWidth, plot width, then global width, and
        /// the first non-null value wins. A NaN value, or null everywhere, gives 0.7; other values
        /// are clamped, so 1.4 becomes 1 and -0.2 becomes 0.
        /// </summary>
        public double _barBottom()
        {
            if (this._bottomWidthCache != null)
            {
                return (double)this._bottomWidthCache;
            }

            var width = this._plotBarOption().bottomWidth;
            if (width == null)
            {
                width = this._globalBarOption().bottomWidth;
            }
            if (width == null)
            {
                width = this._plotBarOption().width;
            }
            if (width == null)
            {
                width = this._globalBarOption().width;
            }

            if (width != null && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(width))
            {
                if (width > 1)
                {
                    width = 1;
                }
                if (width < 0)
                {
                    width = 0;
                }
                this._bottomWidthCache = (double)width;
            }
            else
            {
                this._bottomWidthCache = 0.7;
            }

            return (double)this._bottomWidthCache;
        }
        /// <summary>
        /// Same steps as _barBottom with topWidth first, so when neither top nor bottom width is
        /// set both resolve from the shared width, they come out equal, and Auto stays a plain bar.
        /// </summary>
        public double _barTop()
        {
            if (this._topWidthCache != null)
            {
                return (double)this._topWidthCache;
            }

            var width = this._plotBarOption().topWidth;
            if (width == null)
            {
                width = this._globalBarOption().topWidth;
            }
            if (width == null)
            {
                width = this._plotBarOption().width;
            }
            if (width == null)
            {
                width = this._globalBarOption().width;
            }

            if (width != null && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(width))
            {
                if (width > 1)
                {
                    width = 1;
                }
                if (width < 0)
                {
                    width = 0;
                }
                this._topWidthCache = (double)width;
            }
            else
            {
                this._topWidthCache = 0.7;
            }

            return (double)this._topWidthCache;
        }
        /// <summary>
        /// Adds nothing to the base layout; bar placement is left to the point views and the plot's
        /// layouter.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
        }
        public double _getBarIndexInCluster()
        {
            return this._barIndexInCluster;
        }
        public void _setBarIndexInCluster(double value)
        {
            this._barIndexInCluster = value;
        }
        public string _getCluster()
        {
            return this._cluster;
        }
        public void _setCluster(string value)
        {
            this._cluster = value;
        }
    }
}
