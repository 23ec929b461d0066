/*
 * Provides the base view for one bar in a cartesian chart: it works out the bar's x and y extent
 * in data units, picks its style, builds hover trackers, answers hit tests and draws itself.
 * Drawing and hit testing both go through the displayable pipeline that the constructor creates,
 * and queryInterface hands that pipeline to callers that ask for "IDisplayablePipeLine". Whether a
 * bar is alternate, meaning its value lies below its start, decides both which style it gets and
 * where its trackers are placed.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseBarCartesianPointView : _CartesianPointView, IDisplayable, IBarCartesianPointView, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel
    {
        /// <summary>
        /// Created once per view in the constructor; _drawView flushes it to render the bar, and
        /// _hitTest asks it whether a point lies inside.
        /// </summary>
        private readonly DisplayablePipeLine _displayablePipeLine;

        /// <summary>
        /// Creates the view of a bar; the bar itself is the first step of its drawing pipeline.
        /// </summary>
        public _BaseBarCartesianPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
            : base(ownerView, data, index, pointStyleBuilder)
        {
            this._displayablePipeLine = new DisplayablePipeLine(this);
        }
        /// <summary>
        /// altStyle is used only when it is configured and the bar is alternate; otherwise the
        /// plain style is used, even for an alternate bar.
        /// </summary>
        private IDataPointStyleOption _getDataPointStyleOption() 
        {
            if (_getDefinition()._plotConfigOption.altStyle != null && _isAlternate())
            {
                return _getDefinition()._plotConfigOption.altStyle;
            }
            else
            {
                return _getDefinition()._plotConfigOption.style;
            }
        }

        protected override _DataPointStyleOptionModel _createStyleModel() 
        {
            // The chosen point style is wrapped first, and the series style is then merged into
            // that same model, so the returned model carries both.
            var color = new _DataPointStyleOptionModel((this._getDataPointStyleOption()));
            var ico = this._getCartesianSeriesView()._getCartesianSeriesDataModel();
            _DataPointStyleOptionExtension._mergeToInternalDataPointStyleOption(color, ico._seriesStyle());
            return color;
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Only this exact name returns the pipeline; every other name falls through to the
            // base view.
            if (name == "IDisplayablePipeLine") 
            {
                return this._displayablePipeLine;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// Default drawing does nothing and _contains never matches, so subclasses supply the real
        /// shape.
        /// </summary>
        public virtual void _draw(IRender render, IRenderContext context) {}

        public virtual bool _contains(IPoint point) 
        {
            return false;
        }

        public override List<ITracker> _tracker()
        {
            var result = new List<ITracker>();
            // Each configured option may yield zero, one or two trackers; null or empty results
            // are skipped, and the rest are appended in option order.
            foreach (var option in this._getDefinition()._plotConfigOption.trackers)
            {
                var trackers = this._getTrackersWithOption(option);
                if (trackers != null && trackers.Count > 0)
                {
                    trackers.forEach((tracker) => { result.push(tracker); });
                }
            }
            return result;
        }

        protected virtual List<ITracker> _getTrackersWithOption(ITrackerOption option)
        {
            var rect = this._rectangle();
            // Auto trackers are built here only for a line x axis and for xy or range point
            // models; any other case falls through to the single base tracker.
            if (option.type == TrackerType.Auto)
            {
                var axisView = this._getCartesianGroupView()._xAxisView();
                if (axisView is ILineAxisView)
                {
                    var lineAxis = axisView as ILineAxisView;
                    var point = this._getCartesianPointDataModel();
                    if (point is IXyValuePointDataModel)
                    {
                        Point start_1, end_1;
                        // The line runs across the plot at the bar's value end: the top for a
                        // normal bar (its right edge when axes are swapped), and the bottom (or
                        // left edge) for an alternate bar that grows the other way. For example,
                        // with swapped axes and a bar spanning x 40..90, a normal bar gets a
                        // vertical line at x=90 from the plot's top to its bottom.
                        if (!this._isAlternate())
                        {
                            if (this._swapAxes())
                            {
                                var x = rect.right;
                                start_1 = new Point(x, lineAxis._plotRect().top);
                                end_1 = new Point(x, lineAxis._plotRect().bottom);
                            }
                            else
                            {
                                var y = rect.top;
                                start_1 = new Point(lineAxis._plotRect().left, y);
                                end_1 = new Point(lineAxis._plotRect().right, y);
                            }
                        }
                        else
                        {
                            if (this._swapAxes())
                            {
                                var x = rect.left;
                                start_1 = new Point(x, lineAxis._plotRect().top);
                                end_1 = new Point(x, lineAxis._plotRect().bottom);
                            }
                            else
                            {
                                var y = rect.bottom;
                                start_1 = new Point(lineAxis._plotRect().left, y);
                                end_1 = new Point(lineAxis._plotRect().right, y);
                            }
                        }
                        // The whole bar rectangle is passed as the region of the single track
                        // line.
                        return new List<ITracker>()
                        {
                            new _CartesianTrackLine(option as ITrackLineOption, start_1, end_1, rect)
                        };
                    }

                    // A range bar gets two lines, one at each end, and each line is paired with
                    // the half of the bar next to it. For example, with unswapped axes, top 20 and
                    // height 60, halfV_1 covers y 20..50 with a line at y=20, and halfV_2 covers y
                    // 50..80 with a line at y=80.
                    if (point is IRangeValuePointDataModel)
                    {
                        Rect halfV_1, halfV_2;
                        Point trackerTop_1, trackerBottom_1;
                        Point trackerTop_2, trackerBottom_2;
                        if (!this._swapAxes())
                        {
                            halfV_1 = new Rect(rect.left, rect.top, rect.width, rect.height / 2);
                            halfV_2 = new Rect(rect.left, rect.top + rect.height / 2, rect.width, rect.height / 2);
                            var bottom = rect.bottom;
                            var top = rect.top;
                            trackerTop_1 = new Point(lineAxis._plotRect().left, top);
                            trackerBottom_1 = new Point(lineAxis._plotRect().right, top);
                            trackerTop_2 = new Point(lineAxis._plotRect().left, bottom);
                            trackerBottom_2 = new Point(lineAxis._plotRect().right, bottom);
                        }
                        else
                        {
                            // With swapped axes, the right half pairs with the line at rect.right
                            // and the left half with the line at rect.left; the locals named
                            // bottom and top hold those x coordinates.
                            halfV_1 = new Rect(rect.left + rect.width / 2, rect.top, rect.width / 2, rect.height);
                            halfV_2 = new Rect(rect.left, rect.top, rect.width / 2, rect.height);
                            var bottom = rect.right;
                            var top = rect.left;
                            trackerTop_1 = new Point(bottom, lineAxis._plotRect().top);
                            trackerBottom_1 = new Point(bottom, lineAxis._plotRect().bottom);
                            trackerTop_2 = new Point(top, lineAxis._plotRect().top);
                            trackerBottom_2 = new Point(top, lineAxis._plotRect().bottom);
                        }

                        return new List<ITracker>() {
                            new _CartesianTrackLine(option as ITrackLineOption, trackerTop_1, trackerBottom_1, halfV_1),
                            new _CartesianTrackLine(option as ITrackLineOption, trackerTop_2, trackerBottom_2, halfV_2)
                        };
                    }
                }
            }

            // If the base returns null, this method returns null too, and _tracker then skips the
            // option.
            if (base._getTrackerWithOption(option) == null)
            {
                return null;
            }
            return new List<ITracker>() { base._getTrackerWithOption(option) };
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only a view on the current z level can be hit; every other level gets null.
            if (_zLevel == currentZLevel)
            {
                // A point inside the pipeline gives a DataPoint result, but the result is dropped
                // if the optional prediction rejects it, and in that case the base test is not
                // tried.
                if (_displayablePipeLine.contains(point))
                {
                    var result = new HitTestResult(point, this, this, ElementType.DataPoint, null);
                    if (prediction == null || prediction.predicate(result))
                    {
                        return result;
                    }
                    return null;
                }
                // For funnel points, a miss on the pipeline is final; other bars fall back to the
                // base hit test.
                if (this is IFunnelCartesianPointView)
                {
                    return null;
                }
                return base._hitTest(point, currentZLevel, prediction);
            }
            return null;
        }

        public bool _cutOff()
        {
            return false;
        }

        /// <summary>
        /// Default width comes from the bar plot view; subclasses may override it.
        /// </summary>
        protected virtual double _getBarWidth()
        {
            return ((this._getPlotView() as IBarCartesianPlotView))._barWidth();
        }

        /// <summary>
        /// The result is the point's x scale value, shifted by the bar's offset within its cluster,
        /// plus or minus half the bar width (scaled by widthRate when it is given). The domain
        /// stays NaN..NaN when the bar width is unknown.
        /// </summary>
        public virtual IDataDomain _getXDomainValues(double? widthRate = default(double?)) 
        {
            var com = this._getCartesianSeriesView()._getCartesianSeriesDataModel();
            var rootView = this._getCartesianGroupView();
            var plotView = (rootView._getCartesianPlotView() as IBarCartesianPlotView);
            var xDataValue = rootView._getXScaleValue(this);
            var rv = new _DataDomain(double.NaN, double.NaN);
            var coreSeriesView_2 = this._getCartesianSeriesView() as _BarCartesianSeriesView;
            var cluster = coreSeriesView_2._getCluster();
            var barExtension_1 = _BarExtension._barExtension(plotView._cartesianCoordinateSystemView());
            var clusterWidth = plotView.__getClusterWidth(com);
            // A missing or NaN cluster width falls back to the plot's bar width.
            if (Functions.isNaN(clusterWidth) || !clusterWidth.HasValue)
            {
                clusterWidth = this._getBarWidth();
            }

            var barWidth = plotView._getWidth(barExtension_1._clusterCount(cluster), clusterWidth.Value);
            if (!barWidth.HasValue)
            {
                return rv;
            }

            var barIndexInCluster_1 = coreSeriesView_2._getBarIndexInCluster();
            var offset = 0.0D;
            var clusterCount_1 = barExtension_1._clusterCount(cluster);
            // The offset is computed only when the cluster has more than one bar, so a single bar
            // stays centred on its x value. For example, with a min distance of 1, a cluster width
            // of 0.8, two bars and a bar width of 0.3: clusterSpace is 0.8 and gap is
            // (0.8-0.6)/1=0.2. The offset for index 0 is (0.3-0.8)*0.5=-0.25 and for index 1 is
            // -0.25+0.5=0.25, so the two bars span x-0.4..x-0.1 and x+0.1..x+0.4.
            if (clusterCount_1 > 1.0D)
            {
                // A missing minimum distance between dimension values is treated as 1.
                var clusterSpace = (plotView._minDistanceInDimensionValues() ?? 1.0D) * clusterWidth;
                var gap = (clusterSpace - barWidth * clusterCount_1).Value / (clusterCount_1 - 1.0D);
                offset = ((barWidth - clusterSpace) * 0.5D + (barWidth + gap) * barIndexInCluster_1).Value;
            }

            // On a log scale, a point with no x value keeps the NaN domain; on other scales the
            // nullable arithmetic below yields null bounds instead.
            if (!xDataValue.HasValue && rootView._xAxisView()._scaleModel._scale is ILogAxisScale)
            {
                return rv;
            }

            if (widthRate.HasValue)
            {
                // widthRate scales the full bar width; for example, a bar width of 0.3 and a rate
                // of 0.5 give a half-width of 0.075.
                var widthes_1 = (barWidth * widthRate) * 0.5D;
                rv._min = xDataValue + offset - widthes_1;
                rv._max = xDataValue + offset + widthes_1;
            }
            else
            {
                rv._min = xDataValue + offset - barWidth * 0.5D;
                rv._max = xDataValue + offset + barWidth * 0.5D;
            }

            return rv;
        }

        public virtual bool _isBaseLinePoint() 
        {
            var v = this._getYDomainValues();
            var view = this._getCartesianPlotView();
            // True only when the domain's start equals the plot's baseline value, which is the
            // case for a point without a usable previous value.
            if (v._min == view._getBaseLineValue())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The domain runs from the bar's start to its value. For example, with a baseline of 0, a
        /// value of 5 and no previous value it is [0,5]; with a stacked previous of 3 and a value
        /// of 8 it is [3,8]. A null display value gives null bounds.
        /// </summary>
        public virtual IDataDomain _getYDomainValues() 
        {
            var view = this._getCartesianGroupView()._getCartesianPlotView();
            var val = this._getDisplayValue();
            double? v, previousValue;
            if (val == null)
            {
                v = null;
                previousValue = null;
            }
            else if (!val.previous.HasValue || Functions.isNaN(val.previous))
            {
                v = val.value;
                previousValue = view._getBaseLineValue();
            }
            else
            {
                v = val.value;
                previousValue = val.previous;
            }

            return new _DataDomain(previousValue, v);
        }

        protected override void _drawView(IRender render, IRenderContext context) 
        {
            // The transform is begun before anything else and restored last. Inside it, the
            // computed style is applied first, then the external data point style, and then the
            // pipeline is flushed, so its steps draw with both styles applied.
            render.beginTransform();
            var style = this._calculateStyle(context);
            _StyleUtility._applyStyle(render, style);
            this._applyDataPointExternalStyle(render);
            this._displayablePipeLine._flush(render, context);
            render.restoreTransform();
        }

        public override bool showSymbol()
        {
            return false;
        }

        /// <summary>
        /// A bar is alternate when its value is strictly below its start, and a missing previous
        /// value means the baseline is the start. For example, with a baseline of 0, a value of -4
        /// is alternate, while a value of 0 or a null value is not. A NaN previous value is not
        /// replaced here, so the comparison is false.
        /// </summary>
        public bool _isAlternate()
        {
            var plotView = (this._getPlotView() as IBarCartesianPlotView);
            var displayValue = this._getDisplayValue();
            if (displayValue != null)
            {
                var currValue = displayValue.value;
                var prevValue = displayValue.previous;
                if (!prevValue.HasValue)
                {
                    prevValue = plotView._getBaseLineValue();
                }
                if (currValue.HasValue && currValue < prevValue)
                    return true;
                return false;
            }

            return false;
        }
  }
}
