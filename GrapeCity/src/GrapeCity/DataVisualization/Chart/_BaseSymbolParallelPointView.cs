/*
 * Turns a parallel-plot data point into a drawable symbol. A subclass supplies the point's
 * location, layout centres a square symbol rectangle on it, and drawing builds a symbol instance
 * from the chosen symbol definition and the computed style. The location, symbol definition,
 * symbol instance and style are cached in fields, and _dirtyLayout clears the location so the next
 * layout recomputes it. Hit testing uses the symbol instance made by the last render, or the
 * laid-out rectangle if no render has happened yet.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    // 泛型参数说明：
    // TOwnerView：所在的SeriesView类型。（使用this.SeriesView时操作）
    // TPointDataModel：所在的DataPointDataModel类型。（使用this.DataPointDataModel时操作）
    public abstract partial class _BaseSymbolParallelPointView<TOwnerView, TPointDataModel> : _BaseParallelPointView<TOwnerView, TPointDataModel>, ISymbolParallelPointView
            where TOwnerView : IParallelSeriesView
            where TPointDataModel : IParallelPointDataModel
    {
        /// <summary>
        /// Cached definition, which _symbolDefinition rebuilds whenever the point has its own
        /// internal style.
        /// </summary>
        private ISymbolDefinition _symbolDef;
        /// <summary>
        /// Replaced on each render. contains and _symbol read it, so both see the shape from the
        /// previous draw.
        /// </summary>
        private ISymbol _symbolInstance;
        private IPoint _point;
        private IStyle _style;
        /// <summary>
        /// Location cache, filled by _getLocation and reset to null by _dirtyLayout.
        /// </summary>
        private IPoint _location;

        protected _BaseSymbolParallelPointView(TOwnerView seriesView, TPointDataModel model, IPointStyleBuilder pointStyleBuilder)
            : base(seriesView, model, pointStyleBuilder)
        {
        }

        // 由子类重写
        protected abstract IPoint _calculateLocation();

        protected bool _showSymbol()
        {
            // Reads the plot's symbols option, passing false as the fallback for an unset value.
            var isShowSymbol = _NativeExtension._toNonNullBoolean(_getPlotView()._getDefinition()._plotConfigOption.symbols, false);
            return isShowSymbol;
        }
        private ISymbolDefinition _createSymbolDef()
        {
            var plotDefinition = _getParallelSeriesView()._getParallelPlotView()._getDefinition() as IParallelPlotDefinition;
            DataValueType dataValueType = null;
            var shapeEncoding = plotDefinition._getEncodingsDefinition()._getShapeEncodingDefinition();
            // Only a single-field shape encoding yields a data value type; otherwise null is
            // passed to the policy.
            if (shapeEncoding is _SingleDataFieldLegendEncodingDefinition)
            {
                var fieldDefinition = (shapeEncoding as _SingleDataFieldLegendEncodingDefinition)._fieldDefinition();
                var field = fieldDefinition._dataField;
                var aggregate = (shapeEncoding as _SingleDataFieldLegendEncodingDefinition)._aggregate();
                dataValueType = _getAggregateValue(field, aggregate);
            }
            var pointStyleShape = _getStyleSymbolShape();
            var shape = this.shape;
            var defaultShape = this.defaultShape;
            var positionProviderList = plotDefinition._getSymbolDefinitionProviderList();
            // The policy chooses from the plot's providers, the data value type, the style shape,
            // this point's shape and "Dot" as the default.
            return SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinition(positionProviderList, dataValueType, pointStyleShape, shape, defaultShape);
        }
        /// <summary>
        /// Square rectangle centred on the location, whose side is the style symbol size times the
        /// optional size factor.
        /// </summary>
        protected virtual IRectangle _calculateSymbolRectangle(IPoint pointLocation)
        {
            var size = _getStyleSymbolSize();
            if (this.size != null)
            {
                // For example, style size 10 and factor 1.5 give 15, so location (100, 50) yields
                // Rect(92.5, 42.5, 15, 15).
                size = size * this.size.Value;
            }
            var x = pointLocation.x - size / 2;
            var y = pointLocation.y - size / 2;
            var width = size;
            var height = size;
            return new Rect(x, y, width, height);
        }
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            var location = _getLocation();
            // A missing or NaN coordinate hides the point instead of laying out an invalid
            // rectangle; the radial subclass returns null when no axis matches.
            if (null == location || TypeScript.Functions.isNaN(location.x) || TypeScript.Functions.isNaN(location.y))
            {
                this._visible = false;
            }
            else
            {
                var right = _calculateSymbolRectangle(location);
                this._updateRectangle(right);
                this._visible = true;
            }
        }

        public override void _dirtyLayout()
        {
            base._dirtyLayout();
            this._location = null;
        }

        /// <summary>
        /// Computes the location at most once per layout pass through the subclass hook, then
        /// serves the cached value.
        /// </summary>
        public override IPoint _getLocation()
        {
            if (null != this._location)
            {
                return this._location;
            }
            var location = this._calculateLocation();
            this._location = location;
            return location;
        }
        public override bool contains(IPoint point)
        {
            if ((null != this._symbolInstance))
            {
                return this._symbolInstance.contains(point);
            }
            // Before the first render no symbol instance exists, so the laid-out rectangle is
            // used.
            return this._rectangle().contains(point);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (this._showSymbol())
            {
                // Drawing uses the layout rectangle scaled by _scale, so the rendered symbol can
                // differ in size from the rectangle stored by layout.
                this._renderSymbol(render, _RectangleUtility._scaleRectangle(this._rectangle(), this._scale), context);
            }
        }

        /// <summary>
        /// Returns null when the z-level differs, the point misses this view, or the prediction
        /// rejects the result.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel != currentZLevel)
            {
                return null;
            }
            if (!this.contains(point))
            {
                return null;
            }
            var layoutListView = this._pointLayoutListView();
            var hitTestResult = default(HitTestResult);
            // A nested layout-list view gets the first chance to claim the hit.
            if ((null != layoutListView))
            {
                hitTestResult = layoutListView._hitTest(point, currentZLevel, prediction);
            }
            if (null != hitTestResult)
            {
                return hitTestResult;
            }
            // Otherwise the point itself is reported as a DataPoint hit, which the optional
            // prediction may still reject.
            hitTestResult = new HitTestResult(point, this, this, ElementType.DataPoint, null);
            if (prediction == null || prediction.predicate(hitTestResult))
            {
                return hitTestResult;
            }
            return null;
        }
        public void _renderSymbol(IRender render, IRectangle rect, IRenderContext context)
        {
            // The style is computed fresh on each render, and external data-point styling is then
            // applied to it before the symbol is created.
            var style = this._calculateStyle(context);
            this._applyDataPointExternalStyle(style);
            this._symbolInstance = this._symbolDefinition().createSymbol(rect, style, null, null);
            if (null != this._symbolInstance)
            {
                this._symbolInstance.render(render, context);
            }
        }
        public string defaultShape
        {
            get { return "Dot"; }
        }
        public ISymbolDefinition _symbolDefinition()
        {
            // When an internal style is present, the definition is rebuilt on every call instead
            // of reusing the cache.
            if (null == this._symbolDef || null != this._internalStyle())
            {
                this._symbolDef = this._createSymbolDef();
            }
            return this._symbolDef;
        }
        public ISymbol _symbol()
        {
            return this._symbolInstance;
        }


        public void _setCoordinateValue(IPoint value)
        {
            this._point = value;
        }
        public IPoint _getCoordinateValue()
        {
            return this._point;
        }
        /// <summary>
        /// Built once, on the first call, from an empty style plus this point's internal style
        /// options; later changes to the internal style do not reach the cached value.
        /// </summary>
        public IStyle _getStyle()
        {
            if (null == this._style)
            {
                this._style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _OptionUtility._applyDataPointStyleOption(this._style, this._internalStyle());
            }
            return this._style;
        }
        public double? _getX()
        {
            // Both coordinates come from the value set by _setCoordinateValue and are null until
            // that method is called.
            if (null == this._point)
            {
                return null;
            }
            return this._point.x;
        }
        public double? _getY()
        {
            if (null == this._point)
            {
                return null;
            }
            return this._point.y;
        }

    }
}
