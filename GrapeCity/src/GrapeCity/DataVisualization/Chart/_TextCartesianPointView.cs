/*
 * Renders one cartesian data point as a line of text, optionally preceded by a symbol, over a
 * background band that covers one x-axis unit of the plot. Measuring builds the text from the
 * point's value and the y-value field's format, and adds the symbol width plus a fixed gap when a
 * symbol is shown. Layout stores the text content that drawing later reads, so _layoutContent has
 * to run before _drawView. Drawing puts the symbol at the left, vertically centered against the
 * text, then draws the text after it. The symbol definition and the background shape are built on
 * first use and cached.
 */
using System;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{

    public class _TextCartesianPointView : _CartesianPointView, ITextCartesianPointView
    {
        /// <summary>
        /// Assigned only in _renderSymbol, so it stays null until the first symbol render.
        /// </summary>
        private ISymbol _symbol_;
        /// <summary>
        /// Lazy cache for _symbolDefinition; when the plot hides symbols it stays null, so the
        /// definition is rebuilt on every call.
        /// </summary>
        private ISymbolDefinition _symbolDefinition_;
        /// <summary>
        /// Set in _layoutContent; null before the first layout.
        /// </summary>
        private ITextNumberContent _textNumberContent;
        /// <summary>
        /// Gap between symbol and text; it counts toward the measured width only when the symbol
        /// has a nonzero width.
        /// </summary>
        private const double _symbolTextSpacing = 5d;
        private readonly string _defaultShape = "circle";

        public _TextCartesianPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
            : base(ownerView, data, index, pointStyleBuilder)
        {
        }

        #region getter/setter
        public string defaultShape
        {
            get
            {
                return _defaultShape;
            }
        }
        /// <summary>
        /// Returns the content built at the last layout, not a fresh one; _title builds a new
        /// content instead.
        /// </summary>
        public ITextNumberContent _getTextNumberContent()
        {
            return _textNumberContent;
        }
        private void _setTextNumberContent(ITextNumberContent value)
        {
            _textNumberContent = value;
        }
        public override IViewModel parent
        {
            get { return _getCartesianSeriesView(); }
        }
        private double? _xOffset_;
        public double? xOffset
        {
            get { return _xOffset_; }
            set { _xOffset_ = value; }
        }
        private double? _yOffset_;
        public double? yOffset
        {
            get { return _yOffset_; }
            set { _yOffset_ = value; }
        }
        #endregion getter/setter

        /// <summary>
        /// A new manager is built on every call, holding a single agent that attaches this view's
        /// overlay item views.
        /// </summary>
        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            return new AttachmentAgentManager(new AttachmentAgent[] { new _TextPointViewRectangleOverlayItemViewAttachmentAgent(this, _overlayItemViews()) });
        }

        #region symbol
        public ISymbolDefinition _symbolDefinition()
        {
            if (_symbolDefinition_ == null)
            {
                _symbolDefinition_ = _makeSymbolDefinition();
            }
            return _symbolDefinition_;
        }
        public ISymbol _symbol()
        {
            return _symbol_;
        }
        /// <summary>
        /// Assumes the plot view is an ITextCartesianPlotView. The aggregate value is computed only
        /// when the shape encoding is a single-field legend encoding; otherwise the default is
        /// passed. The default policy then chooses among the plot's symbol providers, using the
        /// style's symbol shape, this point's shape and "circle" as the fallback.
        /// </summary>
        private ISymbolDefinition _makeSymbolDefinition()
        {
            var plotView = _getPlotView() as ITextCartesianPlotView;
            if (!plotView.showSymbol())
            {
                return null;
            }
            var plotDefinition = plotView._getCartesianPlotDefinition();
            var aggregateValue = default(DataValueType);
            var legendDefinition = plotDefinition._encodingsDefinition._getShapeEncodingDefinition();
            if (legendDefinition as _SingleDataFieldLegendEncodingDefinition != null)
            {
                aggregateValue = _getAggregateValue((legendDefinition as _SingleDataFieldLegendEncodingDefinition)._fieldDefinition()._dataField, (legendDefinition as _SingleDataFieldLegendEncodingDefinition)._aggregate());
            }
            var style = _getStyleSymbolShape();
            var specifiedShape = shape;
            var defaultShape = this.defaultShape;
            return SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinition(plotDefinition._getSymbolDefinitionProviderList(), aggregateValue, style, specifiedShape, defaultShape);
        }
        #endregion symbol
        public IDimensionValue _getXDimensionValue()
        {
            return _getCartesianPointDataModel()._xValue();
        }
        /// <summary>
        /// Aggregate and xy value encodings each expose a data field definition; any other y-value
        /// definition, or a field without a format, gives null.
        /// </summary>
        protected string _format()
        {
            var yValueDefinition = default(IValueEncodingDefinition);
            {
                yValueDefinition = _getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            }
            var fieldDefinition = default(IDataFieldDefinition);
            if (yValueDefinition as IAggregateValueEncodingDefinition != null)
            {
                fieldDefinition = (yValueDefinition as IAggregateValueEncodingDefinition)._getDataFieldDefinition();
            }
            else if (yValueDefinition as IXyValueEncodingDefinition != null)
            {
                fieldDefinition = (yValueDefinition as IXyValueEncodingDefinition)._getDataFieldDefinition();
            }
            if (fieldDefinition != null && fieldDefinition._format != null)
            {
                return fieldDefinition._format;
            }
            return null;

        }
        protected string _title()
        {
            return _createTextContent().text;
        }
        /// <summary>
        /// Combines the point's value, the y-field format and the built-in string formatters
        /// extended by the plot's plugin collection.
        /// </summary>
        protected ITextNumberContent _createTextContent()
        {
            var value = _getCartesianPointDataModel()._value();
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _getCartesianPlotView()._getDefinition()._pluginCollection);
            var textNumberContent = new _TextNumbericContent(value, _format(), stringFormatting);
            return textNumberContent;
        }

        #region render
        /// <summary>
        /// Built once and kept in the cached field. Horizontally the band spans half a unit on each
        /// side of the point's x scale value, clamped to the axis minimum and maximum; vertically
        /// it fills the plot background rectangle. With x value 2 on an axis from 0 to 5, the
        /// values 1.5 and 2.5 are mapped to pixels.
        /// </summary>
        public override IShape _backgroundShape()
        {
            if (___backgroundShape == null)
            {
                var cartesianGroupView = _getCartesianGroupView();
                var textCartesianPlotView = _getPlotView() as ITextCartesianPlotView;
                var xAxisView = cartesianGroupView._xAxisView();
                var backgroundRectangle = textCartesianPlotView._getBackgroundRectangle();
                var hOffset = cartesianGroupView._getXScaleValue(this);
                var scale = xAxisView._scaleModel;
                var leftValue = scale._value(GrapeCity.DataVisualization.TypeScript.Math.max(new double?[] { (hOffset.HasValue ? (double)hOffset.Value : 0) - 0.5, xAxisView._scaleModel._minimum }));
                var rightValue = scale._value(GrapeCity.DataVisualization.TypeScript.Math.min(new double?[] { (hOffset.HasValue ? (double)hOffset.Value : 0) + 0.5, xAxisView._scaleModel._maximum }));
                // A null result from the scale becomes 0.
                var left = leftValue.HasValue ? (double)leftValue.Value : 0;
                var right = rightValue.HasValue ? (double)rightValue.Value : 0;
                var top = backgroundRectangle.top;
                var bottom = backgroundRectangle.bottom;
                // Using abs on the differences keeps the size positive even when the axis maps
                // larger values to smaller pixels.
                ___backgroundShape = new _RectangleShape((left + right) / 2, (top + bottom) / 2, GrapeCity.DataVisualization.TypeScript.Math.abs(right - left), GrapeCity.DataVisualization.TypeScript.Math.abs(bottom - top), 0);
            }
            return ___backgroundShape;
        }

        #region measure
        /// <summary>
        /// The style is applied inside a transform so the text is measured with the same font used
        /// for drawing, then restored. For 40x20 text and symbol size 10 the symbol is 14x14,
        /// giving 40+14+5 = 59 wide and max(14, 20) = 20 high.
        /// </summary>
        public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            render.beginTransform();
            var style = _calculateStyle(new _RenderContext());
            _StyleUtility._applyAllStyle(render, style);
            _applyDataPointExternalStyle(render);
            var textMetrics = render.measureSingleLineString(_title());
            var symbolMetrics = _symbolDefinition() != null ? _measureSymbol(textMetrics) : new Size(0, 0);
            render.restoreTransform();
            var contentSize = new Size(symbolMetrics.width + textMetrics.width + (symbolMetrics.width > 0 ? _symbolTextSpacing : 0), GrapeCity.DataVisualization.TypeScript.Math.Max(symbolMetrics.height, textMetrics.height));
            return new _RectangleViewMetricsResult(contentSize);
        }
        /// <summary>
        /// The side is 0.7 of the text height, or 16 when the text height is 0, scaled by the
        /// style's symbol size over 10. For text height 20 and symbol size 15: 20*0.7 = 14, and
        /// 14*15/10 = 21.
        /// </summary>
        private ISize _measureSymbol(ISize textSize)
        {
            double defaultHeight = 16;
            double defaultSymbolPointSize = 10;
            var height_ = defaultHeight;
            if (textSize.height > 0)
            {
                height_ = textSize.height * 0.7;
            }
            var symbolSize = _getStyleSymbolSize();
            height_ = height_ * symbolSize / defaultSymbolPointSize;
            return new Size(height_, height_);
        }
        #endregion measure
        /// <summary>
        /// Rebuilds the text content after the base layout so _drawView draws the current value.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            _updateRectangle(rectangle);
            _setTextNumberContent(_createTextContent());
        }
        /// <summary>
        /// Nothing is drawn for filtered points, a missing background color or a missing shape;
        /// only rectangle shapes are drawn.
        /// </summary>
        public override void _renderBackground(IRender render, IRenderContext context)
        {
            if (_isFiltered())
            {
                return;
            }
            var backgroundColor = _backgroundColor(context);
            if (backgroundColor == null)
            {
                return;
            }
            var backgroundShape = _backgroundShape();
            if (backgroundShape == null)
            {
                return;
            }
            render.beginTransform();
            _OptionUtility._applyFillOption(render, backgroundColor);
            if (backgroundShape is _RectangleShape)
            {
                var rectangleShape = (_RectangleShape)backgroundShape;
                // The shape stores a center and size, so the top-left corner is center minus half
                // the size.
                render.drawRect(rectangleShape.center.x - rectangleShape.size.width / 2, rectangleShape.center.y - rectangleShape.size.height / 2, rectangleShape.size.width, rectangleShape.size.height, null, null);
            }
            render.restoreTransform();
        }
        /// <summary>
        /// The point color is applied as both fill and stroke, then the computed style, and finally
        /// any fill or stroke from the external style takes precedence. The created symbol is kept
        /// in _symbol_.
        /// </summary>
        private void _renderSymbol(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            var symbolStyle = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            var color = _pointStyleBuilder._pointColorBuilder._buildColor(this);
            _StyleUtility._applyFill(symbolStyle, color);
            _StyleUtility._applyStroke(symbolStyle, color);
            _StyleUtility._applyStyle(symbolStyle, _calculateStyle(context));
            if (_externalStyle != null)
            {
                if (_externalStyle.fill != null)
                {
                    _StyleUtility._applyFill(symbolStyle, _externalStyle.fill);
                }
                if (_externalStyle.stroke != null)
                {
                    _StyleUtility._applyStroke(symbolStyle, _externalStyle.stroke);
                }
            }
            var rectOfSymbol = _getRect(rectangle);
            _symbol_ = _symbolDefinition().createSymbol(rectOfSymbol, symbolStyle, null, null);
            _symbol_.render(render, context);
            render.restoreTransform();
        }
        /// <summary>
        /// Returns a square whose side is the shorter side, centered along the longer one. A 30x10
        /// rectangle becomes 10x10 with left moved by (30-10)/2 = 10.
        /// </summary>
        private IRectangle _getRect(IRectangle previousRect)
        {
            var size = default(double);
            var rect = previousRect.clone();
            if (rect.width > rect.height)
            {
                size = rect.height;
                rect.left = rect.left + (rect.width - rect.height) / 2;
            }
            else if (rect.height > rect.width)
            {
                size = rect.width;
                rect.top = rect.top + (rect.height - rect.width) / 2;
            }
            else
            {
                size = rect.width;
            }
            rect.height = size;
            rect.width = size;
            return rect;
        }
        /// <summary>
        /// Expects _layoutContent to have set the text content. The measured text height positions
        /// the symbol and the text rectangle then starts after the symbol and the gap; when
        /// hovered, the text rectangle is scaled by _scale before drawing.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            var style = _calculateStyle(context);
            _StyleUtility._applyAllStyle(render, style);
            _applyDataPointExternalStyle(render);
            var rect = _rectangle().clone();
            if (_symbolDefinition() != null)
            {
                var size = render.measureSingleLineString(_getTextNumberContent().text);
                var sizeOfSymbol = _measureSymbol(size);
                // The symbol rectangle's width is the content width minus the text width; _getRect
                // then squares it to the smaller of that width and the symbol height.
                _renderSymbol(render, new Rect(rect.left, rect.top + (size.height - sizeOfSymbol.height) / 2, rect.width - size.width, sizeOfSymbol.height), context);
                rect.left += sizeOfSymbol.width + _symbolTextSpacing;
                rect.width -= sizeOfSymbol.width;
            }
            if (_isHover())
            {
                rect = _RectangleUtility._scaleRectangle(rect, _scale);
            }
            render.drawMultiLineString(_getTextNumberContent().text, rect, TextOverflow.Clip, HAlign.Center, null, null, null);
            render.restoreTransform();
        }
        #endregion render
        /// <summary>
        /// With an external fill and a CSS color fill, the text takes the same color; when an
        /// external fill opacity is set, the text opacity copies the style's fill opacity.
        /// </summary>
        protected override void _applyDataPointExternalStyle(IStyle style)
        {
            base._applyDataPointExternalStyle(style);
            if (_externalStyle != null)
            {
                if (_externalStyle.fill != null && style.fill is ICssColor)
                {
                    style.textFill = (style.fill as _CssColor).color;
                }
                var fillOpacity = _externalStyle.fillOpacity;
                if (fillOpacity != null)
                {
                    style.textOpacity = style.fillOpacity;
                }
            }
        }
        /// <summary>
        /// Any value of valueIsOutOfAxesRange other than false hides the point; otherwise the base
        /// visibility rule applies.
        /// </summary>
        public override bool _isVisible()
        {
            if (valueIsOutOfAxesRange == false)
            {
                return base._isVisible();
            }
            return false;
        }
    }
}
