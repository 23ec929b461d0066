/*
 * Draws a chart footer as a bordered rectangle that holds a single text view, built from the
 * footer's own option with the global config option as a fallback. Measuring turns the width,
 * height and maxHeight options into a suggested size, runs the base measure, then overrides the
 * resulting size. The inner-content hooks hand measuring, layout and rendering to one text view
 * created on first use. Its text style is cached the same way, so option values are captured at
 * that first use. The view also answers hit tests and presents itself as a view model with one
 * rectangle shape.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FooterView :
    _BorderedRectangleView<IDvView>
        , IFooterView, IViewModel
    {
        /// <summary>
        /// Footer settings; wherever a value here is null, the config option from _dvConfigOption
        /// is used instead.
        /// </summary>
        protected readonly IFooterOption _option;

        public _FooterView(IDvView ownerView, IFooterOption option)
            : base(ownerView)
        {
            _option = option;
        }

        protected IConfigOption _dvConfigOption()
        {
            return this._ownerView._getDefinition()._dvConfigOption;
        }

        private string _getTitle()
        {
            return _option.title;
        }

        public IShape _shape()
        {
            // A new shape is built on every call from the current rectangle, positioned by its
            // centre and given a final argument of zero.
            return new _RectangleShape(_getRectangle().center.x, _getRectangle().center.y, _getRectangle().width, _getRectangle().height, (double)0);
        }

        protected override string _getClassName()
        {
            return "gcdv-footer";
        }

        public TextOverflow _textOverflow()
        {
            // The footer's overflow wins over the config overflow; when both are null, Wrap is
            // returned.
            return _NativeExtension._toNonNullEnum(_option.textStyle.overflow != null ? _option.textStyle.overflow : _dvConfigOption().textStyle.overflow, TextOverflow.Wrap);
        }

        private Nullable<HAlign> _getTextAlignment()
        {
            return _option.textStyle.alignment != null ? _option.textStyle.alignment : _dvConfigOption().textStyle.alignment;
        }

        private IStyle _getTextStyle()
        {
            // Built once: the config text style is applied first and the footer text style on top,
            // so footer values override config values.
            if (_textStyleCache == null)
            {
                var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _OptionUtility._applyTextStyleOption(style, _dvConfigOption().textStyle);
                _OptionUtility._applyTextStyleOption(style, _option.textStyle);
                _textStyleCache = style;
            }
            return _textStyleCache;
        }

        /// <summary>
        /// Created by the first _textView call and reused afterwards, so title, padding, alignment
        /// and style are fixed at that point.
        /// </summary>
        private ITextView _textViewCache;
        private IStyle _textStyleCache;

        protected ITextView _textView()
        {
            return _textViewCache = _textViewCache != null ? _textViewCache : new _TextView(this, _getTitle(), _textOverflow(), _option.padding, _option.hAlign, _option.vAlign, _getTextStyle(), null, _getTextAlignment(), null);
        }

        protected override void _applyBorderStyle(IRender render)
        {
            base._applyBorderStyle(render);
            // Order matters: base border, then config style, footer style and finally footer
            // borderStyle, each later call overriding the earlier ones.
            _OptionUtility._applyLineStyleFromStyleOption(render, _dvConfigOption().style);
            _OptionUtility._applyLineStyleFromStyleOption(render, _option.style);
            _OptionUtility._applyLineStyleOption(render, _option.borderStyle);
        }

        protected override void _applyBackgroundStyle(IRender render)
        {
            base._applyBackgroundStyle(render);
            // Fill precedence rises from config background colour to config style background to
            // footer style background.
            _OptionUtility._applyFillOption(render, _dvConfigOption().backgroundColor);
            _OptionUtility._applyFillOption(render, _dvConfigOption().style.backgroundColor);
            _OptionUtility._applyFillOption(render, _option.style.backgroundColor);
        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // Auto width measures against double.MaxValue and keeps the measured width; Pixel uses
            // the value directly; Percentage is a fraction, so 0.5 of an 800 suggestion gives 400.
            // A null or other width keeps the suggested width.
            IValueOption width = _option.width;
            double suggestedWidth = suggestedSize.width;
            Boolean widthIsAuto = false;
            if (width != null)
            {
                if (width.type == ValueOptionType.Enum)
                {
                    if (_NativeExtension._equalWithEnum(width.value, HeaderFooterWidthOptionType.Auto))
                    {
                        suggestedWidth = double.MaxValue;
                        widthIsAuto = true;
                    }
                }
                else if (width.type == ValueOptionType.Pixel)
                {
                    suggestedWidth = (double)width.value;
                }
                else if (width.type == ValueOptionType.Percentage)
                {
                    suggestedWidth = (double)width.value * suggestedSize.width;
                }
            }
            IValueOption maxHeight = _option.maxHeight;
            double maxHeightValue = double.MaxValue;
            IValueOption height = _option.height;
            Boolean heightIsFixed = false;
            double suggestedHeight = suggestedSize.height;
            // When maxHeight is set, height is ignored entirely; maxHeight both suggests the
            // height and caps it.
            if (maxHeight != null)
            {
                if (maxHeight.type == ValueOptionType.Percentage)
                {
                    suggestedHeight = maxHeightValue = (double)maxHeight.value * suggestedSize.height;
                }
                else if (maxHeight.type == ValueOptionType.Pixel)
                {
                    suggestedHeight = maxHeightValue = (double)maxHeight.value;
                }
            }
            else if (height != null)
            {
                if (height.type == ValueOptionType.Percentage)
                {
                    suggestedHeight = (double)height.value * suggestedSize.height;
                    heightIsFixed = true;
                }
                else if (height.type == ValueOptionType.Pixel)
                {
                    suggestedHeight = (double)height.value;
                    heightIsFixed = true;
                }
            }
            var metrics = base._measure(render, new Size(suggestedWidth, suggestedHeight));
            // Unless width is Auto, the result width is forced to the resolved width whatever the
            // content measured.
            if (!widthIsAuto)
            {
                metrics.Size.width = suggestedWidth;
            }
            // With maxHeight at 0.2 of 300, the cap is 60: a measured 80 becomes 60, while 40
            // stays 40. heightIsFixed can only be true when maxHeight is null, so a fixed height
            // then replaces the measured height.
            if (metrics.Size.height > maxHeightValue)
            {
                metrics.Size.height = maxHeightValue;
            }
            else if (heightIsFixed)
            {
                metrics.Size.height = suggestedHeight;
            }
            return metrics;
        }

        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            return _textView()._measure(render, suggestedSize);
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _textView()._layout(render, rectangle, context);
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The text is drawn inside a group given a rectangle region built from copies of the
            // footer rectangle, and the text's rectangle is then added to the context's
            // _headerLabels list.
            render.drawGroup(null, RegionBuilder.defaultRegionBuilder.buildRectangleRegion(_getRectangle().clone().left, _getRectangle().clone().top, _getRectangle().clone().width, _getRectangle().clone().height), null, (r) =>
            {
                _textView()._render(r, context);
                context._headerLabels.push(_textView()._getRectangle());
            });
        }

        public override HitTestResult _hitTest(IPoint point, Int32 currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only the footer's own z-level is answered; at any other level null is returned
            // without asking the base.
            if (_zLevel != currentZLevel)
            {
                return null;
            }
            var rectangle = _getRectangle();
            if (rectangle == null || !rectangle.contains(point))
            {
                // A point outside the rectangle, or any point before a rectangle exists, goes to
                // the base hit test.
                return base._hitTest(point, currentZLevel, prediction);
            }
            var result = new HitTestResult(point, this, this, ElementType.Footter, null);
            // A prediction can reject the footer result, in which case null is returned rather
            // than falling back to the base.
            if (prediction == null || prediction.predicate(result))
            {
                return result;
            }
            return null;
        }

        public string title
        {
            get
            {
                return this._getTitle();
            } }

        public List<IShape> shapes
        {
            get
            {
                // A new one-item list is built on every access.
                return new List<IShape>() { _shape() };
            } }

        public ElementType ElementKind
        {
            get
            {
                return ElementType.Footter;
            } }

        public IViewModel parent
        {
            get
            {
                return _ownerView;
            } }

        public override IQueryInterface queryInterface(string name)
        {
            // Only these three interface names return this view; any other name gives null and is
            // not passed to the base.
            if (name == "IFooterView" || name == "IHeaderFooterModel" || name == "IShapeModel")
            {
                return this;
            }
            return null;
        }
    }
}
