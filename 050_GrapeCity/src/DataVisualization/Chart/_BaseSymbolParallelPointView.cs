/*
 * Draws a parallel-plot data point as a symbol. The location comes from the subclass's
 * _calculateLocation, is cached, and is cleared by _dirtyLayout. Layout turns that location into a
 * square centred on it, or hides the point when there is no usable location. Drawing builds the
 * symbol from the symbol definition and keeps it, so that contains and hit testing follow the
 * symbol's own shape rather than the layout rectangle.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseSymbolParallelPointView<TOwnerView, TPointDataModel> :
        _BaseParallelPointView<TOwnerView, TPointDataModel>, ISymbolParallelPointView
        where TOwnerView : IParallelSeriesView
        where TPointDataModel : IParallelPointDataModel
    {
        /// <summary>
        /// Cached definition, which _symbolDefinition reuses only while the point has no internal
        /// style.
        /// </summary>
        private ISymbolDefinition _defaultStyleSymbolDefinition;
        /// <summary>
        /// Set by each _renderSymbol call; it is null before the first render or when the
        /// definition creates no symbol.
        /// </summary>
        private ISymbol _currentSymbol;
        /// <summary>
        /// Raw coordinate stored by _setCoordinateValue; _getX and _getY return null while it is
        /// unset.
        /// </summary>
        private IPoint _coordinateValue;
        /// <summary>
        /// Built on the first _getStyle call and reused after that.
        /// </summary>
        private IStyle _style;
        /// <summary>
        /// Cached result of _calculateLocation; null means it must be computed again.
        /// </summary>
        private IPoint _location;

        protected abstract IPoint _calculateLocation();

        protected bool _showSymbol()
        {
            // A missing symbols option counts as false, so symbols are hidden unless the plot
            // config turns them on.
            return _NativeExtension._toNonNullBoolean(_getPlotView()._getDefinition()._plotConfigOption.symbols, false);
        }

        private ISymbolDefinition _createDefaultStyleSymbolDefinition()
        {
            var plotDef = _getParallelSeriesView()._getParallelPlotView()._getDefinition() as IParallelPlotDefinition;

            // The category stays null unless the shape encoding uses a single data field; in that
            // case it is that field's aggregated value for this point.
            DataValueType category = null;
            var shapeLegendEncodingDef = plotDef._getEncodingsDefinition()._getShapeEncodingDefinition();
            if (shapeLegendEncodingDef is _SingleDataFieldLegendEncodingDefinition singleShapeLegendEncodingDef)
                category = _getAggregateValue(singleShapeLegendEncodingDef._fieldDefinition()._dataField, singleShapeLegendEncodingDef._aggregate());

            var styleShape = _getStyleSymbolShape();
            var shape = this.shape;
            var defaultShape = this.defaultShape;

            // The provider list, the category and three shape candidates (style shape, point
            // shape, then "Dot") go to the default policy, which picks the definition.
            return SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy()
                .getSymbolDefinition(
                    plotDef._getSymbolDefinitionProviderList(),
                    category,
                    styleShape,
                    shape,
                    defaultShape);
        }

        protected virtual IRectangle _calculateSymbolRectangle(IPoint pointLocation)
        {
            var pointSize = size;
            var styleSize = _getStyleSymbolSize();
            double sizeValue;
            // The point size scales the style size. For example, style size 10 with point size 1.5
            // gives 15, so the rectangle starts at (x-7.5, y-7.5) and is 15 by 15. Without a point
            // size, it is 10 by 10.
            if (!pointSize.HasValue)
                sizeValue = styleSize;
            else
                sizeValue = styleSize * pointSize.Value;

            return new Rect(
                pointLocation.x - sizeValue / 2,
                pointLocation.y - sizeValue / 2,
                sizeValue,
                sizeValue);
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            var location = _getLocation();

            // A null or NaN location, such as when no axis matched the point, hides the point
            // instead of laying it out at an invalid position.
            if (location == null || double.IsNaN(location.x) || double.IsNaN(location.y))
                _visible = false;
            else
            {
                _updateRectangle(_calculateSymbolRectangle(location));
                _visible = true;
            }
        }

        public override void _dirtyLayout()
        {
            base._dirtyLayout();
            _location = null;
        }

        public override IPoint _getLocation()
        {
            if (_location != null)
                return _location;

            var point = _calculateLocation();
            _location = point;
            return point;
        }

        public override bool contains(IPoint point)
        {
            // After a render, the symbol's own shape decides the hit; before that, the layout
            // rectangle is used.
            if (_currentSymbol != null)
                return _currentSymbol.contains(point);
            return _rectangle().contains(point);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (!_showSymbol())
                return;

            // The layout rectangle is scaled by _scale before drawing, so the drawn symbol can
            // differ in size from the laid-out one.
            _renderSymbol(render, _RectangleUtility._scaleRectangle(_rectangle(), _scale), context);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Points on other z levels never report a hit.
            if (_zLevel != currentZLevel)
                return null;

            if (!this.contains(point))
                return null;

            HitTestResult result = null;
            // A hit on the nested layout list view wins over the point itself.
            var layoutView = _pointLayoutListView();
            if (layoutView != null)
                result = layoutView._hitTest(point, currentZLevel, prediction);
            if (result != null)
                return result;

            result = new HitTestResult(point, this, this, ElementType.DataPoint, null);
            // With no prediction every hit is accepted; otherwise the predicate can reject it, and
            // the result is null.
            if (prediction == null || prediction.predicate(result))
                return result;
            return null;
        }

        public void _renderSymbol(IRender render, IRectangle rect, IRenderContext context)
        {
            // The external data-point style is merged in after the computed style, so it reaches
            // the symbol created from it.
            var pointStyle = _calculateStyle(context);
            _applyDataPointExternalStyle(pointStyle);
            _currentSymbol = _symbolDefinition().createSymbol(rect, pointStyle);

            if (_currentSymbol != null)
                _currentSymbol.render(render, context);
        }

        #region _ISymbolParallelPointView
        public string defaultShape => "Dot";

        public ISymbolDefinition _symbolDefinition()
        {
            // A point with an internal style gets a fresh definition on every call.
            if (_defaultStyleSymbolDefinition != null && _internalStyle() == null)
                return _defaultStyleSymbolDefinition;
            _defaultStyleSymbolDefinition = _createDefaultStyleSymbolDefinition();
            return _defaultStyleSymbolDefinition;
        }

        public ISymbol _symbol()
        {
            return _currentSymbol;
        }

        public void _setCoordinateValue(IPoint value)
        {
            _coordinateValue = value;
        }

        public IPoint _getCoordinateValue()
        {
            return _coordinateValue;
        }

        public IStyle _getStyle()
        {
            if (_style == null)
            {
                _style = _StyleUtility._buildStyle();
                // The internal style is read only once, when this style is first built.
                _OptionUtility._applyDataPointStyleOption(_style, _internalStyle());
            }
            return _style;
        }

        public double? _getX()
        {
            if (_coordinateValue == null)
                return null;
            return _coordinateValue.x;
        }

        public double? _getY()
        {
            if (_coordinateValue == null)
                return null;
            return _coordinateValue.y;
        }
        #endregion

    }
}
