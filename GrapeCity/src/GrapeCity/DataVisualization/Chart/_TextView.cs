/*
 * A chart text label that measures its string as wrapped lines, places each line inside its layout
 * rectangle, and draws the lines, clipping them when needed. _measure rebuilds the line list,
 * _measureInnerContent fills it, _layoutInnerContent gives each line a location, and
 * _renderInnerContent draws only lines that have one, so measure must run before layout and render
 * for the current text. Each pass applies three style layers in the same order: the view's own
 * style, the external style, then the hover style while the hover flag is set. The own style's
 * writing mode decides whether lines stack top to bottom or right to left.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextView : _BorderedRectangleView<IView>, ITextView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IHoverView, IRectangleViewMetrics
    {
        public _TextView(IView ownerView, string text, Options.TextOverflow textOverflow = Options.TextOverflow.Clip,
            Options.IPaddingOption textPadding = null, Options.HAlign hAlign = Options.HAlign.Center, Options.VAlign vAlign = Options.VAlign.Middle,
            IStyle style = null, IStyle hoverStyle = null, Options.HAlign? textAlignment = null, List<string> wordSeparators = null)
            : base(ownerView)
        {
            // The text goes through the private setter, so it can only be set here. The external
            // style starts cleared and can be assigned later through its public property.
            this.text = text;
            this._externalStyle = null;
            this.__textOverflow = textOverflow;
            this.__style = style;
            this.__hoverStyle = hoverStyle;
            this.__textPadding = textPadding;
            this.__hAlign = hAlign;
            this.__vAlign = vAlign;
            this.__textAlignment = textAlignment;
            this.__wordSeparators = wordSeparators;
        }

        /// <summary>
        /// Changed only by _updateHover. It decides whether the hover style layer is added in the
        /// three style-applying methods.
        /// </summary>
        private bool __isHover = false;
        private readonly Options.TextOverflow __textOverflow;
        private readonly IStyle __style;
        private readonly IStyle __hoverStyle;
        private readonly Options.IPaddingOption __textPadding;
        private readonly Options.HAlign __hAlign;
        private readonly Options.VAlign __vAlign;

        /// <summary>
        /// Holds the lines from the latest measure. Layout fills in their locations and render
        /// draws them.
        /// </summary>
        private List<_TextInline> __textInlines = new List<_TextInline>();
        /// <summary>
        /// Holds the unclamped result of the latest _measure, which _getMeasureInfo returns. The
        /// value _measure returns is clamped to the suggested size and can be smaller.
        /// </summary>
        private IRectangleViewMetricsResult __measureInfo = null;
        /// <summary>
        /// Created lazily on the first measure and reused by later measures.
        /// </summary>
        private _TextMetricsResult __textMetrics = null;

        private readonly Options.HAlign? __textAlignment;
        private readonly List<string> __wordSeparators;

        private string _text;
        public string text
        {
            get { return this._text; }
            private set { this._text = value; }
        }

        public IStyle _externalStyle { get; set; }

        public IRectangleViewMetricsResult _getMeasureInfo()
        {
            return this.__measureInfo;
        }

        public bool _isHover()
        {
            return this.__isHover;
        }

        /// <summary>
        /// Returns early when the value is unchanged. Nothing here triggers a re-measure or redraw;
        /// the new state is seen only on the next style application.
        /// </summary>
        public void _updateHover(bool value)
        {
            if (this.__isHover == value)
            {
                return;
            }
            this.__isHover = value;
        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // A new list on each measure stops repeated measures from appending duplicate lines.
            this.__textInlines = new List<_TextInline>();
            // Empty or null text gets a zero size without calling the base measure. The line list
            // stays empty, so layout and render have nothing to place or draw.
            if (this.text == null || this.text.Length == 0)
            {
                this.__measureInfo = new _RectangleViewMetricsResult(new Size(0, 0));
            }
            else
            {
                this.__measureInfo = base._measure(render, suggestedSize);
            }
            // The size is cloned so that clamping does not change the stored __measureInfo.
            ISize size = this.__measureInfo.Size.clone();
            // With no suggestion, the natural size is returned unclamped.
            if (suggestedSize == null)
            {
                return new _RectangleViewMetricsResult(size);
            }
            // A negative suggested dimension counts as 0. For example, a measured 120x30 with a
            // suggestion of 100x-5 gives 100x0.
            double maxWidth = suggestedSize.width >= 0 ? suggestedSize.width : 0;
            if (size.width > maxWidth)
            {
                size.width = maxWidth;
            }
            double maxHeight = suggestedSize.height >= 0 ? suggestedSize.height : 0;
            if (size.height > maxHeight)
            {
                size.height = maxHeight;
            }
            return new _RectangleViewMetricsResult(size);
        }

        protected override Options.IPaddingOption _paddings()
        {
            return this.__textPadding;
        }

        protected Options.TextOverflow _textOverflow()
        {
            return this.__textOverflow;
        }

        /// <summary>
        /// Falls back to Horizontal when there is no own style or it sets no writing mode. The
        /// external and hover styles are not consulted.
        /// </summary>
        protected TextWritingMode _writingMode()
        {
            if (this.__style == null)
            {
                return TextWritingMode.Horizontal;
            }
            TextWritingMode? val = this.__style.textWritingMode;
            if (!val.HasValue)
            {
                return TextWritingMode.Horizontal;
            }
            return _NativeExtension._toNonNullEnum<TextWritingMode>(val, TextWritingMode.Horizontal);
        }

        protected Options.HAlign _hAlign()
        {
            return this.__hAlign;
        }

        protected Options.VAlign _vAlign()
        {
            return this.__vAlign;
        }

        protected Options.HAlign? _textAlignment()
        {
            return this.__textAlignment;
        }

        protected override string _getClassName()
        {
            return "melrivex-label";
        }

        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            // __applyTransform runs inside beginTransform and restoreTransform, so measuring
            // happens under the applied styles and those settings are undone afterwards.
            render.beginTransform();
            this.__applyTransform(render);
            if (suggestedSize == null)
            {
                // A null suggestion means the text is measured without a length limit.
                suggestedSize = new Size(double.MaxValue, double.MaxValue);
            }
            // The wrap limit is the suggested height for vertical writing and the suggested width
            // otherwise.
            IMultiLineStringMetricsResult metricsResult = this._measureMultiLineString(render, this.text, this._writingMode() == TextWritingMode.Vertical ? suggestedSize.height : suggestedSize.width, this._textOverflow());
            ISize size = metricsResult.size;
            foreach (ILineStringMetricsResult l in metricsResult.lineMetricsResults)
            {
                // The size of each measured line is copied into a _TextInline. Its location stays
                // unset until layout.
                this.__textInlines.Add(new _TextInline(
                    l.text, l.size
                ));
            }
            render.restoreTransform();
            return new _RectangleViewMetricsResult(size);
        }

        protected IMultiLineStringMetricsResult _measureMultiLineString(IRender render, string s, double width, Options.TextOverflow overflow)
        {
            if (this.__textMetrics == null)
            {
                this.__textMetrics = new _TextMetricsResult();
            }
            return this.__textMetrics.measureMultiLineString(render, s, width, overflow, this.__wordSeparators);
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            this.__applyTransform(render);
            // Horizontal lines stack their heights and take the widest line; vertical lines do the
            // opposite. For example, horizontal lines of 40x10 and 60x10 give a 60x20 block.
            ISize textsize = new Size(0, 0);
            foreach (_TextInline t in this.__textInlines)
            {
                if (this._writingMode() == TextWritingMode.Horizontal)
                {
                    textsize.height += t.size.height;
                    textsize.width = TypeScript.Math.Max(textsize.width, t.size.width);
                }
                else
                {
                    textsize.height = TypeScript.Math.Max(textsize.height, t.size.height);
                    textsize.width += t.size.width;
                }
            }
            // Starts at the rectangle's top-left corner, derived from its center and size.
            IPoint loc = new Point(rectangle.center.x - rectangle.size.width / 2, rectangle.center.y - rectangle.size.height / 2);
            // For horizontal text only the vertical offset of the block is set. Top leaves it at
            // 0, Bottom pushes the block down, and any other value centers it. For example, a
            // rectangle 50 high with a 20-high block gives y+15.
            if (this._writingMode() == TextWritingMode.Horizontal)
            {
                Options.VAlign vAlign = this._vAlign();
                if (vAlign == Options.VAlign.Bottom)
                {
                    loc.y += rectangle.size.height - textsize.height;
                }
                else if (vAlign != Options.VAlign.Top)
                {
                    loc.y += (rectangle.size.height - textsize.height) / 2;
                }
            }
            else
            {
                // For vertical text, loc.x becomes the block's right edge, because lines are then
                // placed leftward. For example, with width 100 and block 30, centering gives x+65,
                // so the lines span 35 to 65. Left gives x+30.
                Options.HAlign hAlign = this._hAlign();
                if (hAlign == Options.HAlign.Left)
                {
                    loc.x += textsize.width;
                }
                else if (hAlign == Options.HAlign.Right)
                {
                    loc.x += rectangle.size.width;
                }
                else
                {
                    loc.x += (rectangle.size.width + textsize.width) / 2;
                }
            }
            Options.HAlign? alignment = this._textAlignment();
            // The per-line alignment falls back to the block's horizontal alignment when none was
            // given.
            Options.HAlign textAlignment = alignment.HasValue ? alignment.Value : this._hAlign();
            foreach (_TextInline t in this.__textInlines)
            {
                if (this._writingMode() == TextWritingMode.Horizontal)
                {
                    // y is advanced before the line is placed, so each location's y is that line's
                    // bottom edge.
                    loc.y += t.size.height;
                    // An alignment outside these three cases leaves the location unset, and render
                    // then skips the line.
                    switch (textAlignment)
                    {
                        case Options.HAlign.Left:
                            t.location = new Point(loc.x, loc.y);
                            break;
                        case Options.HAlign.Center:
                            // Each line is centered across the full rectangle width, not the text
                            // block width.
                            t.location = new Point(loc.x + (rectangle.size.width - t.size.width) / 2, loc.y);
                            break;
                        case Options.HAlign.Right:
                            t.location = new Point(loc.x + rectangle.size.width - t.size.width, loc.y);
                            break;
                    }
                }
                else
                {
                    // Stepping left by the line width first makes the location the line's left
                    // edge. Lines therefore run from right to left.
                    loc.x -= t.size.width;
                    switch (this._vAlign())
                    {
                        case Options.VAlign.Top:
                            t.location = new Point(loc.x, loc.y);
                            break;
                        case Options.VAlign.Middle:
                            t.location = new Point(loc.x, loc.y + (rectangle.size.height - t.size.height) / 2);
                            break;
                        case Options.VAlign.Bottom:
                            t.location = new Point(loc.x, loc.y + rectangle.size.height - t.size.height);
                            break;
                    }
                }
            }
            render.restoreTransform();
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            this.__applyTransform(render);
            foreach (_TextInline textline in this.__textInlines)
            {
                // Lines that layout did not place are not drawn.
                if (textline.location == null)
                {
                    continue;
                }
                IRegion region = null;
                // A clip region is built only in Clip mode, and only when the line is wider than
                // the rectangle by more than a 0.001 tolerance. Negative rectangle dimensions are
                // clamped to 0 for the region.
                if (this._textOverflow() == Options.TextOverflow.Clip && textline.size.width - rectangle.size.width > 0.001)
                {
                    region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rectangle.left, rectangle.top, rectangle.width > 0 ? rectangle.width : 0, rectangle.height > 0 ? rectangle.height : 0);
                }
                render.drawSingleLineString(textline.text, textline.location.x, textline.location.y, region, null);
            }
            render.restoreTransform();
        }

        protected override void _applyBorderStyle(IRender render)
        {
            // Strokes are applied in order: base, own style, external style, then hover style if
            // hovering.
            base._applyBorderStyle(render);
            if (this.__style != null)
            {
                _StyleUtility._applyStrokeStyle(render, this.__style);
            }
            if (this._externalStyle != null)
            {
                _StyleUtility._applyStrokeStyle(render, this._externalStyle);
            }
            if (!this._isHover())
            {
                return;
            }
            if (this.__hoverStyle != null)
            {
                _StyleUtility._applyStrokeStyle(render, this.__hoverStyle);
            }
        }

        protected override void _applyBackgroundStyle(IRender render)
        {
            // Fills are applied in the same order as the borders: base, own, external, then hover.
            base._applyBackgroundStyle(render);
            if (this.__style != null)
            {
                _StyleUtility._applyFillStyle(render, this.__style);
            }
            if (this._externalStyle != null)
            {
                _StyleUtility._applyFillStyle(render, this._externalStyle);
            }
            if (!this._isHover())
            {
                return;
            }
            if (this.__hoverStyle != null)
            {
                _StyleUtility._applyFillStyle(render, this.__hoverStyle);
            }
        }

        /// <summary>
        /// Applies every style layer. Measure, layout and render each call this, so all three
        /// passes run under the same settings for a given hover state.
        /// </summary>
        private void __applyTransform(IRender render)
        {
            if (this.__style != null)
            {
                _StyleUtility._applyAllStyle(render, this.__style);
            }
            if (this._externalStyle != null)
            {
                _StyleUtility._applyAllStyle(render, this._externalStyle);
            }
            if (!this._isHover())
            {
                return;
            }
            if (this.__hoverStyle != null)
            {
                _StyleUtility._applyAllStyle(render, this.__hoverStyle);
            }
        }
    }
}
