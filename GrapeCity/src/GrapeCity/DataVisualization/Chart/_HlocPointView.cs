/*
 * Lays out, draws and hit-tests one high-low-open-close bar of a stock chart. _layoutContent
 * converts the point's group x position and its four values to pixels and stores a vertical stem
 * plus left and right ticks as end points. It then calls _refresh, which derives the view
 * rectangle and a list of hit rectangles from those points. _draw renders the stem and ticks, and
 * _drawView applies the style and flushes a pipeline that holds this view. _hitTest and _contains
 * read the hit rectangles that only _refresh creates, and the tracker methods build track lines
 * around the same points, so layout has to run first.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _HlocPointView : _StockPointView, IHlocPointView, IDisplayable
    {
        #region fields

        /// <summary>
        /// Hit areas rebuilt by _refresh, by index: 0 high end, 1 open tick, 2 close tick, 3 low
        /// end, 4 whole stem. Null entries are skipped by _contains and _hitTest, and the index
        /// decides the section name that _hitTest reports.
        /// </summary>
        private List<IRectangle> __hitRectangles;

        /// <summary>
        /// Stem lower end and tick end points, all in pixels; _draw, _refresh and the tracker
        /// builders treat a null point as absent.
        /// </summary>
        private IPoint __highLowEnd, __openStart, __openEnd, __closeStart, __closeEnd;

        /// <summary>
        /// Half the side of the 20-pixel square hit boxes built in _refresh, and also the extra
        /// margin used by the tracker rectangles.
        /// </summary>
        public const double __padding = 10;

        #endregion fields

        #region constructor

        /// <summary>
        /// Holds only this view; _drawView flushes it, and queryInterface hands it out for
        /// "IDisplayablePipeLine".
        /// </summary>
        private readonly DisplayablePipeLine __pipeLine;

        public _HlocPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder) : base(ownerView, data, index, pointStyleBuilder)
        {
            this.__pipeLine = new GrapeCity.DataVisualization.Chart.DisplayablePipeLine(new IDisplayable[1]
            {
                this
            });
        }

        #endregion constructor

        #region properties

        /// <summary>
        /// Returns null when the plot view is not an IHlocPlotView, because of the as cast.
        /// </summary>
        protected IHlocPlotView _hlocPlotView()
        {
            return _getPlotView() as IHlocPlotView;
        }

        #endregion properties

        #region methods

        /// <summary>
        /// The computed style and the data point's external style are applied before the flush, so
        /// they are in effect when the pipeline renders; the beginTransform/restoreTransform pair
        /// brackets the whole sequence.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();

            var style = _calculateStyle(context);

            _StyleUtility._applyStyle(render, style);

            _applyDataPointExternalStyle(render);

            this.__pipeLine._flush(render, context);

            render.restoreTransform();
        }
        /// <summary>
        /// Draws the stem between its two ends, then the open and close ticks. Each line needs both
        /// of its ends. A tick whose ends are equal has zero length and is skipped, while the stem
        /// has no such check.
        /// </summary>
        public void _draw(IRender render, IRenderContext context)
        {
            IPoint _highLowStart = this._highLowStart();
            if (_highLowStart != null && this.__highLowEnd != null)
            {
                render.drawLine(_highLowStart.x, _highLowStart.y, this.__highLowEnd.x, this.__highLowEnd.y, null, null);
            }

            if (this.__openStart != null && this.__openEnd != null && !this.__openStart.equalsWith(this.__openEnd))
            {
                render.drawLine(this.__openStart.x, this.__openStart.y, this.__openEnd.x, this.__openEnd.y, null, null);
            }

            if (this.__closeStart != null && this.__closeEnd != null && !this.__closeStart.equalsWith(this.__closeEnd))
            {
                render.drawLine(this.__closeStart.x, this.__closeStart.y, this.__closeEnd.x, this.__closeEnd.y, null, null);
            }
        }
        /// <summary>
        /// True when any non-null hit rectangle contains the point; it reads the list built by
        /// _refresh.
        /// </summary>
        public bool _contains(IPoint point)
        {
            for (int i = 0; i < this.__hitRectangles.Count; i++)
            {
                if (this.__hitRectangles[i] != null && this.__hitRectangles[i].contains(point) == true)
                {
                    return true;
                }
            }

            return false;
        }
        public bool _cutOff()
        {
            return false;
        }
        /// <summary>
        /// Returns null at once when the bar is on another z level. Otherwise the first rectangle
        /// in index order that contains the point decides the result. The four end boxes come
        /// before the stem box, so a point near the high end reports "high" even though the stem
        /// box covers it too. The matched result is returned only if the prediction accepts it, and
        /// otherwise null with no fallback. Only when no rectangle matches does the base hit test
        /// run.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            IRectangle rect = null;
            string section = null;
            HitTestResult result = null;

            if (_zLevel != currentZLevel)
            {
                return null;
            }

            for (int i = 0; i < this.__hitRectangles.Count; i++)
            {
                rect = this.__hitRectangles[i];

                if (rect != null && rect.contains(point) == true)
                {
                    switch (i)
                    {
                        case 0:
                            section = "high";
                            break;

                        case 1:
                            section = "open";
                            break;

                        case 2:
                            section = "close";
                            break;

                        case 3:
                            section = "low";
                            break;

                        // The stem box carries no section name.
                        case 4:
                            section = null;
                            break;
                    }

                    result = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.DataPoint, section);

                    if (prediction == null || prediction.predicate(result))
                    {
                        return result;
                    }

                    return null;
                }
            }

            return base._hitTest(point, currentZLevel, prediction);
        }
        /// <summary>
        /// Adds clone() of each present point in the order stem start, open start, close end, stem
        /// end; absent points are skipped, so the list holds zero to four entries.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations()
        {
            List<IPoint> list = new List<IPoint>();

            if (this._highLowStart() != null)
            {
                list.push(this._highLowStart().clone());
            }

            if (this._openStart() != null)
            {
                list.push(this._openStart().clone());
            }

            if (this._closeEnd() != null)
            {
                list.push(this._closeEnd().clone());
            }

            if (this._highLowEnd() != null)
            {
                list.push(this._highLowEnd().clone());
            }

            return list;
        }

        /// <summary>
        /// Returns a _HlocDataLabelView only when the point has a data label, and null otherwise.
        /// </summary>
        public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            var dataLabel = this._dataLabel();
            if (dataLabel != null)
            {
                return new _HlocDataLabelView(this, dataLabel, option);
            }

            return null;
        }

        /// <summary>
        /// Maps the point into pixels and stores the stem and tick points, then calls _refresh and
        /// registers the view in the plot's _visualViews. If the group has no x value, or either
        /// bar edge maps to null or NaN, it returns before setting any point, refreshing or
        /// registering, so earlier points stay as they were.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);

            var pointModel = this._getStockValuePointDataModel();

            double? high = pointModel._getHigh(), low = pointModel._getLow(), open = pointModel._getOpen(), close = pointModel._getClose();

            var plotView = _hlocPlotView();

            // Smallest spacing between x values in scale units; 1 is used when the plot reports
            // none.
            double? distanceInValues = plotView._minDistanceInDimensionValues();

            if (distanceInValues.HasValue)
            {
                distanceInValues = (double)plotView._minDistanceInDimensionValues().Value;
            }
            else
            {
                distanceInValues = 1;
            }

            double distanceInValuesNotNull = distanceInValues ?? 0;

            var xAxisView = plotView._xAxisView(); var yAxisView = plotView._yAxisView();

            var groupXValue = _getCartesianGroupView()._getXScaleValue(this);

            if (groupXValue != null)
            {
                // The bar spans barWidth times that spacing, centred on the group value. Example:
                // group value 5, spacing 1 and bar width 0.6 give start 4.7 and end 5.3.
                double start = groupXValue.Value - 0.5 * distanceInValuesNotNull * plotView._barWidth(), end = start + distanceInValuesNotNull * plotView._barWidth();

                double? xStart = xAxisView._scaleModel._value(start), xEnd = xAxisView._scaleModel._value(end);

                if (xStart == null || xEnd == null)
                {
                    return;
                }

                if (Functions.isNaN(xStart) || Functions.isNaN(xEnd))
                {
                    return;
                }

                // The pixel centre is where the stem is drawn and where the ticks meet.
                double xStartNumber = (double)xStart, xEndNumber = (double)xEnd, xCenter = (xStartNumber + xEndNumber) / 2;

                double? highY = yAxisView._scaleModel._value(high), lowY = yAxisView._scaleModel._value(low), openY = yAxisView._scaleModel._value(open), closeY = yAxisView._scaleModel._value(close);

                // A null mapped value becomes NaN so the filter below can drop it.
                double highYNotnull = highY ?? double.NaN, lowYNotnull = lowY ?? double.NaN, openYNotnull = openY ?? double.NaN, closeYNotnull = closeY ?? double.NaN;

                List<double> verticals = new List<double> { highYNotnull, lowYNotnull, openYNotnull, closeYNotnull }.filter(a => !Functions.isNaN(a));

                // The stem spans every mapped value, not only high and low. Example: high 40, low
                // 120, open 70 and close 90 pixels give a stem from y 40 to y 120. When nothing
                // maps, both bounds are NaN and no stem point is set.
                double minVertical = verticals.Count > 0 ? Math.min(verticals.toArray()) : double.NaN, maxVertical = verticals.Count > 0 ? Math.max(verticals.toArray()) : double.NaN;

                if (!Functions.isNaN(xCenter) && !Functions.isNaN(minVertical))
                {
                    this.__highLowStart = new Point(xCenter, minVertical);
                }

                if (!Functions.isNaN(xCenter) && !Functions.isNaN(maxVertical))
                {
                    this.__highLowEnd = new Point(xCenter, maxVertical);
                }

                if (!Functions.isNaN(xCenter) && !Functions.isNaN(openYNotnull))
                {
                    // The open tick runs from the left bar edge to the centre. Example: edges 100
                    // and 130 give centre 115, so for open y 70 the tick goes from (100, 70) to
                    // (115, 70).
                    this.__openStart = new Point(xCenter - Math.abs(xEndNumber - xStartNumber) / 2, openYNotnull);

                    this.__openEnd = new Point(xCenter, openYNotnull);
                }

                if (!Functions.isNaN(xCenter) && !Functions.isNaN(closeYNotnull) && !Functions.isNaN(xEndNumber) && !Functions.isNaN(xStartNumber))
                {
                    // The close tick runs from the centre to the right edge, for example from
                    // (115, 90) to (130, 90) for close y 90.
                    this.__closeStart = new Point(xCenter, closeYNotnull);
                    this.__closeEnd = new Point(xCenter + Math.abs(xEndNumber - xStartNumber) / 2, closeYNotnull);
                }

                // Must follow the point assignments, since the rectangle and hit areas are derived
                // from them.
                this._refresh();

                plotView._visualViews.push(this);
            }
        }
        /// <summary>
        /// Concatenates the trackers produced by every tracker option in the plot config, skipping
        /// options that yield null or an empty list.
        /// </summary>
        public override List<ITracker> _tracker()
        {
            var tracker = new List<ITracker>();

            foreach (var item in _getDefinition()._plotConfigOption.trackers)
            {
                var list = _createTrackers(item);

                if (list == null || list.Count <= 0)
                {
                    continue;
                }

                list.forEach(a => tracker.push(a));
            }

            return tracker;
        }

        /// <summary>
        /// Only TrackLineAxis and CrossY are handled, and only when the x axis view is an
        /// ILineAxisView; any other case yields null, which _tracker skips.
        /// </summary>
        private List<ITracker> _createTrackers(ITrackerOption option)
        {
            return option.type switch
            {
                TrackerType.TrackLineAxis when (_getPlotView() as ICartesianPlotView)._xAxisView() is ILineAxisView => _createAxisTrackLines(option as ITrackLineOption),
                TrackerType.CrossY when (_getPlotView() as ICartesianPlotView)._xAxisView() is ILineAxisView => new List<ITracker>() { _createTrackLine(option) },
                _ => null,
            };
        }

        /// <summary>
        /// Builds up to four track lines, for open, close, high and low, each with an active
        /// rectangle that splits the bar vertically between them. With swapped axes each line is
        /// vertical at its rectangle's right side across the plot's height; otherwise it is
        /// horizontal at the point's y across the plot's width. Open is built first because the
        /// close branch reads openRect.bottom.
        /// </summary>
        private List<ITracker> _createAxisTrackLines(ITrackLineOption option)
        {
            ILineAxisView lineAxisView = (_getPlotView() as ICartesianPlotView)._xAxisView() as ILineAxisView;

            List<ITracker> list = new List<ITracker>();

            Point start = null, end = null;

            IRectangle highRect = null, lowRect = null, openRect = null, closeRect = null;

            var highLowStart = _highLowStart();

            if (this.__openStart != null)
            {
                // The open region defaults to __padding tall; when a close exists, it takes the
                // half of the open-close gap on the open side. Example: open y 70 and close y 90
                // give top 70, height 10; open y 90 and close y 70 give top 80, height 10.
                double height = __padding, top = this.__openStart.y;

                if (this.__closeEnd != null)
                {
                    if (this.__closeEnd.y > this.__openStart.y)
                    {
                        height = Math.abs(this.__closeEnd.y - this.__openStart.y) / 2;
                    }
                    else
                    {
                        top = this.__closeEnd.y + Math.abs(this.__closeEnd.y - this.__openStart.y) / 2;

                        height = Math.abs(this.__closeEnd.y - this.__openStart.y) / 2;
                    }
                }

                openRect = new Rect(this.__openStart.x, top, _rectangle().width, height);

                if (_swapAxes())
                {
                    double xAxisPosition = openRect.right;

                    start = new Point(xAxisPosition, lineAxisView._plotRect().top);

                    end = new Point(xAxisPosition, lineAxisView._plotRect().bottom);
                }
                else
                {
                    double yAxisPosition = this.__openStart.y;

                    start = new Point(lineAxisView._plotRect().left, yAxisPosition);

                    end = new Point(lineAxisView._plotRect().right, yAxisPosition);
                }

                list.push(new _CartesianTrackLine(option, start, end, openRect));
            }

            if (this.__closeEnd != null)
            {
                // The close region mirrors it. With open y 70 and close y 90 it starts at the open
                // rectangle's bottom, 80, with height 10; with the order reversed it starts at
                // close y 70, with height 10.
                double height = __padding, top = this.__closeEnd.y;

                if (this.__openStart != null)
                {
                    if (this.__closeEnd.y > this.__openStart.y)
                    {
                        top = openRect.bottom;

                        height = Math.abs(this.__closeEnd.y - this.__openStart.y) / 2;
                    }
                    else
                    {
                        height = Math.abs(this.__closeEnd.y - this.__openStart.y) / 2;
                    }
                }

                // Right-aligned to the close tick's end and as wide as the whole view rectangle.
                closeRect = new Rect(this.__closeEnd.x - _rectangle().width, top, _rectangle().width, height);

                if (_swapAxes())
                {
                    double xAxisPosition = closeRect.right;

                    start = new Point(xAxisPosition, lineAxisView._plotRect().top);

                    end = new Point(xAxisPosition, lineAxisView._plotRect().bottom);
                }
                else
                {
                    double yAxisPosition = this.__closeEnd.y;

                    start = new Point(lineAxisView._plotRect().left, yAxisPosition);

                    end = new Point(lineAxisView._plotRect().right, yAxisPosition);
                }

                list.push(new _CartesianTrackLine(option, start, end, closeRect));
            }

            if (highLowStart != null)
            {
                // The high region ends at the smaller top of the open and close regions, or at the
                // view rectangle's vertical middle when neither exists. Example: stem start y 40
                // and region tops 70 and 80 give a rectangle from y 30 with height 40.
                double bound = _rectangle().top + _rectangle().height / 2;

                if (openRect != null && closeRect != null)
                {
                    bound = Math.Min(openRect.top, closeRect.top);
                }
                else if (openRect != null)
                {
                    bound = openRect.top;
                }
                else if (closeRect != null)
                {
                    bound = closeRect.top;
                }

                double height = Math.abs(highLowStart.y - _HlocPointView.__padding - bound);

                highRect = new Rect(_rectangle().left, highLowStart.y - _HlocPointView.__padding, _rectangle().width, height);

                if (_swapAxes())
                {
                    double xAxisPosition = highRect.right;

                    start = new Point(xAxisPosition, lineAxisView._plotRect().top);

                    end = new Point(xAxisPosition, lineAxisView._plotRect().bottom);
                }
                else
                {
                    double yAxisPosition = highLowStart.y;

                    start = new Point(lineAxisView._plotRect().left, yAxisPosition);

                    end = new Point(lineAxisView._plotRect().right, yAxisPosition);
                }

                list.push(new _CartesianTrackLine(option, start, end, highRect));
            }

            if (this.__highLowEnd != null)
            {
                double center = _rectangle().top + _rectangle().height / 2;

                // The low region starts at the larger bottom of the open and close regions, where
                // 0 stands for an absent region, and at the view rectangle's middle when neither
                // exists. Its height reaches the rectangle's bottom: rectangle top 40, height 80
                // and start 90 give height 30, covering 90 to 120.
                double top = Math.Max(openRect == null ? 0 : openRect.bottom, closeRect == null ? 0 : closeRect.bottom);

                if (top == 0)
                {
                    top = center;
                }

                double height = _rectangle().height - Math.abs(_rectangle().top - top);

                lowRect = new Rect(_rectangle().left, top, _rectangle().width, height);

                if (_swapAxes())
                {
                    double xAxisPosition = lowRect.right;

                    start = new Point(xAxisPosition, lineAxisView._plotRect().top);

                    end = new Point(xAxisPosition, lineAxisView._plotRect().bottom);
                }
                else
                {
                    double yAxisPosition = this.__highLowEnd.y;

                    start = new Point(lineAxisView._plotRect().left, yAxisPosition);

                    end = new Point(lineAxisView._plotRect().right, yAxisPosition);
                }

                list.push(new _CartesianTrackLine(option, start, end, lowRect));
            }

            return list;
        }

        /// <summary>
        /// Builds the single CrossY line over the view rectangle extended upward by __padding: the
        /// top value is reduced by 10 and the height raised by 10, so the bottom stays put. With
        /// swapped axes the line is horizontal through the middle. Otherwise it is vertical at the
        /// centre, at the left edge for section "open", or at the right edge for "close".
        /// </summary>
        private ITracker _createTrackLine(ITrackerOption option)
        {
            ILineAxisView lineAxisView = ((_getPlotView() as ICartesianPlotView)._xAxisView()) as ILineAxisView;

            var rct = _rectangle().clone();

            rct.top = rct.top - _HlocPointView.__padding;

            rct.height = rct.height + _HlocPointView.__padding;

            Point start = new Point(0, 0), end = new Point(0, 0);

            if (_swapAxes())
            {
                double yAxisPosition = rct.top + rct.height / 2;

                start = new Point(lineAxisView._plotRect().left, yAxisPosition);

                end = new Point(lineAxisView._plotRect().right, yAxisPosition);
            }
            else
            {
                string section = _getTrackSection();

                double xAxisPosition = rct.left + rct.width / 2;

                if (section == "open")
                {
                    xAxisPosition = rct.left;
                }
                else if (section == "close")
                {
                    xAxisPosition = rct.left + rct.width;
                }

                start = new Point(xAxisPosition, lineAxisView._plotRect().top);

                end = new Point(xAxisPosition, lineAxisView._plotRect().bottom);
            }

            var tracker = new _CartesianTrackLine(option as ITrackLineOption, start, end, rct);

            return tracker;
        }
        /// <summary>
        /// Maps open and close through the vertical axis, treating a missing or NaN value as NaN.
        /// Returns "open" when openY is NaN and closeY is not, "close" in the reverse case, and
        /// "both" in every other case.
        /// </summary>
        private string _getTrackSection()
        {
            var stockValuePointDataModel = _getStockValuePointDataModel();

            double? open = stockValuePointDataModel._getOpen(), close = stockValuePointDataModel._getClose();

            var yAxisView = ((_getPlotView() as ICartesianPlotView))._verticalAxisView();

            double? openY = null, closeY = null;

            if (!open.HasValue || Functions.isNaN(open))
            {
                openY = double.NaN;
            }
            else
            {
                openY = yAxisView._scaleModel._value(open);
            }

            if (!close.HasValue || Functions.isNaN(close))
            {
                closeY = double.NaN;
            }
            else
            {
                closeY = yAxisView._scaleModel._value(close);
            }

            if (Functions.isNaN(openY) && !Functions.isNaN(closeY))
            {
                return "open";
            }

            if (Functions.isNaN(closeY) && !Functions.isNaN(openY))
            {
                return "close";
            }

            return "both";
        }

        /// <summary>
        /// Sets the view rectangle to the bounding box of every non-null end point, then rebuilds
        /// the hit rectangles. Example: points spanning x 100 to 130 and y 40 to 120 give Rect(100,
        /// 40, 30, 80). With no points the rectangle is left unchanged. The rectangle is updated
        /// first because the open and close hit widths below read _rectangle().
        /// </summary>
        public void _refresh()
        {
            List<double?> xArray = null, yArray = null;

            xArray = new List<double?> { __highLowStart == null ? null : (double?)__highLowStart.x, this.__highLowEnd == null ? null : (double?)this.__highLowEnd.x, this.__openEnd == null ? null : (double?)this.__openEnd.x, this.__openStart == null ? null : (double?)this.__openStart.x, this.__closeEnd == null ? null : (double?)this.__closeEnd.x, this.__closeStart == null ? null : (double?)this.__closeStart.x };

            yArray = new List<double?> { __highLowStart == null ? null : (double?)__highLowStart.y, this.__highLowEnd == null ? null : (double?)this.__highLowEnd.y, this.__openEnd == null ? null : (double?)this.__openEnd.y, this.__openStart == null ? null : (double?)this.__openStart.y, this.__closeEnd == null ? null : (double?)this.__closeEnd.y, this.__closeStart == null ? null : (double?)this.__closeStart.y };

            xArray = xArray.filter(a => a.HasValue);

            yArray = yArray.filter(a => a.HasValue);

            if (xArray.Count > 0 && yArray.Count > 0)
            {
                double xMin = Math.min(xArray.toArray()), yMin = Math.min(yArray.toArray()), xMax = Math.max(xArray.toArray()), yMax = Math.max(yArray.toArray());

                this._updateRectangle(new Rect(xMin, yMin, xMax - xMin, yMax - yMin));
            }

            __hitRectangles = new List<IRectangle>();

            var highLowStart = this._highLowStart();

            if (highLowStart != null)
            {
                // A 20-pixel square centred on the stem's start; _hitTest maps index 0 to "high".
                var highRect = new Rect(highLowStart.x - __padding, highLowStart.y - __padding, 20, 20);

                _Utility._assignValueToArray(this.__hitRectangles, 0, highRect);
            }

            if (this.__openStart != null)
            {
                // Half the view width from the open tick's left end, which covers that tick: for
                // view width 30 and open y 70 it spans x 100 to 115 and y 60 to 80.
                var openRect = new Rect(this.__openStart.x, this.__openStart.y - __padding, _rectangle().width / 2, 20);

                _Utility._assignValueToArray(this.__hitRectangles, 1, openRect);
            }

            if (this.__closeEnd != null)
            {
                // Mirror of the open box, ending at the close tick's right end.
                var closeRect = new Rect(this.__closeEnd.x - _rectangle().width / 2, this.__closeEnd.y - __padding, _rectangle().width / 2, 20);

                _Utility._assignValueToArray(this.__hitRectangles, 2, closeRect);
            }

            if (this.__highLowEnd != null)
            {
                var lowRect = new Rect(this.__highLowEnd.x - __padding, this.__highLowEnd.y - __padding, 20, 20);

                _Utility._assignValueToArray(this.__hitRectangles, 3, lowRect);
            }

            if (this.__highLowStart != null)
            {
                if (this.__highLowEnd != null)
                {
                    // Spans from 10 pixels above the stem start to 10 below its end; when the end
                    // lies at the larger y, as _layoutContent sets it, the height is at least 20.
                    var rct = new Rect(this.__highLowStart.x - __padding, this.__highLowStart.y - __padding, 20, this.__highLowEnd.y - this.__highLowStart.y + 20);

                    _Utility._assignValueToArray(this.__hitRectangles, 4, rct);
                }
            }
        }

        /// <summary>
        /// Answers "IStockValuePointModel" with this view and "IDisplayablePipeLine" with the
        /// pipeline; other names go to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IStockValuePointModel":
                    return this;

                case "IDisplayablePipeLine":
                    return this.__pipeLine;

                default:
                    return base.queryInterface(name);
            }
        }

        #endregion methods
    }
}
