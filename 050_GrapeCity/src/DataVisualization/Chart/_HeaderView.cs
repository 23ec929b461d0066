/*
 * Defines the chart header view: a bordered rectangle holding one cached text view that shows the
 * header option's title. Styling layers the chart-wide config options first and the header's own
 * options on top, so header settings override config defaults. Measuring resolves the width and
 * height options against the suggested size, then hands off to the base bordered measurement,
 * which calls back into _measureInnerContent. Layout and rendering also forward to the text view,
 * and hit testing checks the text view's rectangle.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HeaderView : _BorderedRectangleView<IDvView>, IHeaderView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IRectangleViewMetrics, IViewModel, IModel, IHeaderFooterModel, IShapeModel
    {
        public _HeaderView(IDvView ownerView, IHeaderOption option) : base(ownerView)
        {
            _option = option;
        }

        /// <summary>
        /// Header settings passed in by the constructor; read for the title, text style, padding,
        /// alignment, border, background and size rules.
        /// </summary>
        protected readonly IHeaderOption _option;

        protected IConfigOption _getDvConfigOption()
            => _ownerView._getDefinition()._dvConfigOption;

        /// <summary>
        /// Builds a new shape from the current rectangle on every call, so it follows the latest
        /// layout rather than a stored value.
        /// </summary>
        public IShape _shape()
            => new _RectangleShape(_getRectangle().center.x, _getRectangle().center.y, _getRectangle().width, _getRectangle().height, 0d);

        public string title
        {
            get
            {
                return this._getTitle();
            }
        }

        private string _getTitle()
        {
            return _option.title;
        }

        /// <summary>
        /// Each read returns a new one-element list, so changing the list does not affect the view.
        /// </summary>
        public List<IShape> shapes
        {
            get
            {
                return new List<IShape> { this._shape() };
            }
        }

        public ElementType type
        {
            get
            {
                return ElementType.Header;
            }
        }

        public IViewModel parent
        {
            get
            {
                return this._ownerView;
            }
        }

        protected override string _getClassName()
        {
            return "gcdv-header";
        }

        /// <summary>
        /// The header's overflow setting wins over the config one, and Wrap is passed as the
        /// fallback for when neither is set.
        /// </summary>
        public TextOverflow _textOverflow()
        {
            TextOverflow? overflow = this._option.textStyle.overflow ?? this._getDvConfigOption().textStyle.overflow;
            return _NativeExtension._toNonNullEnum<TextOverflow>(overflow, TextOverflow.Wrap);
        }

        private HAlign? _getTextAlignment()
        {
            return this._option.textStyle.alignment ?? this._getDvConfigOption().textStyle.alignment;
        }

        /// <summary>
        /// Built only once: the config text style is applied first and the header text style
        /// second, so header fields override config fields. Later changes to either option are not
        /// picked up once cached.
        /// </summary>
        private IStyle _getTextStyle()
        {
            if (this._cachedTextStyle == null)
            {
                IStyle style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _OptionUtility._applyTextStyleOption(style, this._getDvConfigOption().textStyle);
                _OptionUtility._applyTextStyleOption(style, this._option.textStyle);
                this._cachedTextStyle = style;
            }
            return this._cachedTextStyle;
        }

        private IStyle _cachedTextStyle;

        /// <summary>
        /// Created lazily and cached, so the title, overflow, alignments and style are captured on
        /// first use. Measure, layout, render and hit test all share this one instance.
        /// </summary>
        protected ITextView _textView()
        {
            if (this._cachedTextView == null)
            {
                this._cachedTextView = new _TextView(this, this._getTitle(), this._textOverflow(), this._option.padding, this._option.hAlign, this._option.vAlign, this._getTextStyle(), null, this._getTextAlignment(), null);
            }
            return this._cachedTextView;
        }

        private ITextView _cachedTextView;

        /// <summary>
        /// Order sets precedence: base defaults, then the config style, then the header style, then
        /// the header's borderStyle, which has the last word.
        /// </summary>
        protected override void _applyBorderStyle(IRender render)
        {
            base._applyBorderStyle(render);
            _OptionUtility._applyLineStyleFromStyleOption(render, this._getDvConfigOption().style);
            _OptionUtility._applyLineStyleFromStyleOption(render, this._option.style);
            _OptionUtility._applyLineStyleOption(render, this._option.borderStyle);
        }

        /// <summary>
        /// Later fills override earlier ones: config backgroundColor, then the config style's
        /// background, then the header style's background.
        /// </summary>
        protected override void _applyBackgroundStyle(IRender render)
        {
            base._applyBackgroundStyle(render);
            _OptionUtility._applyFillOption(render, this._getDvConfigOption().backgroundColor);
            _OptionUtility._applyFillOption(render, this._getDvConfigOption().style.backgroundColor);
            _OptionUtility._applyFillOption(render, this._option.style.backgroundColor);
        }

        /// <summary>
        /// Width rules: Auto sets an unbounded width and marks fill, so the width the base measures
        /// is kept. Pixel uses the value as is. Percentage scales the suggested width, e.g. 0.5
        /// with a suggested 800 gives 400. Every width except Auto later overwrites the measured
        /// width.
        /// </summary>
        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            IValueOption size = this._option.width;
            double width = suggestedSize.width;
            bool fill = false;
            if (size != null)
            {
                switch (size.type)
                {
                    case ValueOptionType.Enum:
                        if (_NativeExtension._equalWithEnum<HeaderFooterWidthOptionType>(size.value, HeaderFooterWidthOptionType.Auto))
                        {
                            width = double.MaxValue;
                            fill = true;
                        }
                        break;
                    case ValueOptionType.Pixel:
                        width = (double)size.value;
                        break;
                    case ValueOptionType.Percentage:
                        width = (double)size.value * suggestedSize.width;
                        break;
                }
            }
            IValueOption maxHeightOption = this._option.maxHeight;
            double maxHeight = double.MaxValue;
            IValueOption heightOption = this._option.height;
            bool fixedHeight = false;
            double height = suggestedSize.height;
            // maxHeight takes precedence, and height is ignored whenever maxHeight is set. A
            // Percentage of 0.2 with a suggested height of 500 gives 100 as both the measuring
            // height and the cap.
            if (maxHeightOption != null)
            {
                switch (maxHeightOption.type)
                {
                    case ValueOptionType.Percentage:
                        height = maxHeight = (double)maxHeightOption.value * suggestedSize.height;
                        break;
                    case ValueOptionType.Pixel:
                        height = maxHeight = (double)maxHeightOption.value;
                        break;
                }
            }
            else if (heightOption != null)
            {
                switch (heightOption.type)
                {
                    case ValueOptionType.Percentage:
                        height = (double)heightOption.value * suggestedSize.height;
                        fixedHeight = true;
                        break;
                    case ValueOptionType.Pixel:
                        height = (double)heightOption.value;
                        fixedHeight = true;
                        break;
                }
            }
            // Base measurement adds border and padding around _measureInnerContent, using the
            // resolved width and height.
            IRectangleViewMetricsResult result = base._measure(render, new Size(width, height));
            if (!fill)
            {
                result._size.width = width;
            }
            // Content taller than the cap is clipped to it. Otherwise an explicit height replaces
            // the measured height, whether the content is smaller or larger.
            if (result._size.height > maxHeight)
            {
                result._size.height = maxHeight;
            }
            else if (fixedHeight)
            {
                result._size.height = height;
            }
            return result;
        }

        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            return this._textView()._measure(render, suggestedSize);
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._textView()._layout(render, rectangle, context);
        }

        /// <summary>
        /// Text is drawn inside a group clipped to a copy of the header's own rectangle, so text
        /// that overflows is cut at the header edge.
        /// </summary>
        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            IRectangle rect = this._getRectangle().clone();
            IRegion r = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height);
            render.drawGroup(null, r, null, new CallbackGroupContentDraw(groupRender =>
            {
                this._textView()._render(groupRender, context);
                // Records the rendered text rectangle in the context's header label list after
                // drawing.
                ArrayExtension.push<IRectangle>(context._headerLabels, new IRectangle[] { this._textView()._getRectangle() });
            }));
        }

        /// <summary>
        /// Only views on the requested z-level can be hit; any other level returns null without
        /// asking the base.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel == currentZLevel)
            {
                IRectangle rect = this._textView()._getRectangle();
                if (rect != null && rect.contains(point))
                {
                    HitTestResult hit = new HitTestResult(point, this, this, ElementType.Header, null);
                    if (prediction != null)
                    {
                        // When a prediction rejects the hit on the text, null is returned and the
                        // base hit test is not tried.
                        if (prediction.predicate(hit))
                        {
                            return hit;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    return hit;
                }
                // Points outside the text rectangle fall through to the base bordered-rectangle
                // hit test.
                return base._hitTest(point, currentZLevel, prediction);
            }
            return null;
        }

        /// <summary>
        /// The header answers for itself under both model names; every other name goes to the base
        /// lookup.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IShapeModel":
                case "IHeaderFooterModel":
                    return this;
            }
            return base.queryInterface(name);
        }
    }
}
