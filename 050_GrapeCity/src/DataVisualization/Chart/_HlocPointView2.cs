/*
 * Builds the interaction geometry of a high-low-open-close point from the six pixel points set at
 * layout. _refresh turns those points into the view's bounding rectangle and a fixed-slot list of
 * hit boxes, so it must run before anything reads _rectangle() or the boxes. _tracker expands each
 * configured tracker option into cross lines, and only on a line x axis. A CrossX option gives one
 * line per price part, each with its own hover rectangle, and a CrossY option gives a single line
 * over the whole point. queryInterface exposes the drawing pipeline and the stock value model by
 * name.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _HlocPointView
    {
        /// <summary>
        /// Options that yield null or no trackers add nothing, so the result can be empty but is
        /// never null.
        /// </summary>
        public override List<ITracker> _tracker()
        {
            var trackers = new List<ITracker>();
            foreach (var t in this._getDefinition()._plotConfigOption.trackers)
            {
                var definitions = this.insertTrackLine(t);
                if (definitions != null && definitions.Count > 0)
                {
                    definitions.forEach(tracker => trackers.push(tracker));
                }
            }
            return trackers;
        }
        private List<ITracker> insertTrackLine(ITrackerOption option)
        {
            // Trackers are produced only when the x axis view is a line axis. Any other axis, or a
            // tracker type other than CrossX and CrossY, yields null.
            if (!((this._getPlotView() as ICartesianPlotView)._xAxisView() is ILineAxisView))
            {
                return null;
            }
            if (option.type == TrackerType.CrossX)
            {
                return this._drawTrackLine(option as ITrackLineOption);
            }
            if (option.type == TrackerType.CrossY)
            {
                return new List<ITracker>() { this._drawTrackRectLine(option) };
            }
            return null;
        }
        private List<ITracker> _drawTrackLine(ITrackLineOption option)
        {
            // Builds up to four tracker lines, in the order open, close, high, low, each paired
            // with a rectangle. The open and close rectangles split the band between the two
            // prices, and the high and low rectangles take the space above and below that band.
            var axisView = (this._getPlotView() as ICartesianPlotView)._xAxisView() as ILineAxisView;
            var list = new List<ITracker>();
            IRectangle openRect = null;
            IRectangle closeRect = null;
            var start = _highLowStart();

            if (_openStartPoint != null)
            {
                // With no close point, the open rectangle is 10 pixels tall and starts at the open
                // price.
                var openHeight = __padding;
                var openTop = _openStartPoint.y;
                if (_closeEndPoint != null)
                {
                    // With open at pixel y 100 and close at 140, the open rectangle covers 100 to
                    // 120 and the close one 120 to 140. In the other order, open at 140 and close
                    // at 100, open covers 120 to 140 and close 100 to 120.
                    if (_closeEndPoint.y > _openStartPoint.y)
                    {
                        openHeight = Math.abs(new double?(_closeEndPoint.y - _openStartPoint.y)) / 2;
                    }
                    else
                    {
                        openTop = _closeEndPoint.y + Math.abs(new double?(_closeEndPoint.y - _openStartPoint.y)) / 2;
                        openHeight = Math.abs(new double?(_closeEndPoint.y - _openStartPoint.y)) / 2;
                    }
                }
                // Spans the full point width, starting at the open tick's left end.
                openRect = new Rect(_openStartPoint.x, openTop, _rectangle().width, openHeight);
                Point p1, p2;
                // With swapped axes the line is vertical at the rectangle's right edge across the
                // plot's height; otherwise it is horizontal at the open price across the plot's
                // width.
                if (this._swapAxes())
                {
                    var x = openRect.right;
                    p1 = new Point(x, axisView._plotRect().top);
                    p2 = new Point(x, axisView._plotRect().bottom);
                }
                else
                {
                    var y = _openStartPoint.y;
                    p1 = new Point(axisView._plotRect().left, y);
                    p2 = new Point(axisView._plotRect().right, y);
                }
                list.push(new _CartesianTrackLine(option, p1, p2, openRect));
            }

            if (_closeEndPoint != null)
            {
                var closeHeight = __padding;
                var closeTop = _closeEndPoint.y;
                if (_openStartPoint != null)
                {
                    if (_closeEndPoint.y > _openStartPoint.y)
                    {
                        // Placed directly under the open rectangle, which always exists in this
                        // branch because a set open point builds it above.
                        closeTop = openRect.bottom;
                        closeHeight = Math.abs(new double?(_closeEndPoint.y - _openStartPoint.y)) / 2;
                    }
                    else
                    {
                        closeHeight = Math.abs(new double?(_closeEndPoint.y - _openStartPoint.y)) / 2;
                    }
                }
                // Right-aligned with the end of the close tick.
                closeRect = new Rect(_closeEndPoint.x - _rectangle().width, closeTop, _rectangle().width, closeHeight);
                Point p1, p2;
                if (this._swapAxes())
                {
                    var x = closeRect.right;
                    p1 = new Point(x, axisView._plotRect().top);
                    p2 = new Point(x, axisView._plotRect().bottom);
                }
                else
                {
                    var y = _closeEndPoint.y;
                    p1 = new Point(axisView._plotRect().left, y);
                    p2 = new Point(axisView._plotRect().right, y);
                }
                list.push(new _CartesianTrackLine(option, p1, p2, closeRect));
            }

            if (start != null)
            {
                // Without open or close rectangles, the high rectangle reaches down to the
                // vertical middle of the point's bounds.
                var highBottom = _rectangle().top + _rectangle().height / 2;
                if (openRect != null && closeRect != null)
                {
                    highBottom = Math.a(openRect.top, closeRect.top);
                }
                else if (openRect != null || closeRect != null)
                {
                    highBottom = openRect != null ? openRect.top : closeRect.top;
                }
                // The rectangle starts 10 pixels above the high point. For example, high at y 50
                // and highBottom 100 give top 40 and height 60.
                var highHeight = Math.abs(new double?(start.y - __padding - highBottom));
                var highRect = new Rect(_rectangle().left, start.y - __padding, _rectangle().width, highHeight);
                Point p1, p2;
                if (this._swapAxes())
                {
                    var x = highRect.right;
                    p1 = new Point(x, axisView._plotRect().top);
                    p2 = new Point(x, axisView._plotRect().bottom);
                }
                else
                {
                    var y = start.y;
                    p1 = new Point(axisView._plotRect().left, y);
                    p2 = new Point(axisView._plotRect().right, y);
                }
                list.push(new _CartesianTrackLine(option, p1, p2, highRect));
            }

            if (_highLowEndPoint != null)
            {
                var center = _rectangle().top + _rectangle().height / 2;
                // A missing open or close rectangle contributes 0 here, and a combined result of 0
                // falls back to the vertical middle of the point's bounds.
                var openBottom = openRect != null ? openRect.bottom : 0;
                var closeBottom = closeRect == null ? 0 : closeRect.bottom;
                var lowTop = Math.b(openBottom, closeBottom);
                if (lowTop == 0)
                {
                    lowTop = center;
                }
                // Height is what remains of the bounds below lowTop. Bounds top 40, height 120 and
                // lowTop 140 give 120 - 100 = 20.
                var lowHeight = _rectangle().height - Math.abs(new double?(_rectangle().top - lowTop));
                var lowRect = new Rect(_rectangle().left, lowTop, _rectangle().width, lowHeight);
                Point p1, p2;
                if (this._swapAxes())
                {
                    var x = lowRect.right;
                    p1 = new Point(x, axisView._plotRect().top);
                    p2 = new Point(x, axisView._plotRect().bottom);
                }
                else
                {
                    var y = _highLowEndPoint.y;
                    p1 = new Point(axisView._plotRect().left, y);
                    p2 = new Point(axisView._plotRect().right, y);
                }
                list.push(new _CartesianTrackLine(option, p1, p2, lowRect));
            }
            return list;
        }
        private ITracker _drawTrackRectLine(ITrackerOption option)
        {
            var axisView = (this._getPlotView() as ICartesianPlotView)._xAxisView() as ILineAxisView;
            // Works on a clone, so the padding below does not change the view's own rectangle.
            var rectangle = _rectangle().clone();
            //Add padding above the rect for view
            rectangle.top = rectangle.top - __padding;
            rectangle.height = rectangle.height + __padding;
            Point s, e;

            // With swapped axes, a horizontal line crosses the plot at the middle of the padded
            // rectangle.
            if (this._swapAxes())
            {
                var p = rectangle.top + rectangle.height / 2;
                s = new Point(axisView._plotRect().left, p);
                e = new Point(axisView._plotRect().right, p);
            }
            else
            {
                // Otherwise the line is vertical. It sits at the left edge when
                // getHighAndLowPointType reports open, at the right edge when it reports close,
                // and at the center in every other case.
                var type = this.getHighAndLowPointType();
                var p = rectangle.left + rectangle.width / 2;
                if (type == "open")
                {
                    p = rectangle.left;
                }
                else if (type == "close")
                {
                    p = rectangle.left + rectangle.width;
                }
                s = new Point(p, axisView._plotRect().top);
                e = new Point(p, axisView._plotRect().bottom);
            }
            return new _CartesianTrackLine(option as ITrackLineOption, s, e, rectangle);
        }

        /// <summary>
        /// Returns open when only the close value maps to a number on the vertical axis, close when
        /// only the open value does, and both otherwise, including when neither maps.
        /// </summary>
        private string getHighAndLowPointType()
        {
            var point = _getStockValuePointDataModel();
            var openValue = point._getOpen();
            var closeValue = point._getClose();
            var plotView = _getPlotView() as ICartesianPlotView;
            var axisView = plotView._verticalAxisView();

            // A missing or NaN value is not passed to the scale and counts as NaN.
            double? open = openValue.HasValue && !Functions.isNaN(openValue) ? axisView._scaleModel._value(openValue) : double.NaN;
            double? close = closeValue.HasValue && !Functions.isNaN(closeValue) ? axisView._scaleModel._value(closeValue) : double.NaN;

            if (Functions.isNaN(open) && !Functions.isNaN(close))
            {
                return "open";
            }
            if (!Functions.isNaN(open) && Functions.isNaN(close))
            {
                return "close";
            }
            return "both";
        }


        public void _refresh()
        {
            // Collects the x and y of every set point, and the bounding rectangle is their min-max
            // box. For example, x values 80, 100 and 120 give left 80 and width 40.
            var _xSet = new List<double?>();
            if (_startPoint != null)
                _xSet.push(_startPoint.x);
            if (_highLowEndPoint != null)
                _xSet.push(_highLowEndPoint.x);
            if (_openStartPoint != null)
                _xSet.push(_openStartPoint.x);
            if (_openEndPoint != null)
                _xSet.push(_openEndPoint.x);
            if (_closeStartPoint != null)
                _xSet.push(_closeStartPoint.x);
            if (_closeEndPoint != null)
                _xSet.push(_closeEndPoint.x);
            var _ySet = new List<double?>();
            if (_startPoint != null)
                _ySet.push(_startPoint.y);
            if (_highLowEndPoint != null)
                _ySet.push(_highLowEndPoint.y);
            if (_openStartPoint != null)
                _ySet.push(_openStartPoint.y);
            if (_openEndPoint != null)
                _ySet.push(_openEndPoint.y);
            if (_closeStartPoint != null)
                _ySet.push(_closeStartPoint.y);
            if (_closeEndPoint != null)
                _ySet.push(_closeEndPoint.y);
            // With no points set, the rectangle is left as it was.
            if (_xSet.Count > 0 && _ySet.Count > 0)
            {
                var minX = Math.min(GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(_xSet));
                var minY = Math.min(GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(_ySet));
                var maxX = Math.max(GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(_xSet));
                var maxY = Math.max(GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(_ySet));
                _updateRectangle(new Rect(minX, minY, maxX - minX, maxY - minY));
            }

            // The box list is rebuilt from scratch on each call.
            _absRectList = new List<IRectangle>();
            var current = _highLowStart();
            if (current != null)
            {
                // A 20-pixel square centered on the high point.
                var itemRect = new Rect(current.x - __padding, current.y - __padding, 20, 20);
                _Utility._assignValueToArray<IRectangle>(_absRectList, 0, itemRect, null);
            }

            if (this._openStartPoint != null)
            {
                // The open box covers half the bounds width from the tick's left end and 10 pixels
                // above and below the open price. It reads _rectangle(), so the bounds update
                // above must come first.
                var openRect = new Rect(this._openStartPoint.x, this._openStartPoint.y - __padding, _rectangle().width / 2, 20);
                _Utility._assignValueToArray<IRectangle>(_absRectList, 1, openRect, null);
            }

            if (this._closeEndPoint != null)
            {
                // The close box mirrors the open box, ending at the close tick's right end.
                var closeRect = new Rect(this._closeEndPoint.x - _rectangle().width / 2, this._closeEndPoint.y - __padding, _rectangle().width / 2, 20);
                _Utility._assignValueToArray<IRectangle>(_absRectList, 2, closeRect, null);
            }

            if (this._highLowEndPoint != null)
            {
                var lowRect = new Rect(this._highLowEndPoint.x - __padding, this._highLowEndPoint.y - __padding, 20, 20);
                _Utility._assignValueToArray<IRectangle>(_absRectList, 3, lowRect, null);
            }

            if (current != null && _highLowEndPoint != null)
            {
                // Slot 4 spans from 10 pixels above the high point to 10 below the low point. High
                // y 50 and low y 150 give height 150 - 50 + 20 = 120.
                var height = _highLowEndPoint.y - current.y + 20;
                var allPointRect = new Rect(current.x - __padding, current.y - __padding, 20, height);
                _Utility._assignValueToArray<IRectangle>(_absRectList, 4, allPointRect, null);
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // Name-based lookup: the pipeline and the stock value model are served here, and
                // every other name goes to the base class.
                case "IDisplayablePipeLine":
                    return _displayablePipeLine;
                case "IStockValuePointModel":
                    return this;
                default:
                    return base.queryInterface(name);
            }
        }
    }
}
