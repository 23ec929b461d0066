/*
 * Draws a lightness legend as one rectangle, filled with a gradient of the icon color.
 * _LightnessLegendView resolves the title and icon color from the legend's own option, the plot
 * area option and the global configuration option, and creates _LightnessLegendContentView as its
 * content. The content view's calls must run in order: _measure sizes the block from the text line
 * height, _layoutInnerContent centers it in the given rectangle and stores it in _bounds, and
 * _renderInnerContent draws _bounds. The gradient spans the data model's minimum and maximum
 * lightness along the legend's orientation.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// <para>亮度图例空间。</para>
    /// </summary>
    public class _LightnessLegendContentView : _LegendContentView, ILegendContentView
    {
        /// <summary>
        /// Short side of the color block, 1.2 line heights. It holds the thickness in both
        /// orientations, so it becomes the block's height when the legend is horizontal.
        /// </summary>
        private double _colorBlockWidth;
        /// <summary>
        /// Long side of the color block, 5 line heights. It becomes the block's width when the
        /// legend is horizontal.
        /// </summary>
        private double _colorBlockHeight;
        /// <summary>
        /// Rectangle placed by _layoutInnerContent and drawn by _renderInnerContent. It stays
        /// zero-sized at the origin until layout has run.
        /// </summary>
        private IRectangle _bounds;

        /// <summary>
        /// 创建亮度图例内容空间。
        /// </summary>
        /// <param name="legendView">亮度图例空间。</param>
        public _LightnessLegendContentView(ILegendView legendView)
            : base(legendView)
        {
            this._colorBlockWidth = 0;
            this._colorBlockHeight = 0;
            this._bounds = new Rect(0, 0, 0, 0);
        }

        /// <summary>
        /// 获得亮度图例空间。
        /// </summary>
        public _LightnessLegendView _lightnessLegendView()
        {
            return this._legendView() as _LightnessLegendView;
        }

        /// <summary>
        /// 视图大小测量。
        /// </summary>
        /// <param name="render">render</param>
        /// <param name="suggestedSize">建议的大小。</param>
        /// <returns>测量结果。</returns>
        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // The transform pair scopes the style change, so the text style used only for
            // measuring does not stay applied to the render afterwards.
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, this._textStyle());
            double lineHeight = render.measureSingleLineString("A").height;
            render.restoreTransform();

            // Example: a line height of 12 gives a 14.4 by 60 block. Vertical reports 14.4 wide
            // and 60 tall; horizontal reports 60 wide and 14.4 tall.
            Orientation orientation = this._orientation();
            if (orientation == Orientation.Vertical)
            {
                this._colorBlockWidth = lineHeight * 1.2;
                this._colorBlockHeight = lineHeight * 5;

                return new _RectangleViewMetricsResult(new Size(this._colorBlockWidth, this._colorBlockHeight));
            }
            else
            {
                this._colorBlockWidth = lineHeight * 1.2;
                this._colorBlockHeight = lineHeight * 5;

                return new _RectangleViewMetricsResult(new Size(this._colorBlockHeight, this._colorBlockWidth));
            }
        }

        private IStyle _textStyle()
        {
            // Text style options are applied in sequence: global configuration, plot area, global
            // legend, plot area legend, and finally this legend's own option.
            IStyle style = _StyleUtility._buildStyle();
            _OptionUtility._applyTextStyleOption(style, this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._legendView()._option.textStyle);
            return style;
        }

        /// <summary>
        /// 布局图例内容。
        /// </summary>
        /// <param name="render">render</param>
        /// <param name="rectangle">需要布局的空间。</param>
        /// <param name="context">渲染上下文。</param>
        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Uses the sizes stored by _measure, so measuring must come first. Width and height
            // are swapped in the horizontal case so the long side runs along the orientation.
            IPoint center = rectangle.center;
            if (this._orientation() == Orientation.Vertical)
            {
                this._bounds = new Rect(center.x - this._colorBlockWidth / 2, center.y - this._colorBlockHeight / 2, this._colorBlockWidth, this._colorBlockHeight);
            }
            else
            {
                this._bounds = new Rect(center.x - this._colorBlockHeight / 2, center.y - this._colorBlockWidth / 2, this._colorBlockHeight, this._colorBlockWidth);
            }
        }

        /// <summary>
        /// 渲染图例内容。
        /// </summary>
        /// <param name="render">render</param>
        /// <param name="rectangle">需要渲染空间。</param>
        /// <param name="context">渲染上下文。</param>
        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The outline uses the plain icon color, while the fill may be a gradient built from
            // that color.
            render.beginTransform();
            IStyle style = _StyleUtility._buildStyle();
            IColor iconColor = this._iconColor();
            style.stroke = iconColor;
            style.fill = this._iconColorOrGradientColor(iconColor);
            _StyleUtility._applyStyle(render, style);
            render.drawRect(this._bounds.left, this._bounds.top, this._bounds.width, this._bounds.height, null, null);
            render.restoreTransform();
        }

        private IColor _iconColor()
        {
            // When the lightness legend view has no configured icon color, this falls back to the
            // default style color.
            if (this._lightnessLegendView()._iconColor() != null)
            {
                IColor color = this._lightnessLegendView()._iconColor();
                if (color != null)
                {
                    return color;
                }
            }
            return _CssColor._defaultStyleColor();
        }

        private IColor _iconColorOrGradientColor(IColor iconColor)
        {
            _LightnessLegendDataModel lightnessLegendDataModel = this._lightnessLegendView()._data() as _LightnessLegendDataModel;
            // Only CSS colors get a lightness gradient from the data model's minimum to maximum
            // lightness. Any other color is used as a flat fill.
            if (iconColor is ICssColor)
            {
                return _ColorUtility._buildLinearGradientColorByLightnessRange(iconColor as ICssColor, lightnessLegendDataModel._minLightness, lightnessLegendDataModel._maxLightness, this._orientation());
            }
            return iconColor;
        }
    }




    /// <summary>
    /// 亮度图例。
    /// </summary>
    public class _LightnessLegendView : _LegendView
    {
        private readonly _LightnessLegendDataModel _dataModel;

        /// <summary>
        /// 创建亮度图例视图。
        /// </summary>
        /// <param name="plotAreaView">图表空间视图。</param>
        /// <param name="data">亮度图例数据。</param>
        public _LightnessLegendView(IPlotAreaView plotAreaView, _LightnessLegendDataModel data)
            : base(plotAreaView, data, data._option, data._kind())
        {
            // Kept as the concrete model. _data() returns it, and the content view casts it back
            // to read the lightness range.
            this._dataModel = data;
        }

        /// <summary>
        /// 获取图例标题。
        /// </summary>
        /// <returns>图例标题。</returns>
        public override string _title()
        {
            // A title option that converts to a non-null string wins. Otherwise the title comes
            // from the data model's label builder.
            string title = null;
            if (this._option != null)
            {
                title = _AnyTypeUtility._toStringOrNull(this._option.title);
            }
            if (title != null)
            {
                return title;
            }
            return this._data()._labelBuilder._build();
        }

        /// <summary>
        /// 获得亮度图例空间的数据。
        /// </summary>
        /// <returns>亮度图例的数据。</returns>
        public ILegendDataModel _data()
        {
            return this._dataModel;
        }

        /// <summary>
        /// 获取图例颜色。
        /// </summary>
        /// <returns>图例颜色。</returns>
        public IColor _iconColor()
        {
            // Searched from the most specific setting outward: this legend's option, then the plot
            // area legend option, then the global configuration legend option. Returns null when
            // none is set, and the content view then uses a default color.
            IColorOption iconColor = this._option.style.iconColor;
            if (iconColor != null)
            {
                return _OptionUtility._colorFromOption(iconColor);
            }
            IColorOption plotAreaLegend = this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.style.iconColor;
            if (plotAreaLegend != null)
            {
                return _OptionUtility._colorFromOption(plotAreaLegend);
            }
            IColorOption dvConfigLegend = this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.style.iconColor;
            if (dvConfigLegend != null)
            {
                return _OptionUtility._colorFromOption(dvConfigLegend);
            }
            return null;
        }


        /// <summary>
        /// 创建亮度图例内容视图。
        /// </summary>
        /// <returns>亮度图例内容视图</returns>
        protected override ILegendContentView _createContentView()
        {
            return new _LightnessLegendContentView(this);
        }

        /// <summary>
        /// 渲染图例内容。
        /// </summary>
        /// <param name="render">IRender</param>
        /// <param name="context">渲染上下文。</param>
        protected override void _renderLegendContent(IRender render, IRenderContext context)
        {
            // Drawing is handed to the content view, which draws the rectangle placed during
            // layout.
            this._contentView()._render(render, context);
        }
    }
}
