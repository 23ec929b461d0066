/*
 * Draws and measures one bar-like data point on a cartesian plot. It checks whether the bar runs
 * below its starting value, meaning below the previous stacked value or, if there is none, the
 * plot baseline, and uses that both to choose the alternate style and to place tracker lines. It
 * computes the bar's x extent inside its cluster and its y extent from start to value. Hit tests
 * and drawing both go through the displayable pipeline: hit testing asks it for containment, and
 * drawing flushes it after the point's style is applied.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    ///<summary>
    ///@internal
    ///</summary>
    public class _BaseBarCartesianPointView: _CartesianPointView, IDisplayable, IBarCartesianPointView
    {
        ///<summary>
        ///@internal
        ///</summary>
        readonly DisplayablePipeLine _pipeLine;

        ///<summary>
        ///@internal
        ///</summary>
        public override IQueryInterface queryInterface(string name)
        {
            // Callers asking for the pipeline by this name get the field itself; any other name is
            // resolved by the base view.
            if (name == "IDisplayablePipeLine")
                return _pipeLine;

            return base.queryInterface(name);
        }

        ///<summary>
        ///@internal
        ///</summary>
        public bool _isAlternate()
        {
            // Returns true only when the display value exists and its value is strictly below its
            // start. For example, value 3 with no previous value and a baseline of 5 is alternate,
            // while a value of 7 is not.
            var cartesianPlot = _getPlotView() as IBarCartesianPlotView;
            var numberStackValue = _getDisplayValue();

            if (numberStackValue == null)
                return false;

            double? value = numberStackValue.value;
            double? previous = numberStackValue.previous;

            // The first point in a stack has no previous value, so it is compared against the
            // plot's baseline instead.
            if (!previous.HasValue)
                previous = cartesianPlot._getBaseLineValue();

            if (!value.HasValue)
                return false;

            if (value.Value < previous.Value)
                return true;
            return false;
        }

        ///<summary>
        ///@internal
        ///</summary>
        private IDataPointStyleOption _getDataPointStyleOption()
        {
            // The alternate style is used only when one is configured and the point is alternate;
            // otherwise the regular style is returned even for alternate points.
            if (_getDefinition()._plotConfigOption.altStyle != null && _isAlternate())
            {
                return _getDefinition()._plotConfigOption.altStyle;
            }

            return _getDefinition()._plotConfigOption.style;
        }

        ///<summary>
        ///@internal
        ///</summary>
        protected override _DataPointStyleOptionModel _createStyleModel()
        {
            // The chosen point style becomes the model, and the series-level style is then merged
            // into it.
            var styleModel = new _DataPointStyleOptionModel(_getDataPointStyleOption());

            var cartesianSeries = _getCartesianSeriesView()._getCartesianSeriesDataModel();
            _DataPointStyleOptionExtension._mergeToInternalDataPointStyleOption(styleModel, cartesianSeries._seriesStyle());
            return styleModel;
        }

        ///<summary>
        ///@internal
        ///</summary>
        public virtual void _draw(IRender render, IRenderContext context)
        {
        }

        ///<summary>
        ///@internal
        ///</summary>
        public virtual bool _contains(IPoint point)
        {
            // Always false at this level; `_hitTest` asks the pipeline for containment instead of
            // calling this method.
            return false;
        }

        ///<summary>
        ///@internal
        ///</summary>
        public override List<ITracker> _tracker()
        {
            // Trackers are collected in the order of the configured options. Options that give
            // null or an empty list add nothing.
            var trackers = new List<ITracker>();

            foreach (var option in _getDefinition()._plotConfigOption.trackers)
            {
                var tracker = _getTrackersWithOption(option);
                if (tracker != null && tracker.Count > 0)
                {
                    tracker.forEach(item => trackers.push(new ITracker[] { item }));
                }
            }

            return trackers;
        }

        ///<summary>
        ///@internal
        ///</summary>
        protected virtual List<ITracker> _getTrackersWithOption(ITrackerOption option)
        {
            // The bar's rectangle supplies the edges that tracker lines are drawn across.
            var rect = _rectangle();

            // Only trackX options on a line x axis get bar-specific lines; all other cases fall
            // through to the base tracker.
            if (option.type == TrackerType.trackX)
            {
                var xAxisView = _getCartesianGroupView()._xAxisView();
                if (xAxisView is ILineAxisView)
                {
                    var lineAxisView = xAxisView as ILineAxisView;
                    var pointDataModel = _getCartesianPointDataModel();

                    if (pointDataModel is IXyValuePointDataModel)
                    {
                        Point point1, point2;

                        // A track line runs across the whole plot rectangle at the bar's value
                        // end. For upright bars that end is the top edge, or the bottom edge when
                        // the bar is alternate. With swapped axes the line is vertical, at the
                        // right edge, or the left edge when alternate.
                        if (_isAlternate())
                        {
                            if (_swapAxes())
                            {
                                var x = rect.left;
                                point1 = new Point(x, lineAxisView._plotRect().top);
                                point2 = new Point(x, lineAxisView._plotRect().bottom);
                            }
                            else
                            {
                                var y = rect.bottom;
                                point1 = new Point(lineAxisView._plotRect().left, y);
                                point2 = new Point(lineAxisView._plotRect().right, y);
                            }
                        }
                        else
                        {
                            if (_swapAxes())
                            {
                                var x = rect.right;
                                point1 = new Point(x, lineAxisView._plotRect().top);
                                point2 = new Point(x, lineAxisView._plotRect().bottom);
                            }
                            else
                            {
                                var y = rect.top;
                                point1 = new Point(lineAxisView._plotRect().left, y);
                                point2 = new Point(lineAxisView._plotRect().right, y);
                            }
                        }

                        return new List<ITracker>()
                        {
                            new _CartesianTrackLine(option as ITrackLineOption, point1, point2, rect),
                        };
                    }

                    // A range bar gets two lines, one at each end, and each line is paired with
                    // the half of the bar nearest to it. For example, with swapped axes, left 10
                    // and width 20, `rect1` spans 20 to 30 with its line at 30, and `rect2` spans
                    // 10 to 20 with its line at 10.
                    if (pointDataModel is IRangeValuePointDataModel)
                    {
                        Point point1, point2, point3, point4;
                        IRectangle rect1, rect2;

                        if (_swapAxes())
                        {
                            rect1 = new Rect(rect.left + rect.width / 2, rect.top, rect.width / 2, rect.height);
                            rect2 = new Rect(rect.left, rect.top, rect.width / 2, rect.height);
                            var x1 = rect.right;
                            var x2 = rect.left;
                            point1 = new Point(x1, lineAxisView._plotRect().top);
                            point2 = new Point(x1, lineAxisView._plotRect().bottom);

                            point3 = new Point(x2, lineAxisView._plotRect().top);
                            point4 = new Point(x2, lineAxisView._plotRect().bottom);
                        }
                        else
                        {
                            rect1 = new Rect(rect.left, rect.top, rect.width, rect.height / 2);
                            rect2 = new Rect(rect.left, rect.top + rect.height / 2, rect.width, rect.height / 2);
                            var y1 = rect.top;
                            var y2 = rect.bottom;

                            point1 = new Point(lineAxisView._plotRect().left, y1);
                            point2 = new Point(lineAxisView._plotRect().right, y1);
                            point3 = new Point(lineAxisView._plotRect().left, y2);
                            point4 = new Point(lineAxisView._plotRect().right, y2);
                        }

                        return new List<ITracker>()
                        {
                            new _CartesianTrackLine(option as ITrackLineOption, point1, point2, rect1),
                            new _CartesianTrackLine(option as ITrackLineOption, point3, point4, rect2),
                        };
                    }
                }
            }

            // As the fallback, the base view's single tracker is wrapped in a list; null is
            // returned when the base has none, and `_tracker` skips null.
            if (base._getTrackerWithOption(option) != null)
            {
                return new List<ITracker>()
                {
                    base._getTrackerWithOption(option),
                };
            }

            return null;
        }

        ///<summary>
        ///@internal
        ///</summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Points on other z levels are never hit.
            if (_zLevel != currentZLevel)
                return null;

            // A point inside the pipeline is reported as a DataPoint. If the prediction rejects
            // it, null is returned without trying the base hit test.
            if (_pipeLine.contains(point))
            {
                var res = new HitTestResult(point, this, this, ElementType.DataPoint, null);
                return prediction == null || prediction.predicate(res) ? res : null;
            }

            // Funnel points rely only on the pipeline and skip the base hit test.
            if (this is IFunnelCartesianPointView)
                return null;

            return base._hitTest(point, currentZLevel, prediction);
        }

        ///<summary>
        ///@internal
        ///</summary>
        public bool _cutOff()
        {
            return false;
        }

        ///<summary>
        ///@internal
        ///</summary>
        protected virtual double _getBarWidth()
        {
            // The plot's default bar width, used when no cluster width is available.
            var cartesianPlot = _getPlotView() as IBarCartesianPlotView;
            return cartesianPlot._barWidth();
        }

        ///<summary>
        ///@internal
        ///</summary>
        public virtual IDataDomain _getXDomainValues(double? widthRate = null)
        {
            var cartesianSeries = _getCartesianSeriesView()._getCartesianSeriesDataModel();

            var groupView = _getCartesianGroupView();
            var cartesianPlot = groupView._getCartesianPlotView() as IBarCartesianPlotView;

            var x = groupView._getXScaleValue(this);

            var domain = new _DataDomain(double.NaN, double.NaN);

            var barSeries = _getCartesianSeriesView() as _BarCartesianSeriesView;
            var axisCluster = barSeries._getCluster();
            var barExtension = _BarExtension._barExtension(cartesianPlot._cartesianCoordinateSystemView());
            // The cluster width is used when available; a NaN or null value falls back to the
            // plot's bar width.
            var barWidth = cartesianPlot.__getClusterWidth(cartesianSeries);

            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(barWidth) || barWidth == null)
            {
                barWidth = _getBarWidth();
            }
            var width = cartesianPlot._getWidth(barExtension._clusterCount(axisCluster), barWidth.Value);

            // Without a computed bar width the domain stays NaN on both ends.
            if (width == null)
            {
                return domain;
            }

            double index = barSeries._getBarIndexInCluster();
            double offset = 0;
            double clusterCount = barExtension._clusterCount(axisCluster);

            // With several clusters, bars are spread evenly over `minDistance * barWidth`, with
            // equal gaps between them. For example, with minDistance 1, barWidth 0.8, width 0.2
            // and 3 clusters: gap = (0.8 - 0.6) / 2 = 0.1, start = (0.2 - 0.8) / 2 = -0.3, so
            // indices 0, 1 and 2 get offsets -0.3, 0 and 0.3. The outer edges then land at x - 0.4
            // and x + 0.4.
            if (clusterCount > 1)
            {
                var minDistance = cartesianPlot._minDistanceInDimensionValues();
                if (minDistance == null)
                {
                    // A missing minimum distance is treated as one unit.
                    minDistance = 1;
                }

                var gap = (minDistance * barWidth - width * clusterCount).Value / (clusterCount - 1);
                var start = (width - minDistance * barWidth) * 0.5;
                offset = (start + (width + gap) * index).Value;
            }

            // A missing x value on a log scale gives the NaN domain.
            if (x == null && groupView._xAxisView()._scaleModel._scale is ILogAxisScale)
            {
                return domain;
            }

            // The domain is centred on x plus the cluster offset and is one bar width wide. A
            // `widthRate` scales that width, so width 0.2 with rate 0.5 gives ±0.05 around the
            // centre.
            if (widthRate == null)
            {
                domain._min = x + offset - width * 0.5;
                domain._max = x + offset + width * 0.5;
            }
            else
            {
                domain._min = x + offset - width * widthRate * 0.5;
                domain._max = x + offset + width * widthRate * 0.5;
            }
            return domain;
        }

        ///<summary>
        ///@internal
        ///</summary>
        public virtual bool _isBaseLinePoint()
        {
            var yDomain = _getYDomainValues();
            var currentCartesian = _getCartesianPlotView();

            // The point counts as a baseline point only when its y domain starts exactly at the
            // plot's baseline value.
            if (yDomain._min == currentCartesian._getBaseLineValue())
            {
                return true;
            }

            return false;
        }

        ///<summary>
        ///@internal
        ///</summary>
        public virtual IDataDomain _getYDomainValues()
        {
            var current = _getCartesianGroupView()._getCartesianPlotView();
            var numberStackValue = _getDisplayValue();

            double? currentValue = null;
            double? previous = null;

            // Without a display value, both ends of the domain are null.
            if (numberStackValue == null)
                return new _DataDomain(previous, currentValue);

            currentValue = numberStackValue.value;

            // A missing or NaN previous value means the bar starts at the baseline; otherwise it
            // starts where the stack below it ended.
            if (!numberStackValue.previous.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(numberStackValue.previous))
                previous = current._getBaseLineValue();
            else
                previous = numberStackValue.previous;

            return new _DataDomain(previous, currentValue);
        }

        ///<summary>
        ///@internal
        ///</summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Style work happens between `beginTransform` and `restoreTransform`. The external
            // data-point style is applied after the computed style, and the pipeline is flushed
            // last so its drawing uses both.
            render.beginTransform();
            var style = _calculateStyle(context);
            _StyleUtility._applyStyle(render, style);

            _applyDataPointExternalStyle(render);

            _pipeLine._flush(render, context);

            render.restoreTransform();
        }

        ///<summary>
        ///@internal
        ///</summary>
        public override bool showSymbol()
        {
            // Bar points report that they show no symbol.
            return false;
        }
    }
}
