/*
 * Measures, lays out, draws and hit-tests a chart header: a bordered rectangle whose only inner
 * content is one text view showing the header option's title. Text style, border and background
 * are built in layers, with the chart-wide config option applied before the header option so that
 * header settings are applied over the shared ones. _measure turns the width, height and maxHeight
 * options into a suggested size, passes it to the base measurement, then overrides the resulting
 * size. Measuring, layout, rendering and hit testing all go through the same cached text view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    #region Imports

    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    #endregion

    public class _HeaderView : _BorderedRectangleView<IDvView>, IHeaderView, IViewModel
    {
        /// <summary>
        /// The cached TextView object.
        /// </summary>
        private ITextView _textViewCache;

        /// <summary>
        /// The cached Style object.
        /// </summary>
        private IStyle _styleCache;

        /// <summary>
        /// Source of the title, text style, size options, padding and border and background
        /// settings.
        /// </summary>
        protected readonly IHeaderOption _option;

        #region constructor

        public _HeaderView(IDvView ownerView, IHeaderOption option) : base(ownerView)
        {
            _option = option;
        }

        #endregion

        protected IConfigOption _getDvConfigOption()
        {
            // The config option is reached through the owner view's definition and supplies the
            // defaults that the header option is layered over.
            return _ownerView._getDefinition()._dvConfigOption;
        }

        /// <summary>
        /// Get the shape of title.
        /// </summary>
        public IShape _shape()
        {
            var rectangle = this._getRectangle();

            // Built from the current layout rectangle, so the shape reflects the last layout.
            return new _RectangleShape(rectangle.center.x, rectangle.center.y, rectangle.width, rectangle.height, 0.0);
        }

        #region private methods

        /// <summary>
        /// Get the title of header.
        /// </summary>
        private string _getTitle()
        {
            return this._option.title;
        }

        /// <summary>
        /// Get the name of css class.
        /// </summary>
        protected override string _getClassName()
        {
            return "gcdv-header";
        }


        /// <summary>
        /// Get the TextOverflow object from style.
        /// </summary>
        public TextOverflow _textOverflow()
        {
            // The header's overflow is used first, then the config option's, and Wrap only when
            // both are null.
            return _NativeExtension._toNonNullEnum(this._option.textStyle.overflow
                ?? this._getDvConfigOption().textStyle.overflow, TextOverflow.Wrap);
        }

        /// <summary>
        /// Get the horizontal align value from header option or, if not set, from configOption.
        /// </summary>
        private HAlign? _getHAlign()
        {
            return this._option.textStyle.alignment ?? this._getDvConfigOption().textStyle.alignment;
        }

        /// <summary>
        /// Get the Style object.
        /// </summary>
        private IStyle _getStyle()
        {
            if (this._styleCache == null)
            {
                // Built once and cached: config text style first, header text style second, so
                // header values are applied over the shared ones.
                var style = _StyleUtility._buildStyle();
                _OptionUtility._applyTextStyleOption(style, this._getDvConfigOption().textStyle);
                _OptionUtility._applyTextStyleOption(style, this._option.textStyle);
                this._styleCache = style;
            }

            return this._styleCache;
        }

        /// <summary>
        /// Get text view object.
        /// </summary>
        protected ITextView _textView()
        {
            if (this._textViewCache == null)
            {
                // The option's hAlign and vAlign are passed separately from the text alignment
                // resolved by _getHAlign, which falls back to the config option.
                this._textViewCache = new _TextView(this, this._getTitle(),
                    this._textOverflow(), this._option.padding, this._option.hAlign, this._option.vAlign,
                    this._getStyle(), null, this._getHAlign(), null);
            }

            return this._textViewCache;
        }

        #endregion

        #region public methods

        /// <inheritdoc />
        protected override void _applyBorderStyle(IRender render)
        {
            base._applyBorderStyle(render);

            // Layering order is base, config style, header style, then header borderStyle, each
            // applied over the one before.
            _OptionUtility._applyLineStyleFromStyleOption(render, this._getDvConfigOption().style);
            _OptionUtility._applyLineStyleFromStyleOption(render, this._option.style);
            _OptionUtility._applyLineStyleOption(render, this._option.borderStyle);
        }

        /// <inheritdoc />
        protected override void _applyBackgroundStyle(IRender render)
        {
            base._applyBackgroundStyle(render);
            // Background layers run from config backgroundColor through config style to header
            // style, the header's own value being applied last.
            _OptionUtility._applyFillOption(render, this._getDvConfigOption().backgroundColor);
            _OptionUtility._applyFillOption(render, this._getDvConfigOption().style.backgroundColor);
            _OptionUtility._applyFillOption(render, this._option.style.backgroundColor);
        }

        /// <inheritdoc />
        public override IRectangleViewMetricsResult _measure(IRender render,
            ISize suggestedSize)
        {
            var widthOption = this._option.width;
            var width = suggestedSize.width;
            // Set only for Auto width; it keeps the measured width instead of forcing the option's
            // width.
            var is_width_max = false;

            if (widthOption != null)
            {
                switch (widthOption.type)
                {
                    case ValueOptionType.Enum:
                    {
                        if (_NativeExtension._equalWithEnum<HeaderFooterWidthOptionType>(widthOption.value,
                            HeaderFooterWidthOptionType.Auto))
                        {
                            // Auto measures with unlimited width so the content can take its
                            // natural width.
                            width = double.MaxValue;
                            is_width_max = true;
                        }

                        break;
                    }

                    case ValueOptionType.Pixel:
                    {
                        width = (double)widthOption.value;
                        break;
                    }

                    case ValueOptionType.Percentage:
                    {
                        // Percentage values are fractions of the suggested width, e.g. 0.5 with a
                        // suggested width of 400 gives 200.
                        width = (double)widthOption.value * suggestedSize.width;
                        break;
                    }
                }
            }

            var maxOptionalHeight = this._option.maxHeight;
            // double.MaxValue means no cap; only a maxHeight option lowers it.
            var option_max_height = double.MaxValue;
            var optionalHeight = this._option.height;
            var is_height_max = false;
            var height = suggestedSize.height;

            // When maxHeight is set, the height option is ignored entirely.
            if (maxOptionalHeight != null)
            {
                switch (maxOptionalHeight.type)
                {
                    case ValueOptionType.Pixel:
                    {
                        option_max_height = (double)maxOptionalHeight.value;
                        // The cap also becomes the suggested height handed to the base
                        // measurement.
                        height = option_max_height;
                        break;
                    }

                    case ValueOptionType.Percentage:
                    {
                        option_max_height = (double)maxOptionalHeight.value * suggestedSize.height;
                        height = option_max_height;
                        break;
                    }
                }
            }
            else if (optionalHeight != null)
            {
                switch (optionalHeight.type)
                {
                    case ValueOptionType.Pixel:
                    {
                        height = (double)optionalHeight.value;
                        // Despite its name, this flag means a fixed height that replaces the
                        // measured height.
                        is_height_max = true;
                        break;
                    }

                    case ValueOptionType.Percentage:
                    {
                        height = (double)optionalHeight.value * suggestedSize.height;
                        is_height_max = true;
                        break;
                    }
                }
            }

            var metrics = base._measure(render, new Size(width, height));
            // Any non-Auto width, including the suggested width when there is no width option,
            // replaces the measured width.
            if (!is_width_max)
            {
                metrics.Size.width = width;
            }

            // A measured height above the cap is clipped, e.g. maxHeight 50px with content
            // measuring 80 gives 50, while content measuring 30 stays 30; without maxHeight a
            // fixed height is forced instead.
            if (metrics.Size.height > option_max_height)
            {
                metrics.Size.height = option_max_height;
            }
            else if (is_height_max)
            {
                metrics.Size.height = height;
            }

            return metrics;
        }

        /// <inheritdoc />
        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render,
            ISize suggestedSize)
        {
            // Inner content is exactly the text view, so its measurement is the header's content
            // measurement.
            return this._textView()._measure(render, suggestedSize);
        }

        /// <inheritdoc />
        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._textView()._layout(render, rectangle, context);
        }

        /// <inheritdoc />
        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var rect = this._getRectangle().clone();
            // The text is drawn inside a group given a region built from the header's own
            // rectangle, not the rectangle argument.
            var region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width,
                rect.height);
            render.drawGroup(null, region, null, _ =>
            {
                this._textView()._render(_, context);
                // Records where the text landed so the render context holds the header's label
                // area after drawing.
                context._headerLabels.push(this._textView()._getRectangle());
            });
        }

        /// <inheritdoc />
        public override HitTestResult _hitTest(IPoint point, int currentZLevel,
            IPrediction<HitTestResult> prediction)
        {
            // A header answers only at its own z-level.
            if (_zLevel != currentZLevel)
                return null;

            HitTestResult hitTestResult = null;
            var bodyHitTestResult = this._textView()._getRectangle();
            // Only the text rectangle counts as a header hit; points elsewhere in the header fall
            // through to the base hit test.
            if (bodyHitTestResult != null && bodyHitTestResult.contains(point))
            {
                hitTestResult = new HitTestResult(point, this, this,
                    ElementType.Header,
                    null);
            }

            if (hitTestResult != null)
            {
                // A hit rejected by the prediction returns null without consulting the base hit
                // test.
                if (prediction != null && !prediction.predicate(hitTestResult))
                {
                    return null;
                }

                return hitTestResult;
            }

            return base._hitTest(point, currentZLevel, prediction);
        }

        #endregion

        #region IHeaderView

        public string title => this._getTitle();

        #endregion

        #region IShapeModel

        /// <summary>
        /// A new list with a single shape is built on each access, reflecting the current
        /// rectangle.
        /// </summary>
        public List<IShape> shapes => new List<IShape>() { this._shape() };

        #endregion

        public ElementType ElementKind => ElementType.Header;

        #region IViewModel

        public IViewModel parent => this._ownerView;

        #endregion

        /// <summary>
        /// Both names resolve to this view; any other name is passed to the base implementation.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IHeaderFooterModel":
                case "IShapeModel":
                {
                    return this;
                }

                default:
                {
                    return base.queryInterface(name);
                }
            }
        }
    }
}
