/*
 * Lays out and draws one high-low-open-close chart point: a vertical line from the highest to the
 * lowest price, a left tick at the open price and a right tick at the close price. _layoutContent
 * maps the point's four values through the plot's x and y scales into six stored pixel points. It
 * then calls _refresh to rebuild the bounding rectangle and hit boxes, and registers the view with
 * the plot. _drawView applies style and flushes a pipeline holding only this view, and _draw
 * strokes whichever segments have both ends set. Hit testing, adorner positions and data labels
 * all read the same stored points.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _HlocPointView : _StockPointView, IHlocPointView, IStockPointView, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, IRectangleViewUpdater, IStockValuePointModel, ICartesianPointModel, IPointModel, IDisplayable
    {
        /// <summary>
        /// Hit boxes in pixel coordinates, filled by _refresh at fixed slots: 0 high, 1 open, 2
        /// close, 3 low, 4 the whole high-to-low span. _hitTest turns the slot index into the part
        /// name, so both must keep the same order.
        /// </summary>
        private List<IRectangle> _absRectList;
        /// <summary>
        /// Half the 20-pixel size of the square hit boxes, so a box reaches 10 pixels to each side
        /// of its point; also the default height of tracker rectangles.
        /// </summary>
        public const double __padding = 10;
        /// <summary>
        /// Top end of the vertical line, at the smallest pixel y among the values that mapped.
        /// </summary>
        private IPoint _startPoint;
        /// <summary>
        /// Bottom end of the vertical line, at the largest pixel y among the values that mapped.
        /// </summary>
        private IPoint _highLowEndPoint;
        /// <summary>
        /// The open tick runs from half the column width left of center to the center.
        /// </summary>
        private IPoint _openStartPoint;
        private IPoint _openEndPoint;
        /// <summary>
        /// The close tick runs from the center to half the column width right of it.
        /// </summary>
        private IPoint _closeStartPoint;
        private IPoint _closeEndPoint;
        private readonly DisplayablePipeLine _displayablePipeLine;

        public _HlocPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder) : base(ownerView, data, index, pointStyleBuilder)
        {
            // The pipeline holds just this view, so flushing it in _drawView works on this view
            // alone.
            _displayablePipeLine = new DisplayablePipeLine(new IDisplayable[] { this });
        }
        #region HighLow properties
        public IPoint _highLowStart()
        {
            return _startPoint;
        }
        /// <summary>
        /// Setters store a clone, so later changes to the caller's point do not move this view, and
        /// null clears the point; getters hand back the stored instance itself.
        /// </summary>
        public void _setHighLowStart(IPoint value)
        {
            if (value != null)
            {
                _startPoint = value.clone();
            }
            else
            {
                _startPoint = null;
            }
        }

        public IPoint _highLowEnd()
        {
            return _highLowEndPoint;
        }
        public void _setHighLowEnd(IPoint value)
        {
            if (value != null)
            {
                _highLowEndPoint = value.clone();
            }
            else
            {
                _highLowEndPoint = null;
            }
        }

        public IPoint _openStart()
        {
            return _openStartPoint;
        }
        public void _setOpenStart(IPoint value)
        {
            if (value != null)
            {
                _openStartPoint = value.clone();
            }
            else
            {
                _openStartPoint = null;
            }
        }

        public IPoint _openEnd()
        {
            return _openEndPoint;
        }
        public void _setOpenEnd(IPoint value)
        {
            if (value != null)
            {
                _openEndPoint = value.clone();
            }
            else
            {
                _openEndPoint = null;
            }
        }

        public IPoint _closeStart()
        {
            return _closeStartPoint;
        }
        public void _setCloseStart(IPoint value)
        {
            if (value != null)
            {
                _closeStartPoint = value.clone();
            }
            else
            {
                _closeStartPoint = null;
            }
        }

        public IPoint _closeEnd()
        {
            return _closeEndPoint;
        }
        public void _setCloseEnd(IPoint value)
        {
            if (value != null)
            {
                _closeEndPoint = value.clone();
            }
            else
            {
                _closeEndPoint = null;
            }
        }
        #endregion
        /// <summary>
        /// Casts the owning plot view with as, so it yields null for any other plot type.
        /// </summary>
        protected IHlocPlotView _hlocPlotView()
        {
            return this._getPlotView() as IHlocPlotView;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // beginTransform brackets the styling and drawing together with restoreTransform at
            // the end.
            render.beginTransform();
            var style = _calculateStyle(context);
            _StyleUtility._applyStyle(render, style);
            // The point's external style is applied after the computed style.
            this._applyDataPointExternalStyle(render);
            _displayablePipeLine._flush(render, context);
            render.restoreTransform();
        }
        public void _draw(IRender render, IRenderContext context)
        {
            // Each segment is drawn only when both of its ends exist; a part whose value was
            // missing or NaN at layout never gets its points set there.
            var start = _highLowStart();
            if (start != null && _highLowEndPoint != null)
            {
                render.drawLine(start.x, start.y, _highLowEndPoint.x, _highLowEndPoint.y, null, null);
            }

            // Ticks of zero length are skipped, for example when the column width maps to zero
            // pixels.
            if (_openStartPoint != null && _openEndPoint != null && !_openStartPoint.equalsWith(_openEndPoint))
            {
                render.drawLine(_openStartPoint.x, _openStartPoint.y, _openEndPoint.x, _openEndPoint.y, null, null);
            }

            if (_closeStartPoint != null && _closeEndPoint != null && !_closeStartPoint.equalsWith(_closeEndPoint))
            {
                render.drawLine(_closeStartPoint.x, _closeStartPoint.y, _closeEndPoint.x, _closeEndPoint.y, null, null);
            }
        }

        /// <summary>
        /// True when the point lies in any hit box from _refresh, including the span box in slot 4.
        /// </summary>
        public bool _contains(IPoint point)
        {
            foreach (var item in _absRectList)
            {
                if (item.contains(point))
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

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Views on another z level are rejected outright, without trying the base class.
            if (_zLevel != currentZLevel)
            {
                return null;
            }
            //as absolute rectangle, just search in the list
            for (var i = 0; i < this._absRectList.Count; i++)
            {
                var rect = this._absRectList[i];
                if (rect != null && rect.contains(point))
                {
                    string name;
                    // The slot index gives the part name; a match in slot 4, the span box, gets a
                    // null name.
                    switch (i)
                    {
                        case 0:
                            name = "high";
                            break;
                        case 1:
                            name = "open";
                            break;
                        case 2:
                            name = "close";
                            break;
                        case 3:
                            name = "low";
                            break;
                        default:
                            name = null;
                            break;
                    }

                    var res = new HitTestResult(point, this, this, ElementType.DataPoint, name);
                    // The first box that holds the point decides the outcome. If the prediction
                    // rejects it, null is returned without trying later boxes or the base class.
                    if (prediction == null || prediction.predicate(res))
                    {
                        return res;
                    }
                    return null;
                }
            }
            // Reached only when no box holds the point.
            return base._hitTest(point, currentZLevel, prediction);
        }

        /// <summary>
        /// Order is high, open, close, low. Each location is a clone, so moving an adorner cannot
        /// shift the stored layout points.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations()
        {
            var locations = new List<IPoint>();
            if (this._highLowStart() != null)
            {
                locations.push(this._highLowStart().clone());
            }
            if (this._openStart() != null)
            {
                locations.push(this._openStart().clone());
            }
            if (this._closeEnd() != null)
            {
                locations.push(this._closeEnd().clone());
            }
            if (this. _highLowEnd() != null)
            {
                locations.push(this. _highLowEnd().clone());
            }
            return locations;
        }

        public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            // No label view is created when the point has no label content.
            var content = _dataLabel();
            if (content != null)
            {
                return new _HlocDataLabelView(this, content, option);
            }
            return null;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The base layout runs first; the point positions below are worked out from the plot's
            // scales afterwards.
            base._layoutContent(render, rectangle, context);
            var point = _getStockValuePointDataModel();
            var highValue = point._getHigh();
            var lowValue = point._getLow();
            var openValue = point._getOpen();
            var closeValue = point._getClose();
            var plotView = _hlocPlotView();

            var distance = plotView._minDistanceInDimensionValues();
            if (distance != null)
            {
                distance = plotView._minDistanceInDimensionValues();
            }
            // Without a known minimum spacing between x values, the column spans one scale unit
            // times the bar width.
            var gapWidth = distance != null ? distance.Value : 1;
            var axisX = plotView._xAxisView();
            var axisY = plotView._yAxisView();

            //Get the middle position of data point column on the current X axis scale.
            var xScaleValue = _getCartesianGroupView()._getXScaleValue(this);
            // A point with no x scale position is not laid out and is not added to the plot's
            // visual views.
            if (xScaleValue == null) return;

            // The column is centered on the scale value. With value 3, gap 1 and bar width 0.6 it
            // spans 2.7 to 3.3 in scale units, which the x scale then maps to pixels x1 and x2.
            var columnStartValue = xScaleValue.Value - 0.5 * gapWidth * plotView._barWidth();
            var columnEndValue = columnStartValue + gapWidth * plotView._barWidth();
            var dataX1 = axisX._scaleModel._value(new double?(columnStartValue));
            var dataX2 = axisX._scaleModel._value(new double?(columnEndValue));
            if (dataX1 == null || dataX2 == null) return;
            // If either column edge fails to map, layout stops here.
            if (Functions.isNaN(dataX1) || Functions.isNaN(dataX2)) return;
            double x1 = dataX1.Value, x2 = dataX2.Value;
            double centerX = (x1 + x2) / 2;

            var high = axisY._scaleModel._value(highValue);
            var low = axisY._scaleModel._value(lowValue);
            var open = axisY._scaleModel._value(openValue);
            var close = axisY._scaleModel._value(closeValue);
            // Missing values become NaN so the filter below drops them from the extent.
            var highY = high != null ? high.Value : double.NaN;
            var lowY = low != null ? low.Value : double.NaN;
            var openY = open != null ? open.Value : double.NaN;
            var closeY = close != null ? close.Value : double.NaN;
            var e = new List<double>() { highY, lowY, openY, closeY };
            e = e.filter(value => !Functions.isNaN(value));
            // topY is the smallest and bottomY the largest pixel y of the values that mapped, so
            // the line covers open and close even when they fall outside high and low. With
            // nothing mapped, both stay NaN.
            var topY = e.Count > 0 ? Math.min(e.toArray()) : double.NaN;
            var bottomY = e.Count > 0 ? Math.max(e.toArray()) : double.NaN;

            // Each point is assigned only when its coordinates are numbers; otherwise the field
            // keeps whatever it held before.
            if (!Functions.isNaN(centerX) && !Functions.isNaN(topY))
            {
                _startPoint = new Point(centerX, topY);
            }
            if (!Functions.isNaN(centerX) && !Functions.isNaN(bottomY))
            {
                _highLowEndPoint = new Point(centerX, bottomY);
            }
            if (!Functions.isNaN(centerX) && !Functions.isNaN(openY))
            {
                // The tick length is half the pixel column width. For example, x1 = 80 and x2 =
                // 120 give center 100 and an open tick from 80 to 100.
                _openStartPoint = new Point(centerX - Math.abs(new double?(x2 - x1)) / 2, openY);
                _openEndPoint = new Point(centerX, openY);
            }
            if (!Functions.isNaN(centerX) && !Functions.isNaN(closeY) && !Functions.isNaN(x2) && !Functions.isNaN(x1))
            {
                _closeStartPoint = new Point(centerX, closeY);
                // Mirrors the open tick to the right: with the same numbers the close tick runs
                // from 100 to 120.
                _closeEndPoint = new Point(centerX + Math.abs(new double?(x2 - x1)) / 2, closeY);
            }
            // _refresh must run after all points are set, since it derives the bounding rectangle
            // and hit boxes from them.
            _refresh();
            // The view is registered with the plot only after a completed layout.
            plotView._visualViews.push(this);
        }

    }
}
