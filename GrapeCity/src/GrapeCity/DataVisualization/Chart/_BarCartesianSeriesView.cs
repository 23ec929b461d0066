/*
 * Builds the point views of a bar series on a cartesian chart. For each point it picks a
 * rectangular, range, radial, polygonal or one of three funnel views, based on the axis mode, the
 * y-value encoding and the bar funnelType option. Bar widths are read from the plot-level bar
 * options first and the global ones second, then cached in two nullable fields on first use. Those
 * widths also decide whether a Default funnel is drawn as a funnel at all. The series also holds a
 * cluster name and its bar index within that cluster, which other code sets and reads through
 * accessor pairs.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BarCartesianSeriesView : _BaseCartesianSeriesView<ICartesianGroupView, IBarCartesianPointView>, IBarCartesianSeriesView
    {
        /// <summary>
        /// Caches for _barBottom and _barTop; null means not yet computed, and once set the options
        /// are not read again by those methods.
        /// </summary>
        double? actualBarBottomWidth = null;
        double? actualBarTopWidth = null;

        public _BarCartesianSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel data) : base(ownerView, data)
        {
            // Starts the series at index 0 in an unnamed (empty-string) cluster until
            // _setBarIndexInCluster and _setCluster are called.
            this.barIndexInCluster = 0;
            this.cluster = "";
        }

        protected override IBarCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            // Radial and Polygonal both route to _createRadialBarPointView, which checks the axis
            // mode again to choose between the polygonal and radial view.
            switch (_getAxisMode())
            {
                case Options.AxisMode.Radial:
                    return _createRadialBarPointView(seriesView, data);
                case Options.AxisMode.Polygonal:
                    return _createRadialBarPointView(seriesView, data);
            }

            // This uses the same funnel conditions that follow, so a non-funnel series goes
            // straight to an ordinary bar view.
            if (!_isFunnel())
            {
                return _createBarPointView(seriesView, data);
            }

            var funnelType = _globalBarOption().funnelType;
            // A Default funnel only tapers when bottom and top widths differ; for example bottom
            // 0.7 and top 0.3 give a funnel view, while 0.7 and 0.7 fall through to a plain bar.
            if (funnelType == Options.FunnelType.Default && _barBottom() != _barTop())
            {
                return _createFunnelPointView(seriesView, data);
            }
            else if (funnelType == Options.FunnelType.EqualBar)
            {
                return _createEqualBarFunnelPointView(seriesView, data);
            }
            else if (funnelType == Options.FunnelType.Bar)
            {
                return _createBarFunnelPointView(seriesView, data);
            }
            else
            {
                return _createBarPointView(seriesView, data);
            }
        }

        protected _BarXyCartesianPointView _createBarPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            var yValueDefinition = _getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            // A range y-encoding produces a range bar, with the point data cast to
            // IRangeValuePointDataModel by "as". Any other encoding gets an ordinary XY bar.
            if (yValueDefinition is IRangeValueEncodingDefinition)
            {
                // The index passed is the number of point views the series holds at the moment
                // this view is created.
                return new _RangeBarCartesianPointView(seriesView, (data as IRangeValuePointDataModel), seriesView._getPointViews().Count, _getCartesianPlotView()._pointViewLayouter, null);
            }
            return new _BarXyCartesianPointView(seriesView, data, seriesView._getPointViews().Count, _getCartesianPlotView()._pointViewLayouter, null);
        }

        protected IBarRadialCartesianPointView _createRadialBarPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            if (_getAxisMode() == Options.AxisMode.Polygonal)
            {
                return new _PolygonalBarCartesianPointView(seriesView, data, seriesView._getPointViews().Count, _getCartesianPlotView()._pointViewLayouter, null);
            }
            return new _BarRadialCartesianPointView(seriesView, data, seriesView._getPointViews().Count, _getCartesianPlotView()._pointViewLayouter, null);
        }

        protected _FunnelCartesianPointView _createFunnelPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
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
        /// True for EqualBar and Bar regardless of widths, and for Default only when the resolved
        /// bottom and top widths differ.
        /// </summary>
        public bool _isFunnel()
        {
            var funnelType = _globalBarOption().funnelType;
            if (funnelType == Options.FunnelType.Default && _barBottom() != _barTop())
            {
                return true;
            }
            if (funnelType == Options.FunnelType.EqualBar)
            {
                return true;
            }
            if (funnelType == Options.FunnelType.Bar)
            {
                return true;
            }
            return false;
        }

        public IBarOption _globalBarOption()
        {
            return _getDefinition()._dvConfigOption.bar;
        }

        public IPlotBarOption _plotBarOption()
        {
            return _getDefinition()._plotConfigOption.bar;
        }

        /// <summary>
        /// Resolves the bar's bottom width as a fraction. Lookup order is plot bottomWidth, global
        /// bottomWidth, plot width, then global width, and the first non-null value is used.
        /// </summary>
        public double _barBottom()
        {
            if (this.actualBarBottomWidth != null)
            {
                return (double)this.actualBarBottomWidth;
            }

            double? barBottomWidth = _plotBarOption().bottomWidth;
            if (barBottomWidth == null)
            {
                barBottomWidth = _globalBarOption().bottomWidth;
            }
            if (barBottomWidth == null)
            {
                barBottomWidth = _plotBarOption().width;
            }
            if (barBottomWidth == null)
            {
                barBottomWidth = _globalBarOption().width;
            }

            // A missing or NaN width defaults to 0.7; otherwise the value is clamped into 0 to 1,
            // so 1.4 becomes 1 and -0.2 becomes 0.
            if (barBottomWidth == null || Functions.isNaN(barBottomWidth))
            {
                this.actualBarBottomWidth = 0.7;
            }
            else
            {
                if (barBottomWidth > 1)
                {
                    barBottomWidth = 1;
                }
                if (barBottomWidth < 0)
                {
                    barBottomWidth = 0;
                }
                this.actualBarBottomWidth = barBottomWidth.Value;
            }

            return (double)this.actualBarBottomWidth;
        }

        /// <summary>
        /// Same lookup and clamping as _barBottom, but starting from topWidth; with only width 0.5
        /// set, both ends resolve to 0.5, so a Default funnel stays a plain bar.
        /// </summary>
        public double _barTop()
        {
            if (this.actualBarTopWidth != null)
            {
                return (double)this.actualBarTopWidth;
            }

            double? barTopWidth = _plotBarOption().topWidth;
            if (barTopWidth == null)
            {
                barTopWidth = _globalBarOption().topWidth;
            }
            if (barTopWidth == null)
            {
                barTopWidth = _plotBarOption().width;
            }
            if (barTopWidth == null)
            {
                barTopWidth = _globalBarOption().width;
            }

            if (barTopWidth == null || Functions.isNaN(barTopWidth))
            {
                this.actualBarTopWidth = 0.7;
            }
            else
            {
                if (barTopWidth > 1)
                {
                    barTopWidth = 1;
                }
                if (barTopWidth < 0)
                {
                    barTopWidth = 0;
                }
                this.actualBarTopWidth = barTopWidth.Value;
            }

            return (double)this.actualBarTopWidth;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
        }

        /// <summary>
        /// Position of this series' bars inside its cluster, stored as a double and starting at 0.
        /// </summary>
        private double barIndexInCluster;

        public double _getBarIndexInCluster()
        {
            return this.barIndexInCluster;
        }

        public void _setBarIndexInCluster(double value)
        {
            this.barIndexInCluster = value;
        }

        /// <summary>
        /// Name of the cluster this series belongs to; starts as an empty string.
        /// </summary>
        private string cluster;

        public string _getCluster()
        {
            return cluster;
        }

        public void _setCluster(string value)
        {
            cluster = value;
        }
    }

}
