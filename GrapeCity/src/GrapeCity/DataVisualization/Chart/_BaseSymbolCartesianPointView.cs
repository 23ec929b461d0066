/*
 * Represents one cartesian data point drawn as a symbol that fits a square centered in the point's
 * layout rectangle. _drawView flushes the point's displayable pipeline inside a render transform.
 * _draw renders the symbol and keeps it, so that _contains can test against the symbol's outline.
 * The symbol definition is chosen by a shared policy from the plot's provider list. Its inputs are
 * an aggregated shape-encoding value, the style shape, the point's own shape and the "Dot"
 * default. Outline coordinates, style and symbol definition are computed on first use and cached
 * in fields.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseSymbolCartesianPointView : _CartesianPointView, ISymbolCartesianPointView, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, ISymbolPointView, IRectangleViewUpdater, ISymbolPoint, IXyLocation, IDisplayable
    {
        /// <summary>
        /// Handed out by queryInterface under "IDisplayablePipeLine", tested first in _hitTest and
        /// flushed by _drawView.
        /// </summary>
        readonly DisplayablePipeLine pipeLine;
        /// <summary>
        /// Cached symbol definition; it is reused only while the point has no internal style.
        /// </summary>
        ISymbolDefinition symDef;
        /// <summary>
        /// Symbol built by the latest _renderSymbol call; it stays null until the first render.
        /// </summary>
        ISymbol symbol;
        readonly string _defaultShape;
        /// <summary>
        /// Coordinate set through _setCoordinateValue; _getX and _getY return null until it is set.
        /// </summary>
        IPoint point;
        IStyle _style;

        /// <summary>
        /// Creates the view of a symbol point; the symbol is the first step of its drawing
        /// pipeline and the default shape is "Dot", as the legend assumes.
        /// </summary>
        public _BaseSymbolCartesianPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
            : base(ownerView, data, index, pointStyleBuilder)
        {
            this.pipeLine = new DisplayablePipeLine(this);
            this._defaultShape = "Dot";
        }

        public string defaultShape
        {
            get
            {
                return _defaultShape;
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            return
                name == "IDisplayablePipeLine" ?
                    pipeLine :
                    base.queryInterface(name);
        }

        /// <summary>
        /// The encoding value stays null unless the plot's shape encoding is a single-data-field
        /// legend encoding. In that case it is the point's aggregate of that field.
        /// </summary>
        ISymbolDefinition getSymbolDefinition()
        {
            var plot = _getCartesianPlotView()._getCartesianPlotDefinition();
            DataValueType val = null;
            var shape_encodings = plot._encodingsDefinition._getShapeEncodingDefinition();
            if (shape_encodings is _SingleDataFieldLegendEncodingDefinition)
            {
                val = _getAggregateValue((shape_encodings as _SingleDataFieldLegendEncodingDefinition)._fieldDefinition()._dataField, (shape_encodings as _SingleDataFieldLegendEncodingDefinition)._aggregate());
            }
            var style_shape = this._getStyleSymbolShape();
            var field_shape = this.shape;
            var default_shape = this.defaultShape;
            return SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinition(plot._getSymbolDefinitionProviderList(), val, style_shape, field_shape, default_shape);
        }

        /// <summary>
        /// Built on first request; _setXsYsFromRect fills both lists, so whichever getter runs
        /// first also fills the other.
        /// </summary>
        public override List<double> _getXs()
        {
            if (_xs == null)
            {
                _setXsYsFromRect();
            }
            return _xs;
        }

        public override List<double> _getYs()
        {
            if (_ys == null)
            {
                _setXsYsFromRect();
            }
            return _ys;
        }

        void _setXsYsFromRect()
        {
            // Both lists come from one interpolation of the current rectangle, so their entries
            // pair up index by index.
            var pl = _Util.createPtsFromRect(this._rectangle(), 20d);
            this._setXs(pl.InterpolatedXs);
            this._setYs(pl.InterpolatedYs);
        }

        public void _draw(IRender render, IRenderContext context)
        {
            // A hidden symbol draws nothing, and _boundRectangle shrinks it to a zero-size box.
            if (!this.showSymbol()) return;

            this._renderSymbol(
                render, 
                _RectangleUtility._scaleRectangle(this._rectangle(), this._scale), 
                context);
        }

        public ISymbolDefinition _symbolDefinition()
        {
            // With an internal style present, the definition is resolved again on every call
            // instead of using the cache, because the style can supply the shape.
            if (this.symDef == null || this._internalStyle() != null)
            {
                this.symDef = this.getSymbolDefinition();
            }
            return this.symDef;
        }

        public ISymbol _symbol()
        {
            return this.symbol;
        }

        public void _renderSymbol(IRender render, IRectangle rect, IRenderContext context)
        {
            var st = this._calculateStyle(context);
            this._applyDataPointExternalStyle(st);
            var r = this.fixRect(rect);
            // The symbol is replaced on every render, so _contains always tests the most recently
            // drawn outline.
            this.symbol = this._symbolDefinition().createSymbol(r, st);
            this.symbol.render(render, context);
        }

        /// <summary>
        /// Returns the largest square centered in the rectangle. For example, left 10, top 0, width
        /// 30 and height 10 give size 10 and left 10 + (30 - 10) / 2 = 20, so the result is (20, 0,
        /// 10, 10).
        /// </summary>
        IRectangle fixRect(IRectangle a)
        {
            var rect = a.clone();
            double size = a.width < a.height ? a.width : a.height;
            if (a.width > a.height)
            {
                rect.left = a.left + (a.width - a.height) / 2;
            }
            else if (a.height > a.width)
            {
                rect.top = a.top + (a.height - a.width) / 2;
            }
            rect.height = size;
            rect.width = size;
            return rect;
        }

        public bool _contains(IPoint point)
        {
            // Before the first render there is no symbol, so the whole rectangle counts as a hit.
            if (this.symbol != null)
            {
                return this.symbol.contains(point);
            }
            return this._rectangle().contains(point);
        }

        public bool _cutOff()
        {
            return false;
        }

        /// <summary>
        /// For displayed values, an xy model reports its display value and a range model reports
        /// only its displayed upper value. Other models, and requests for undisplayed values, go to
        /// the base.
        /// </summary>
        public override List<double?> _getYValues(bool isDisplayed)
        {
            if (isDisplayed)
            {
                var model = this._getCartesianPointDataModel();
                if (model is IXyValuePointDataModel)
                {
                    return new List<double?> { this._displayValue() };
                }
                else if (model is IRangeValuePointDataModel)
                {
                    return new List<double?> { this._displayUpper() };
                }
            }
            return base._getYValues(isDisplayed);
        }

        /// <summary>
        /// The checks run in order: a z-level mismatch or a miss on the pipeline returns null. A
        /// hit on the nested point layout view then takes priority over the point itself, and the
        /// point's own result must also pass the prediction if one is given.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel != currentZLevel)
            {
                return null;
            }
            if (!this.pipeLine.contains(point))
            {
                return null;
            }
            var layout = this._pointLayoutListView();
            var r = layout != null ? layout._hitTest(point, currentZLevel, prediction) : null;
            if (r != null)
            {
                return r;
            }
            r = new HitTestResult(point, this, this, ElementType.DataPoint, null);
            if (prediction != null)
            {
                if (!prediction.predicate(r))
                {
                    return null;
                }
            }
            return r;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // The begin and restore calls bracket the flush, so transforms set by pipeline steps
            // do not leak into later drawing.
            render.beginTransform();
            this.pipeLine._flush(render, context);
            render.restoreTransform();
        }

        public override IStyle _calculateStyle(IRenderContext context)
        {
            var st = base._calculateStyle(context);
            this._applyDataPointExternalStyle(st);
            return st;
        }

        public void _update(IRectangle rectangle)
        {
            this._updateRectangle(rectangle);
        }

        /// <summary>
        /// A hidden symbol keeps its position but takes no space; a base box centered at (15, 5)
        /// becomes Rect(15, 5, 0, 0).
        /// </summary>
        public override IRectangle _boundRectangle()
        {
            var b = base._boundRectangle();
            if (b != null && !this.showSymbol())
            {
                b = new Rect(b.center.x, b.center.y, 0, 0);
            }
            return b;
        }

        public string _getSymbolName()
        {
            // A null shape falls back to "Dot".
            return this.shape != null ? this.shape : _defaultShape;
        }

        public override bool _isVisible()
        {
            // A value outside the axes range hides the point whatever the base reports.
            return this.valueIsOutOfAxesRange ? false : base._isVisible();
        }

        public IPoint _getCoordinateValue()
        {
            return this.point;
        }

        public void _setCoordinateValue(IPoint value)
        {
            this.point = value;
        }

        public IStyle _getStyle()
        {
            // Built once from the internal style at first call; later calls return the same
            // object.
            if (this._style == null)
            {
                _style = _StyleUtility._buildStyle();
                _OptionUtility._applyDataPointStyleOption(_style, this._internalStyle());
            }
            return this._style;
        }

        public double? _getX()
        {
            if (this.point == null)
            {
                return null;
            }
            return this.point.x;
        }
        public double? _getY()
        {
            if (this.point == null)
            {
                return null;
            }
            return this.point.y;
        }
    }
}
