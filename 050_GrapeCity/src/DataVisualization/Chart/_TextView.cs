/*
 * A text label view that breaks a string into lines, places each line inside its rectangle and
 * draws it. _measure clears the line list first; _measureInnerContent, which overrides the base
 * measuring step, then appends one _TextInline per measured line. _layoutInnerContent gives each
 * line a location, and _renderInnerContent draws only lines that have one, so calls must run
 * measure, then layout, then render. Styles stack in one order everywhere: the constructor style,
 * then _externalStyle, then the hover style while the hover flag is set.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// Draws its text inside the bordered rectangle that the base view provides.
    /// </summary>
    public class _TextView: _BorderedRectangleView<IView>, ITextView
    {

        private readonly TextOverflow __textOverflow;

        private readonly IStyle _style;

        private readonly IStyle _hoverStyle;

        private readonly IPaddingOption __paddings;

        private readonly HAlign __hAlign;

        private readonly VAlign __vAlign;

        /// <summary>
        /// When null, layout aligns each line by __hAlign instead.
        /// </summary>
        private readonly HAlign? __textAlignment;

        /// <summary>
        /// Passed unchanged to the multi-line measurer on every measure.
        /// </summary>
        private readonly List<string> _wordSeparators;

        /// <summary>
        /// constructor for _TextView
        /// </summary>
        public _TextView(
            IView ownerView,
            string text,
            TextOverflow textOverflow = TextOverflow.Clip,
            IPaddingOption textPadding = default(IPaddingOption),
            HAlign hAlign = HAlign.Center,
            VAlign vAlign = VAlign.Middle,
            IStyle style = default(IStyle),
            IStyle hoverStyle = default(IStyle),
            HAlign? textAlignment = default(HAlign?),
            List<string> wordSeparators = default(List<string>)
            ):base(ownerView)
        {
            // The text setter is private, so the constructor is the only place the text is set.
            this.text = text;
            // Starts empty; a caller may set it later, and it is applied after _style and before
            // _hoverStyle.
            this._externalStyle = null;
            this.__textOverflow = textOverflow;
            this._style = style;
            this._hoverStyle = hoverStyle;
            this.__paddings = textPadding;
            this.__hAlign = hAlign;
            this.__vAlign = vAlign;
            this.__textAlignment = textAlignment;
            this._wordSeparators = wordSeparators;
        }

        private string _text;

        /// <summary>
        /// Gets/Sets text of the component.
        /// </summary>
        public string text
        {
            get
            {
                return _text;
            }
            private set
            {
                _text = value;
            }
        }

        private IStyle __externalStyle;

        /// <summary>
        /// _externalStyle
        /// </summary>
        public IStyle _externalStyle
        {
            get { return __externalStyle; }
            set { __externalStyle = value; }
        }

        /// <summary>
        /// Holds the unclamped size from the last _measure; _measure itself returns a copy clamped
        /// to the suggested size.
        /// </summary>
        private IRectangleViewMetricsResult _measureInfo = null;

        /// <summary>
        /// get MeasureInfo
        /// </summary>
        public IRectangleViewMetricsResult _getMeasureInfo()
        {
            return this._measureInfo;
        }

        private bool _hover = false;

        /// <summary>
        /// gets whether inner content with hover style.
        /// </summary>
        public bool _isHover()
        {
            return this._hover;
        }

        /// <summary>
        /// update inner content hover status.
        /// </summary>
        public void _updateHover(bool value)
        {
            // Only stores the flag; the change shows up the next time styles are applied during
            // measure, layout or render.
            if (this._hover != value)
            {
                this._hover = value;
            }
        }

        /// <summary>
        /// Rebuilt on each measure and filled by _measureInnerContent; layout writes each entry's
        /// location.
        /// </summary>
        private List<_TextInline> _textInlines = new List<_TextInline>();

        /// <summary>
        /// Created on first use in _measureMultiLineString and reused by later measures.
        /// </summary>
        private _TextMetricsResult _metrics = null;

        /// <summary>
        /// measure
        /// </summary>
        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // _measureInnerContent appends to this list, so without a fresh list the lines from
            // earlier measures would pile up.
            _textInlines = new List<_TextInline>();

            // Empty or null text measures as 0 by 0 and skips the base measure, so no lines are
            // produced and layout and render do nothing.
            if (this.text == null || this.text.Length == 0)
            {
                this._measureInfo = new _RectangleViewMetricsResult(new Size(0, 0));
            }
            else
            {
                this._measureInfo = base._measure(render, suggestedSize);
            }

            // Clamping works on a clone so that _measureInfo keeps the full measured size.
            ISize size = this._measureInfo._size.clone();
            double width = 0, height = 0;

            // Negative suggestions count as 0; for example, a measured 120 by 30 with a suggested
            // 100 by -1 returns 100 by 0.
            if (suggestedSize!=null)
            {
                width = suggestedSize.width >= 0 ? suggestedSize.width : 0;
                if (size.width > width)
                {
                    size.width = width;
                }

                height = suggestedSize.height >= 0 ? suggestedSize.height : 0;
                if (size.height > height)
                {
                    size.height = height;
                }
            }

            return new _RectangleViewMetricsResult(size);
        }

        /// <summary>
        /// _paddings
        /// </summary>
        protected override IPaddingOption _paddings()
        {
            return this.__paddings != null ? this.__paddings : null;
        }

        /// <summary>
        /// _textOverflow
        /// </summary>
        protected TextOverflow _textOverflow()
        {
            return this.__textOverflow;
        }

        /// <summary>
        /// _writingMode
        /// </summary>
        protected TextWritingMode _writingMode()
        {
            // Only the constructor style is read here; _externalStyle and the hover style do not
            // change the writing mode, and a missing value means Horizontal.
            if (this._style != null && this._style.textWritingMode.HasValue)
            {
                return _NativeExtension._toNonNullEnum<TextWritingMode>(this._style.textWritingMode, TextWritingMode.Horizontal);
            }

            return TextWritingMode.Horizontal;
        }

        /// <summary>
        /// _hAlign
        /// </summary>
        protected HAlign _hAlign()
        {
            return this.__hAlign;
        }

        /// <summary>
        /// _vAlign
        /// </summary>
        protected VAlign _vAlign()
        {
            return this.__vAlign;
        }

        /// <summary>
        /// _textAlignment
        /// </summary>
        protected HAlign? _textAlignment()
        {
            return this.__textAlignment;
        }

        /// <summary>
        /// _getClassName
        /// </summary>
        protected override string _getClassName()
        {
            return "gcdv-label";
        }

        /// <summary>
        /// _measureInnerContent
        /// </summary>
        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            // The style is applied here in the same way as in layout and render, so the text is
            // measured with the settings it is drawn with; restoreTransform undoes it.
            render.beginTransform();
            this._applyStyle(render);

            if (suggestedSize == null)
            {
                // A null suggestion means no limit, so lines wrap only at explicit breaks or
                // separators the measurer handles.
                suggestedSize = new Size(double.MaxValue, double.MaxValue);
            }

            // Vertical text wraps against the available height; every other mode wraps against the
            // width.
            var metricsResult = this._measureMultiLineString(render, this.text, this._writingMode() == TextWritingMode.Vertical ? suggestedSize.height : suggestedSize.width, this._textOverflow());

            ISize size = metricsResult.size;
            foreach (var result in metricsResult.lineMetricsResults)
            {
                // Each line starts without a location, which _layoutInnerContent fills in.
                this._textInlines.Add(new _TextInline(result.text, result.size));
            }

            render.restoreTransform();
            return new _RectangleViewMetricsResult(size);
        }

        /// <summary>
        /// _measureMultiLineString
        /// </summary>
        protected IMultiLineStringMetricsResult _measureMultiLineString(IRender render, string s, double width, TextOverflow overflow)
        {
            if (this._metrics == null)
            {
                this._metrics = new _TextMetricsResult();
            }
            return this._metrics.measureMultiLineString(render, s, width, overflow, this._wordSeparators);
        }

        /// <summary>
        /// _layoutInnerContent
        /// </summary>
        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            this._applyStyle(render);

            var size = new Size(0, 0);
            foreach (var el in this._textInlines)
            {
                if (_writingMode() != TextWritingMode.Horizontal)
                {
                    size.height = TypeScript.Math.max(size.height, el.size.height);
                    size.width += el.size.width;
                }
                else
                {
                    size.height += el.size.height;
                    size.width = TypeScript.Math.max(size.width, el.size.width);
                }
            }
            
            // Top-left corner of the rectangle, worked out from its center and size.
            var location = new Point(rectangle.center.x - rectangle.size.width / 2, rectangle.center.y - rectangle.size.height / 2);

            // In horizontal mode the whole block is shifted vertically; with rectangle height 50
            // and block height 20, Middle adds 15, Bottom adds 30 and Top adds nothing.
            if (_writingMode() == TextWritingMode.Horizontal)
            {
                var vAlign = _vAlign();
                if (vAlign != VAlign.Top)
                {
                    if (vAlign == VAlign.Bottom)
                    {
                        location.y += rectangle.size.height - size.height;
                    }
                    else
                    {
                        location.y += (rectangle.size.height - size.height) / 2;
                    }
                }
            }
            else
            {
                // In vertical mode x is set to the block's right edge, because lines are then
                // placed right to left. With rectangle width 100 and block width 30, Left gives
                // 30, Right gives 100 and Center gives 65, so the block spans 35 to 65.
                var hAlign = _hAlign();
                if (hAlign == HAlign.Left)
                {
                    location.x += size.width;
                }
                else if (hAlign == HAlign.Right)
                {
                    location.x += rectangle.size.width;
                }
                else
                {
                    location.x += (rectangle.size.width + size.width) / 2;
                }
            }

            // Alignment of each line within the block, falling back to the block alignment.
            var textAlignment = this._textAlignment().HasValue ? this._textAlignment().Value : _hAlign();

            foreach (var textInline in this._textInlines)
            {
                if (_writingMode() == TextWritingMode.Horizontal)
                {
                    // y moves down by the line height before the line is placed, so each line's y
                    // is the bottom of its own slot; the first line gets top plus its height.
                    location.y += textInline.size.height;

                    // Center and Right are measured against the full rectangle width, not the
                    // block width. A value that matches no case leaves the location null, and
                    // render skips that line.
                    switch (textAlignment)
                    {
                        case HAlign.Left:
                            {
                                textInline.location = new Point(location.x, location.y);
                                break;
                            }
                        case HAlign.Center:
                            {
                                textInline.location = new Point(location.x + (rectangle.size.width - textInline.size.width) / 2, location.y);
                                break;
                            }
                        case HAlign.Right:
                            {
                                textInline.location = new Point(location.x + rectangle.size.width - textInline.size.width, location.y);
                                break;
                            }
                    }
                }
                else
                {
                    // x moves left by the line width before placing it, so the first line ends up
                    // rightmost.
                    location.x -= textInline.size.width;

                    // Each vertical line is aligned on its own against the rectangle height, not
                    // as part of the block.
                    switch (_vAlign())
                    {
                        case VAlign.Top:
                            {
                                textInline.location = new Point(location.x, location.y);
                                break;
                            }
                        case VAlign.Middle:
                            {
                                textInline.location = new Point(location.x, location.y + (rectangle.size.height - textInline.size.height) / 2);
                                break;
                            }
                        case VAlign.Bottom:
                            {
                                textInline.location = new Point(location.x, location.y + rectangle.size.height - textInline.size.height);
                                break;
                            }
                    }
                }
            }
            render.restoreTransform();
        }

        /// <summary>
        /// _renderInnerContent
        /// </summary>
        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            this._applyStyle(render);

            foreach (var textInline in this._textInlines)
            {
                // Lines that layout has not placed are skipped.
                if (textInline.location != null)
                {
                    IRegion region = null;
                    // A clip region is built only in Clip mode and only when the line is wider
                    // than the rectangle by more than 0.001; negative rectangle sizes are clamped
                    // to 0 for the region.
                    if (_textOverflow() == TextOverflow.Clip && textInline.size.width - rectangle.size.width > 0.001 /* not be clipped do not apply clip region*/)
                    {
                        region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rectangle.left, rectangle.top, rectangle.width > 0 ? rectangle.width : 0, rectangle.height > 0 ? rectangle.height : 0);
                    }
                    render.drawSingleLineString(textInline.text, textInline.location.x, textInline.location.y, region, null);
                }
            }

            render.restoreTransform();
        }

        /// <summary>
        /// _applyBorderStyle
        /// </summary>
        protected override void _applyBorderStyle(IRender render)
        {
            // The base stroke goes first, then the three style layers in the shared order, so
            // hover settings are applied last.
            base._applyBorderStyle(render);

            if (this._style != null)
            {
                _StyleUtility._applyStrokeStyle(render, this._style);
            }

            if (this._externalStyle != null)
            {
                _StyleUtility._applyStrokeStyle(render, this._externalStyle);
            }

            if (this._isHover() && this._hoverStyle != null)
            {
                _StyleUtility._applyStrokeStyle(render, this._hoverStyle);
            }
        }

        /// <summary>
        /// _applyBackgroundStyle
        /// </summary>
        protected override void _applyBackgroundStyle(IRender render)
        {
            // Same layering as the border: base fill, then the style, the external style and,
            // while hovered, the hover style.
            base._applyBackgroundStyle(render);

            if (this._style != null)
            {
                _StyleUtility._applyFillStyle(render, this._style);
            }

            if (this._externalStyle != null)
            {
                _StyleUtility._applyFillStyle(render, this._externalStyle);
            }

            if (this._isHover() && this._hoverStyle != null)
            {
                _StyleUtility._applyFillStyle(render, this._hoverStyle);
            }
        }

        /// <summary>
        /// Called at the start of measure, layout and render, each time inside a beginTransform and
        /// restoreTransform pair, so the settings do not leak to other views.
        /// </summary>
        private void _applyStyle(IRender render)
        {
            if (this._style != null)
            {
                _StyleUtility._applyAllStyle(render, this._style);
            }

            if (this._externalStyle != null)
            {
                _StyleUtility._applyAllStyle(render, this._externalStyle);
            }

            if (this._isHover() && this._hoverStyle != null)
            {
                _StyleUtility._applyAllStyle(render, this._hoverStyle);
            }
        }  
    }
}
