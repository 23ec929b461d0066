/*
 * Draws a chart data point as a symbol inside its layout rectangle. To draw, it scales the
 * rectangle, squares it, picks a symbol definition and renders a symbol from it. The definition
 * comes from the plot's provider list, using the shape encoding's aggregate value and the style,
 * point and default shape names. The rendered symbol is kept so containment tests can use its real
 * outline. Hit testing checks the z-level and the displayable pipeline first, then asks the point
 * layout list view, and otherwise returns a DataPoint result that the optional prediction can
 * reject. Outline coordinates are built lazily from the rectangle, and an externally set
 * coordinate value feeds the X and Y getters.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Style;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Chart.Geometry;
using GrapeCity.DataVisualization.Chart.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseSymbolCartesianPointView : _CartesianPointView, ISymbolCartesianPointView, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, ISymbolPointView, IRectangleViewUpdater, ISymbolPoint, IXyLocation, IDisplayable
    {
        /// <summary>
        /// Returned by queryInterface for the "IDisplayablePipeLine" name, flushed in _drawView and
        /// used as the first containment gate in _hitTest.
        /// </summary>
        private readonly DisplayablePipeLine _displayablePipeLine;
        /// <summary>
        /// Reused only while no internal style is set; when one is set, _symbolDefinition rebuilds
        /// the definition on every call.
        /// </summary>
        private ISymbolDefinition _cachedSymbolDefinition;
        /// <summary>
        /// Set by each _renderSymbol call and null before the first one, in which case _contains
        /// falls back to the plain rectangle.
        /// </summary>
        private ISymbol _currentSymbol;
        private readonly string _defaultShape;

        public string defaultShape
        {
            get
            {
                return this._defaultShape;
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IDisplayablePipeLine")
                return this._displayablePipeLine;
            return base.queryInterface(name);
        }

        private ISymbolDefinition _createSymbolDefinition()
        {
            // dataValueType stays null unless the shape encoding is a single-field legend
            // encoding, in which case it holds that field's aggregated value for this point.
            var plotDefinition = _getCartesianPlotView()._getCartesianPlotDefinition();

            DataValueType dataValueType = null;

            var shapeEncodingDefinition = plotDefinition._encodingsDefinition._getShapeEncodingDefinition();
            if (shapeEncodingDefinition is _SingleDataFieldLegendEncodingDefinition)
            {
                dataValueType = _getAggregateValue(((_SingleDataFieldLegendEncodingDefinition)shapeEncodingDefinition)._fieldDefinition()._dataField,
                    ((_SingleDataFieldLegendEncodingDefinition)shapeEncodingDefinition)._aggregate());
            }

            string styleShapeName = _getStyleSymbolShape();
            string shapeName = shape;
            string defaultShapeName = defaultShape;

            return SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinition(plotDefinition._getSymbolDefinitionProviderList(), dataValueType, styleShapeName, shapeName, defaultShapeName);
        }

        override public List<double> _getXs()
        {
            // Both lists are filled together by _createPoints, so a call to either getter leaves
            // the other one set as well.
            if (_xs == null)
                _createPoints();

            return _xs;
        }

        override public List<double> _getYs()
        {
            if (_ys == null)
                _createPoints();

            return _ys;
        }

        private void _createPoints()
        {
            // The coordinates come from the rectangle as it is at first request and stay cached
            // afterwards.
            var polygon = _Util.createPtsFromRect(_rectangle(), 20);
            _setXs(polygon._xs);
            _setYs(polygon._ys);
        }

        public void _draw(IRender render, IRenderContext context)
        {
            // When the symbol is hidden nothing is drawn, and _currentSymbol keeps whatever the
            // last render produced.
            if (showSymbol())
                _renderSymbol(render, _RectangleUtility._scaleRectangle( _rectangle(), _scale), context);
        }

        public ISymbolDefinition _symbolDefinition()
        {
            if (this._cachedSymbolDefinition == null || _internalStyle() != null)
                this._cachedSymbolDefinition = this._createSymbolDefinition();

            return this._cachedSymbolDefinition;
        }

        public ISymbol _symbol()
        {
            return this._currentSymbol;
        }

        public void _renderSymbol(IRender render, IRectangle rect, IRenderContext context)
        {
            IStyle style = _calculateStyle(context);
            _applyDataPointExternalStyle(style);

            // Symbols are created in a square so the shape is not stretched when the layout
            // rectangle is not square.
            var realSize = _getSquareRectangle(rect);

            this._currentSymbol = _symbolDefinition().createSymbol(realSize, style);

            this._currentSymbol.render(render, context);
        }

        /// <summary>
        /// The square takes the shorter side and is centred along the longer one. For example, left
        /// 10, top 0, width 30 and height 10 gives size 10 and left 10 + (30 - 10) / 2 = 20, so the
        /// result is 20, 0, 10, 10.
        /// </summary>
        private IRectangle _getSquareRectangle(IRectangle rect)
        {
            double size = default(double);

            IRectangle result = rect.clone();
            if (rect.width < rect.height)
                size = rect.width;
            else
                size = rect.height;

            if (rect.width > rect.height)
                result.left = rect.left + (rect.width - rect.height) / 2.0;
            else if (rect.height > rect.width)
                result.top = rect.top + (rect.height - rect.width) / 2.0;

            result.height = result.width = size;

            return result;
        }

        public bool _contains(IPoint point)
        {
            // Testing against the rendered symbol follows its actual shape rather than the whole
            // rectangle.
            if (this._currentSymbol != null)
            {
                return this._currentSymbol.contains(point);
            }

            return _rectangle().contains(point);
        }

        public bool _cutOff()
        {
            // 图形尺寸无法计算出，认为不会被裁剪。
            return false;
        }

        public override List<double?> _getYValues(bool isDisplayed)
        {
            // Only displayed values are replaced. An XY model yields its display value and a range
            // model yields its displayed upper bound, each as a one-item list.
            if (!isDisplayed)
                return base._getYValues(isDisplayed);

            var dataModel = _getCartesianPointDataModel();

            if (dataModel is IXyValuePointDataModel)
                return new List<double?>() { _displayValue() };

            if (dataModel is IRangeValuePointDataModel)
                return new List<double?>() { _displayUpper() };

            return base._getYValues(isDisplayed);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Points on another z-level, or outside the pipeline's area, are rejected before any
            // child view is asked.
            if (_zLevel != currentZLevel)
                return null;

            if (!this._displayablePipeLine.contains(point))
                return null;

            HitTestResult result = null;

            var pointLayoutListView = _pointLayoutListView();
            if (pointLayoutListView != null)
            {
                // A hit on the layout list view takes precedence over a hit on the point itself.
                result = pointLayoutListView._hitTest(point, currentZLevel, prediction);
            }

            if (result != null)
            {
                return result;
            }

            // This view is passed both as the hit element and as the source.
            result = new HitTestResult(point, this, this, ElementType.DataPoint, null);

            // Without a prediction the DataPoint result is returned unconditionally; with one, a
            // failed predicate yields null.
            if (prediction != null)
            {
                if (prediction.predicate(result))
                    return result;
                return null;
            }

            return result;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // The pipeline is flushed between beginTransform and restoreTransform so that
            // transforms it applies do not carry over to later drawing.
            render.beginTransform();
            this._displayablePipeLine._flush(render, context);
            render.restoreTransform();
        }

        public override IStyle _calculateStyle(IRenderContext context)
        {
            var re = base._calculateStyle(context);
            _applyDataPointExternalStyle(re);
            return re;
        }

        public void _update(IRectangle rectangle)
        {
            _updateRectangle(rectangle);
        }

        public override IRectangle _boundRectangle()
        {
            var re = base._boundRectangle();

            if (re == null) return null;

            // A hidden symbol collapses to a zero-size rectangle at the original centre, so the
            // point keeps its position but takes no area.
            if (!showSymbol())
                re = new Rect(re.center.x, re.center.y, 0, 0);

            return re;
        }

        public string _getSymbolName()
        {
            return shape != null ?shape: defaultShape;
        }

        public override bool _isVisible()
        {
            // Values outside the axes range hide the point regardless of the base visibility
            // rules.
            if (valueIsOutOfAxesRange) return false;

            return base._isVisible();
        }

        private IPoint _coordinateValue;

        public IPoint _getCoordinateValue()
        {
            return this._coordinateValue;
        }

        public void _setCoordinateValue(IPoint value)
        {
            this._coordinateValue = value;
        }

        private IStyle _style;
        public IStyle _getStyle()
        {
            // Built once on first access from the internal style; later changes to the internal
            // style do not reach this cached style.
            if (this._style == null)
            {
                this._style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _OptionUtility._applyDataPointStyleOption(this._style, _internalStyle());
            }

            return this._style;
        }

        public double? _getX()
        {
            // Both coordinate getters return null until _setCoordinateValue has supplied a point.
            if(this._coordinateValue == null )
            {
                return null;
            }
            return this._coordinateValue.x;
        }

        public double? _getY()
        {
            if (this._coordinateValue == null)
            {
                return null;
            }
            return this._coordinateValue.y;
        }
    }
}
