/*
 * Lays out and renders a rectangular box annotation holding multi-line text, with an optional
 * symbol placed to the left of the text. Layout measures the text against a fixed or maximum
 * width, sizes the box to the taller of text and symbol, and stores the symbol size and text in a
 * _BoxTextSymbolTransformInfo that rendering reads back. Rendering runs the base box rendering,
 * draws the text (clipped when it overflows), and records the symbol's rectangle in the render
 * context. _afterRender then draws the symbol from that rectangle and clears it, so layout, render
 * and after-render must run in that order.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RectangleBoxTextSymbolAnnotation : _RectangleBoxRectangleAnnotation
    {
        /// <summary>
        /// Horizontal space between symbol and text. With left padding 4 and a symbol 10 wide,
        /// _paddingLeft returns 4 + 10 + 5 = 19.
        /// </summary>
        private const double _symbolTextGap = 5;

        private string _annotationText;
        private readonly TextAnnotationSymbol _annotationSymbol;
        private readonly TextOverflow? _overflow;
        private readonly HAlign? _textAlign;
        private double? _width;
        private double _maxWidth;

        public double? fixedWidth
        {
            get => _width;
            set
            {
                // Null or any non-positive value clears the fixed width, so layout falls back to
                // maxWidth.
                if (value > 0)
                    _width = value.Value;
                else
                    _width = null;
            }
        }
        public double maxWidth
        {
            get => _maxWidth;
            set
            {
                // NaN and non-positive values are ignored, keeping the previous limit, which
                // starts at double.MaxValue.
                if (!Functions.isNaN(value) && value > 0)
                    _maxWidth = value;
            }
        }

        /// <summary>
        /// Works as both getter and setter: null only reads, and any other string, even empty,
        /// replaces the text.
        /// </summary>
        public string _text(string value = null)
        {
            if (value != null)
            {
                _annotationText = value;
            }
            return _annotationText;
        }

        /// <summary>
        /// Text starts after the left padding plus, when a symbol is available, the symbol width
        /// and gap. The symbol size saved in the transform info by layout is preferred over the
        /// symbol's current size.
        /// </summary>
        protected override double _paddingLeft()
        {
            var left = 0.0;
            if (_padding != null)
                left = _padding.left.value;

            if (_annotationSymbol._available())
            {
                _BoxTextSymbolTransformInfo transformInfo = _getMatrixTransformInfo() as _BoxTextSymbolTransformInfo;

                if (transformInfo.symbolSize != null)
                    left += transformInfo.symbolSize.width + _symbolTextGap;
                else
                    left += _annotationSymbol.size.width + _symbolTextGap;
            }
            return left;
        }

        public ITextPlotTextSymbolOption symbol
        {
            get => _annotationSymbol.symbol;
            set => _annotationSymbol.symbol = value;
        }

        public _RectangleBoxTextSymbolAnnotation(IPaddingOption margin, IPaddingOption padding, AnnotationPosition postion, Placement placement, TextOverflow? overflow, HAlign? textAlignment)
            :
            base(margin, padding, postion, placement, AnnotationAlign.Middle, AnnotationAlign.Center)
        {
            _width = null;
            _maxWidth = double.MaxValue;
            _overflow = overflow;
            _textAlign = textAlignment;
            _annotationSymbol = new TextAnnotationSymbol(null);
        }

        protected TextOverflow _textOverflow()
        {
            // Unset overflow is treated as Wrap.
            return _overflow._toNonNullEnum(TextOverflow.Wrap);
        }

        protected HAlign _textAlignment()
        {
            // An explicit alignment always wins; otherwise unwrapped text defaults to Left and
            // other modes to Center.
            if (_textOverflow() == TextOverflow.None)
                return _textAlign._toNonNullEnum(HAlign.Left);
            return _textAlign._toNonNullEnum(HAlign.Center);
        }

        protected override IMatrixTransformInfo _createTransformInfo()
        {
            return new _BoxTextSymbolTransformInfo();
        }

        protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            // Null or empty text gets no layout, and base layout is not called either.
            if (_annotationText != null && _annotationText != "")
            {
                string annotationText = _annotationText;
                var symbolHeight = 0.0;
                IMultiLineStringMetricsResult textMetricsResult;

                if (_annotationSymbol._available())
                    symbolHeight = _annotationSymbol.size.height;

                if (fixedWidth == null)
                {
                    // Text is measured within maxWidth minus the stroke, and the box shrinks to
                    // the text. For example, text 80 wide with stroke 2 and maxWidth 200 gives
                    // width 82.
                    var width = maxWidth;
                    textMetricsResult = render.measureMultiLineString(annotationText, width - _strokeWidth(), _textOverflow());
                    // Height is the taller of text and symbol, plus the stroke.
                    height = (textMetricsResult.size.height > symbolHeight ? textMetricsResult.size.height : symbolHeight) + _strokeWidth();
                    this.width = Math.min(textMetricsResult.size.width + _strokeWidth(), width);
                }
                else
                {
                    // With a fixed width, the box is exactly that wide whatever the text measures.
                    var width = fixedWidth.Value;
                    textMetricsResult = render.measureMultiLineString(annotationText, width - _strokeWidth(), _textOverflow());
                    height = (textMetricsResult.size.height > symbolHeight ? textMetricsResult.size.height : symbolHeight) + _strokeWidth();
                    this.width = width;
                }

                _BoxTextSymbolTransformInfo transformInfo = _getMatrixTransformInfo() as _BoxTextSymbolTransformInfo;
                // Saved here for _paddingLeft and _renderAnnotation to read later.
                transformInfo.symbolSize = _annotationSymbol.size.clone();
                transformInfo.text = _annotationText;

                base._layoutAnnotation(render, agent, context);
            }
        }

        protected override void _afterRender(IRender render, IRenderContext context)
        {
            // Nothing is drawn until a connection point exists.
            if (__transformInfo().connectionPoint == null)
                return;

            var symbolRect = context._textAnnotationSymbolRect;

            if (_annotationSymbol._available() && symbolRect != null)
            {
                // Starts from a grey default style, which symbol.style then overlays.
                var symbolPlotStyle = _StyleUtility._buildStyle(
                    null,
                    "#666666",
                    null,
                    "#666666",
                    1,
                    null,
                    null
                    );
                _OptionUtility._applyOverlayStyleOption(symbolPlotStyle, symbol.style);

                // Drawn under the annotation's matrix so the symbol follows the same transform as
                // the box.
                render.drawGroup(null, null, _matrix, _render =>
                {
                    _annotationSymbol._render(_render, symbolRect, symbolPlotStyle);
                });
            }

            // Cleared so another annotation rendered with the same context does not draw a symbol
            // at this rectangle.
            if (symbolRect != null)
                context._textAnnotationSymbolRect = null;
        }

        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            _BoxTextSymbolTransformInfo transformInfo = _getMatrixTransformInfo() as _BoxTextSymbolTransformInfo;
            // With no text or no connection point, even the base rendering is skipped.
            if (transformInfo.text == null || transformInfo.connectionPoint == null)
                return;

            var w = _strokeWidth();
            var textOverflow = _textOverflow();
            // Origin sits inside half the stroke plus padding; x also clears the symbol through
            // _paddingLeft.
            var y = top + w / 2.0 + this._paddingTop();
            var x = left + w / 2.0 + this._paddingLeft();
            // The extra 0.001 slightly widens the measuring box, so text measured at exactly the
            // box size is not treated as overflowing.
            var textBoxWidth = transformInfo.width - w + 0.001;
            var textBoxHeight = transformInfo.height - w + 0.001;
            var textResult = render.measureMultiLineString(transformInfo.text, textBoxWidth, textOverflow);
            // Centres text vertically: a box 40 high with text 20 high puts the text 10 down,
            // while taller text starts at the top.
            var textY = y + Math.max((textBoxHeight - textResult.size.height) / 2, 0);
            var rect = new Rect(x, textY, textBoxWidth, textResult.size.height);

            base._renderAnnotation(render, context);

            // The base box is already drawn; only the text and symbol are skipped when the inner
            // area has no size.
            if (textBoxWidth <= 0 || textBoxHeight <= 0)
                return;

            render.drawGroup(null, null, _matrix, _render =>
            {
                IRegion clipRegion = null;
                // Clipping is applied only when the measured text exceeds the inner box in either
                // direction.
                if (textResult.size.width > textBoxWidth || textResult.size.height > textBoxHeight)
                    clipRegion = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(x, y, textBoxWidth, textBoxHeight);

                _render.drawGroup(null, clipRegion, null, _textRender =>
                {
                    _renderText(_textRender, transformInfo.text, rect, textOverflow, this._textAlignment());
                });

                if (_annotationSymbol._available())
                {
                    // The symbol is centred vertically and placed at the left padding, before the
                    // gap, where _afterRender will draw it.
                    var symbolY = y + (textBoxHeight - transformInfo.symbolSize.height) / 2;
                    var symbolLeft = 0.0;
                    if (_padding != null)
                        symbolLeft = _padding.left.value;
                    context._textAnnotationSymbolRect = new Rect(left + _strokeWidth() / 2 + symbolLeft, symbolY, transformInfo.symbolSize.width, transformInfo.symbolSize.height);
                }
            });
        }

        /// <summary>
        /// Draws the text through drawMultiLineString with the given overflow mode and alignment.
        /// </summary>
        private void _renderText(IRender render, string _text, IRectangle _rect, TextOverflow textOverflow, HAlign textAlign)
        {
            render.drawMultiLineString(_text, _rect, textOverflow, textAlign);
        }
    }
}
