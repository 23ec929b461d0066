/*
 * Shows one cartesian data point as its formatted numeric value, with an optional symbol drawn to
 * the left of the text. Measuring and drawing both take the text size and derive a square symbol
 * size from it, then place the symbol and text with a fixed gap between them. Layout stores the
 * rectangle and rebuilds the text content that drawing later reads, so layout has to run before
 * drawing. The symbol definition and the background band are each computed once and then cached;
 * the band covers one x-scale unit centred on the point.
 */
using TypeScriptMath = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCartesianPointView : _CartesianPointView, ITextCartesianPointView, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, ISymbolPointView, ICartesianPointModel, IPointModel, IXyCartesianPointModel
    {
        /// <summary>
        /// Set each time the symbol is rendered and returned by _symbol(); it stays null until a
        /// symbol has been drawn.
        /// </summary>
        private ISymbol _currentSymbol;
        /// <summary>
        /// A null result means no symbol, and because the null check cannot tell this apart from an
        /// empty cache, that case is resolved again on every call.
        /// </summary>
        private ISymbolDefinition _symbolDefinitionCache;
        /// <summary>
        /// Written during layout and read by _drawView, which therefore depends on layout having
        /// run first.
        /// </summary>
        private ITextNumberContent _textContent;
        /// <summary>
        /// Horizontal gap between symbol and text; _measure adds it only when the symbol width is
        /// above zero.
        /// </summary>
        private const double SymbolTextSpacing = 5d;
        private readonly string _defaultShape;
        private double? _xOffset;
        private double? _yOffset;

        public string defaultShape
        {
            get { return _defaultShape; }
        }

        public ITextNumberContent _getTextNumberContent()
        {
            return _textContent;
        }

        private void _setTextNumberContent(ITextNumberContent value)
        {
            _textContent = value;
        }

        /// <summary>
        /// The parent is the series view, not the group or plot view.
        /// </summary>
        public override IViewModel parent
        {
            get { return _getCartesianSeriesView(); }
        }

        public double? xOffset
        {
            get { return _xOffset; }
            set { _xOffset = value; }
        }

        public double? yOffset
        {
            get { return _yOffset; }
            set { _yOffset = value; }
        }

        /// <summary>
        /// A new manager is built on every call, holding one agent that links this point's
        /// rectangle to its overlay item views.
        /// </summary>
        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            return new AttachmentAgentManager(new AttachmentAgent[] { new _TextPointViewRectangleOverlayItemViewAttachmentAgent(this, _overlayItemViews()) });
        }

        public ISymbolDefinition _symbolDefinition()
        {
            if (_symbolDefinitionCache == null)
            {
                _symbolDefinitionCache = _getSymbolDefinitionCache();
            }
            return _symbolDefinitionCache;
        }

        public ISymbol _symbol()
        {
            return _currentSymbol;
        }

        /// <summary>
        /// Returns null when the text plot hides symbols. Otherwise it gets an aggregated shape
        /// value, but only for a single-data-field shape encoding (any other encoding passes null).
        /// It hands that value to the default policy together with the style symbol shape, the
        /// shape and the default shape.
        /// </summary>
        private ISymbolDefinition _getSymbolDefinitionCache()
        {
            ITextCartesianPlotView textPlotView = _getPlotView() as ITextCartesianPlotView;
            if (!textPlotView.showSymbol())
            {
                return null;
            }
            ICartesianPlotDefinition cartesianPlotDefinition = textPlotView._getCartesianPlotDefinition();
            GrapeCity.DataVisualization.Options.DataValueType value = null;
            ILegendDefinition legendDefinition = cartesianPlotDefinition._encodingsDefinition._getShapeEncodingDefinition();
            if (legendDefinition is _SingleDataFieldLegendEncodingDefinition)
            {
                _SingleDataFieldLegendEncodingDefinition singleDataFieldLegendDefinition = legendDefinition as _SingleDataFieldLegendEncodingDefinition;
                value = _getAggregateValue(singleDataFieldLegendDefinition._fieldDefinition()._dataField, singleDataFieldLegendDefinition._aggregate(), null);
            }
            string styleSymbolShape = _getStyleSymbolShape();
            string styleShape = shape;
            string defaultShapeValue = defaultShape;
            return SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinition(cartesianPlotDefinition._getSymbolDefinitionProviderList(), value, styleSymbolShape, styleShape, defaultShapeValue);
        }

        public IDimensionValue _getXDimensionValue()
        {
            return _getCartesianPointDataModel()._xValue();
        }

        /// <summary>
        /// Reads the format string of the y value's data field. It returns null when there is no y
        /// encoding, when the encoding is neither aggregate nor xy, when there is no data field, or
        /// when that field has no format.
        /// </summary>
        protected string _format()
        {
            IValueEncodingDefinition valueEncodingDefinition = _getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            if (valueEncodingDefinition == null)
            {
                return null;
            }

            IDataFieldDefinition dataFieldDefinition = null;
            if (valueEncodingDefinition is IAggregateValueEncodingDefinition)
            {
                dataFieldDefinition = (valueEncodingDefinition as IAggregateValueEncodingDefinition)._getDataFieldDefinition();
            }
            else if (valueEncodingDefinition is IXyValueEncodingDefinition)
            {
                dataFieldDefinition = (valueEncodingDefinition as IXyValueEncodingDefinition)._getDataFieldDefinition();
            }

            if (dataFieldDefinition == null)
            {
                return null;
            }
            else if (dataFieldDefinition._format == null)
            {
                return null;
            }

            return dataFieldDefinition._format;
        }

        /// <summary>
        /// Builds fresh content instead of reading _textContent, so measuring works before layout
        /// has stored anything.
        /// </summary>
        protected string _title()
        {
            return _createTextContent().text;
        }

        /// <summary>
        /// Every call creates a new content object from the point's value, the y format and the
        /// built-in string formatting resolved with the plot definition's plugins.
        /// </summary>
        protected ITextNumberContent _createTextContent()
        {
            IStringFormatting stringFormatting;
            double? value = _getCartesianPointDataModel()._value();
            stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _getCartesianPlotView()._getDefinition()._pluginCollection);
            return new _TextNumbericContent(value, _format(), stringFormatting);
        }

        /// <summary>
        /// The band runs from xValue-0.5 to xValue+0.5 in scale units, clamped to the axis minimum
        /// and maximum and converted through the scale model. For example, xValue 3 on an axis from
        /// 0 to 10 gives 2.5 to 3.5, while xValue 0 gives 0 to 0.5. A missing xValue counts as 0.
        /// Vertically the band covers the plot background rectangle, and abs keeps the size
        /// positive when the converted edges come out reversed.
        /// </summary>
        public override IShape _backgroundShape()
        {
            if (___backgroundShape == null)
            {
                ICartesianGroupView cartesianGroupView = _getCartesianGroupView();
                ITextCartesianPlotView textCartesianPlotView = _getPlotView() as ITextCartesianPlotView;
                IAxisView axis = cartesianGroupView._xAxisView();
                IRectangle plot = textCartesianPlotView._getBackgroundRectangle();
                double? xValue = cartesianGroupView._getXScaleValue(this);

                IAxisScaleModel minimumScaleModel = axis._scaleModel;
                double? minimum = minimumScaleModel._value(TypeScriptMath.max(new double?[] { (xValue.HasValue ? xValue.Value : 0d) - 0.5, axis._scaleModel._minimum }));

                IAxisScaleModel maximumScaleModel = axis._scaleModel;
                double? maximum = maximumScaleModel._value(TypeScriptMath.min(new double?[] { (xValue.HasValue ? xValue.Value : 0d) + 0.5, axis._scaleModel._maximum }));

                double left = minimum.HasValue ? minimum.Value : 0d;
                double right = maximum.HasValue ? maximum.Value : 0d;
                double top = plot.top;
                double bottom = plot.bottom;
                ___backgroundShape = new _RectangleShape((left + right) / 2d, (top + bottom) / 2d, TypeScriptMath.abs(right - left), TypeScriptMath.abs(bottom - top), 0d);
            }
            return ___backgroundShape;
        }

        public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            ISize size, innerSize;

            // Applies the same styles as _drawView, so the measured text matches what gets drawn.
            render.beginTransform();
            IStyle style = _calculateStyle(new _RenderContext());
            _StyleUtility._applyAllStyle(render, style);
            _applyDataPointExternalStyle(render);
            size = render.measureSingleLineString(_title());

            if (_symbolDefinition() != null)
            {
                innerSize = _adjustSymbolSize(size);
            }
            else
            {
                innerSize = new Size(0d, 0d);
            }
            render.restoreTransform();

            // For example, text measuring 40 by 20 with symbol size 10 gives a symbol of 14, so
            // the width is 14 + 40 + 5 = 59. Without a symbol the width is just 40.
            return new _RectangleViewMetricsResult(new Size(innerSize.width + size.width + (innerSize.width > 0d ? SymbolTextSpacing : 0d), TypeScriptMath.b(innerSize.height, size.height)));
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The rectangle must be updated before the content is rebuilt, because _drawView uses
            // both.
            base._layoutContent(render, rectangle, context);
            _updateRectangle(rectangle);
            _setTextNumberContent(_createTextContent());
        }

        /// <summary>
        /// Draws only rectangle shapes. Nothing is drawn for filtered points or when there is no
        /// background color or shape.
        /// </summary>
        public override void _renderBackground(IRender render, IRenderContext context)
        {
            if (_isFiltered())
            {
                return;
            }

            GrapeCity.DataVisualization.Options.IColorOption backgroundColor = _backgroundColor(context);
            if (backgroundColor == null)
            {
                return;
            }

            IShape backgroundShape = _backgroundShape();
            if (backgroundShape == null)
            {
                return;
            }

            render.beginTransform();
            _OptionUtility._applyFillOption(render, backgroundColor);
            _RectangleShape rectangleShape = backgroundShape as _RectangleShape;
            if (rectangleShape != null)
            {
                render.drawRect(rectangleShape.center.x - rectangleShape.size.width / 2d, rectangleShape.center.y - rectangleShape.size.height / 2d, rectangleShape.size.width, rectangleShape.size.height, null, null);
            }
            render.restoreTransform();
        }

        /// <summary>
        /// The style is built in layers: the point color as fill and stroke, then the calculated
        /// style, then any external fill or stroke, which takes priority. The created symbol is
        /// kept in _currentSymbol.
        /// </summary>
        private void _renderSymbol(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            IStyle style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            IColor color = _pointStyleBuilder._pointColorBuilder._buildColor(this);
            _StyleUtility._applyFill(style, color);
            _StyleUtility._applyStroke(style, color);
            _StyleUtility._applyStyle(style, _calculateStyle(context));

            if (_externalStyle != null)
            {
                if (_externalStyle.fill != null)
                {
                    _StyleUtility._applyFill(style, _externalStyle.fill);
                }
                if (_externalStyle.stroke != null)
                {
                    _StyleUtility._applyStroke(style, _externalStyle.stroke);
                }
            }

            IRectangle symbolRect = _buildSymbolRect(rectangle);
            _currentSymbol = _symbolDefinition().createSymbol(symbolRect, style, null, null);
            _currentSymbol.render(render, context);
            render.restoreTransform();
        }

        /// <summary>
        /// Returns a square with the shorter side's length, centred along the longer side. For
        /// example, 30 by 10 at left 0 becomes 10 by 10 at left 10.
        /// </summary>
        private IRectangle _buildSymbolRect(IRectangle rect)
        {
            IRectangle rectangle = rect.clone();
            double size = rect.width < rect.height ? rect.width : rect.height;
            if (rect.width > rect.height)
            {
                rectangle.left = rect.left + (rect.width - rect.height) / 2d;
            }
            else if (rect.height > rect.width)
            {
                rectangle.top = rect.top + (rect.height - rect.width) / 2d;
            }
            rectangle.height = size;
            rectangle.width = size;
            return rectangle;
        }

        /// <summary>
        /// The symbol is drawn first, at the left edge. The text rectangle is then moved right by
        /// the symbol width plus the spacing, but its width shrinks only by the symbol width.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            IStyle style = _calculateStyle(context);
            _StyleUtility._applyAllStyle(render, style);
            _applyDataPointExternalStyle(render);
            IRectangle rect = _rectangle().clone();

            if (_symbolDefinition() != null)
            {
                // Uses the content stored at layout, not _title(), so the text drawn is the text
                // whose size was measured here.
                ISize size = render.measureSingleLineString(_getTextNumberContent().text);
                ISize symbolRectSize = _adjustSymbolSize(size);
                // Centres the symbol vertically against the text height, for example text 20 tall
                // and symbol 14 gives an offset of 3.
                _renderSymbol(render, new Rect(rect.left, rect.top + (size.height - symbolRectSize.height) / 2d, rect.width - size.width, symbolRectSize.height), context);

                rect.left += symbolRectSize.width + SymbolTextSpacing;
                rect.width -= symbolRectSize.width;
            }

            // A hovered point scales only the text rectangle; the symbol has already been drawn
            // unscaled.
            if (_isHover())
            {
                rect = _RectangleUtility._scaleRectangle(rect, _scale);
            }

            // Text is centred horizontally and clipped to the rectangle rather than wrapped beyond
            // it.
            render.drawMultiLineString(_getTextNumberContent().text, rect, GrapeCity.DataVisualization.Options.TextOverflow.Clip, GrapeCity.DataVisualization.Options.HAlign.Center, null, null, null);
            render.restoreTransform();
        }

        /// <summary>
        /// Uses 16 when the text has no height, otherwise 70% of the text height, then scales by
        /// the style symbol size relative to 10. For example, height 20 gives 14, and symbol size
        /// 15 turns that into 21.
        /// </summary>
        private ISize _adjustSymbolSize(ISize size)
        {
            double rectSize = 16d;
            double defaultSize = 10d;
            if (size.height > 0d)
            {
                rectSize = size.height * 0.7;
            }

            double symbolSize = _getStyleSymbolSize();
            rectSize = rectSize * symbolSize / defaultSize;
            return new Size(rectSize, rectSize);
        }

        /// <summary>
        /// When an external fill is set, the text color follows the style's CSS fill color. When an
        /// external fill opacity is set, the text opacity copies the style's fill opacity.
        /// </summary>
        protected override void _applyDataPointExternalStyle(IStyle style)
        {
            base._applyDataPointExternalStyle(style);
            if (_externalStyle == null)
            {
                return;
            }

            if (_externalStyle.fill != null && style.fill is ICssColor)
            {
                style.textFill = (style.fill as _CssColor).color;
            }

            double? fillOpacity = _externalStyle.fillOpacity;
            if (fillOpacity.HasValue)
            {
                style.textOpacity = style.fillOpacity;
            }
        }

        /// <summary>
        /// A value outside the axes hides the point no matter what the base visibility says.
        /// </summary>
        public override bool _isVisible()
        {
            if (valueIsOutOfAxesRange)
            {
                return false;
            }
            return base._isVisible();
        }
    }
}
