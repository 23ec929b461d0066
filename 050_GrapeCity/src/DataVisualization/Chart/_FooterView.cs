/*
 * Draws a chart footer: one text block inside a bordered rectangle, with hooks for measuring,
 * layout, rendering and hit-testing. Styling merges the chart-wide config options with the
 * footer's own options, and the footer's options are applied after the config ones. The style and
 * the text view are built on first use and then cached. The inner-content overrides for measure,
 * layout and render all go to that one cached text view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _FooterView : _BorderedRectangleView<IDvView>, IFooterView
    {
        /// <summary>
        /// Created once by _textView and reused, so later changes to the title, padding or
        /// alignment options do not reach it.
        /// </summary>
        private ITextView? _textViewCache;
        /// <summary>
        /// Built once by __style from the config text style followed by the footer text style.
        /// </summary>
        private IStyle _styleCache;
        protected readonly GrapeCity.DataVisualization.Options.IFooterOption _option;

        public _FooterView(IDvView ownerView, GrapeCity.DataVisualization.Options.IFooterOption option) : base(ownerView)
        {
            _option = option;
        }

        protected Options.IConfigOption _dvConfigOption()
        {
            return _ownerView._getDefinition()._dvConfigOption;
        }

        public IShape _shape()
        {
            return new _RectangleShape(_getRectangle().center.x, _getRectangle().center.y, _getRectangle().width, _getRectangle().height, 0);
        }

        private string __title => _option.title;

        protected override string _getClassName()
        {
            return "gcdv-footer";
        }

        public Options.TextOverflow _textOverflow()
        {
            // The footer's own overflow setting wins. The config value is the fallback, and Wrap
            // is used when both are null.
            var overflow = _option.textStyle.overflow ?? _dvConfigOption().textStyle.overflow;
            return _NativeExtension._toNonNullEnum(overflow, Options.TextOverflow.Wrap);
        }

        /// <summary>
        /// Alignment uses the same fallback: the footer setting first, then the config setting.
        /// </summary>
        System.Nullable<Options.HAlign> __hAlign => _option.textStyle.alignment ?? _dvConfigOption().textStyle.alignment;

        private IStyle __style()
        {
            if (_styleCache == null)
            {
                // Starts from an all-default style. The footer's text style is applied after the
                // config's, so on any overlap the footer's value is the one applied last.
                var style = _StyleUtility._buildStyle((double?)default, default, (double?)default, default, (double?)default, default, (bool?)default);
                _OptionUtility._applyTextStyleOption(style, _dvConfigOption().textStyle);
                _OptionUtility._applyTextStyleOption(style, _option.textStyle);
                _styleCache = style;
            }

            return _styleCache;
        }

        protected ITextView _textView()
        {
            if (_textViewCache == null)
            {
                // The text view gets __style() here, so the cached style is also fixed from this
                // point on.
                _textViewCache = new _TextView(this, __title, _textOverflow() as Options.TextOverflow?, _option.padding, _option.hAlign, _option.vAlign, __style(), default, __hAlign, default);
            }

            return _textViewCache;
        }

        protected override void _applyBorderStyle(IRender render)
        {
            // Layers are applied in order: base, config style, footer style, then the footer's
            // explicit borderStyle. Each call goes on top of the ones before it.
            base._applyBorderStyle(render);
            _OptionUtility._applyLineStyleFromStyleOption(render, _dvConfigOption().style);
            _OptionUtility._applyLineStyleFromStyleOption(render, _option.style);
            _OptionUtility._applyLineStyleOption(render, _option.borderStyle);
        }

        protected override void _applyBackgroundStyle(IRender render)
        {
            base._applyBackgroundStyle(render);
            // Fill goes from the general config background, to the config style background, to the
            // footer style background, in that order.
            _OptionUtility._applyFillOption(render, _dvConfigOption().backgroundColor);
            _OptionUtility._applyFillOption(render, _dvConfigOption().style.backgroundColor);
            _OptionUtility._applyFillOption(render, _option.style.backgroundColor);
        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            var width = _option.width;

            double t = suggestedSize.width;
            var fixedWidth = false;
            // With no width option, the suggested width is used. A percentage value is multiplied
            // as is, so a value of 0.5 with 800 suggested gives 400.
            if (width != null)
            {
                if (width.type == Options.ValueOptionType.Pixel)
                {
                    t = (double)width.value;
                }
                else if (width.type == Options.ValueOptionType.Percentage)
                {
                    t = (double)width.value * suggestedSize.width;
                }
                else if (width.type == Options.ValueOptionType.Enum)
                {
                    // Auto gives an unbounded width. Setting fixedWidth keeps the measured content
                    // width instead of overwriting it below.
                    if (_NativeExtension._equalWithEnum(width.value, Options.HeaderFooterWidthOptionType.Auto))
                    {
                        t = double.MaxValue;
                        fixedWidth = true;
                    }
                }
            }

            var maxHeight = _option.maxHeight;
            var u = double.MaxValue;

            var height = _option.height;
            double v = suggestedSize.height;
            var fixedHeight = false;

            // When maxHeight is set, the height option is ignored completely. Both v and the cap u
            // take the max value, and fixedHeight stays false.
            if (maxHeight != null)
            {
                if (maxHeight.type == Options.ValueOptionType.Pixel)
                {
                    v = u = (double)maxHeight.value;
                }
                else if (maxHeight.type == Options.ValueOptionType.Percentage)
                {
                    v = u = (double)maxHeight.value * suggestedSize.height;
                }
            }
            else if (height != null)
            {
                if (height.type == Options.ValueOptionType.Pixel)
                {
                    v = (double)height.value;
                    fixedHeight = true;
                }
                else if (height.type == Options.ValueOptionType.Percentage)
                {
                    v = (double)height.value * suggestedSize.height;
                    fixedHeight = true;
                }
            }

            var me = base._measure(render, new Size(t, v));

            // Pixel, percentage or unset width: the reported width is forced to t, whatever the
            // content measured.
            if (!fixedWidth)
            {
                me._size.width = t;
            }

            // With a 50 px maxHeight, content measuring 80 is clipped to 50, while content
            // measuring 30 stays 30. A fixed height always replaces the measured one.
            if (me._size.height > u)
            {
                me._size.height = u;
            }
            else if (fixedHeight)
            {
                me._size.height = v;
            }

            return me;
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
            // The clip region covers the footer's whole rectangle, not just the text area.
            var rect = _getRectangle().clone();
            var region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height);
            void callbackGroup(IRender a)
            {
                _textView()._render(a, context);

                // After drawing, the text rectangle is recorded in the context's _headerLabels
                // list.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(context._headerLabels, _textView()._getRectangle());
            }
            render.drawGroup(default, region, default, callbackGroup);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only the footer's own z-level is tested. A point inside the rectangle that the
            // predicate rejects returns null without falling back to base; a point outside goes to
            // base.
            if (_zLevel == currentZLevel)
            {
                var rect = _getRectangle();
                if (rect != null && rect.contains(point))
                {
                    var result = new HitTestResult(point, this, this, (GrapeCity.DataVisualization.Options.ElementType.Footter), default);
                    if (prediction == null || prediction.predicate(result))
                    {
                        return result;
                    }
                    return default;
                }

                return base._hitTest(point, currentZLevel, prediction);
            }

            return default;
        }

        public string title => __title;

        /// <summary>
        /// Builds a new single-shape list on every access.
        /// </summary>
        public System.Collections.Generic.List<IShape> shapes => new System.Collections.Generic.List<IShape>() { _shape() };

        public GrapeCity.DataVisualization.Options.ElementType type => Options.ElementType.Footter;

        public IViewModel parent => _ownerView;

        public override IQueryInterface? queryInterface(string name)
        {
            // Answers the footer, header/footer model and shape model interface names with itself,
            // and null for any other name.
            return name switch
            {
                "IFooterView" => this,
                "IHeaderFooterModel" => this,
                "IShapeModel" => this,
                _ => default,
            };
        }
    }
}
