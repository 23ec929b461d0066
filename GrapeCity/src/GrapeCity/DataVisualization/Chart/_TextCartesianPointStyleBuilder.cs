/*
 * Builds drawing styles for text cartesian points by layering text settings onto the cartesian
 * base style. Selected and unselected styles first take the base result. They then apply the
 * global configuration's text style, then the plot configuration's text style. Color handling
 * keeps the base behaviour and also copies the color into the text fill when the plot shows no
 * symbol. Data point styling adds the data label text style, the point's own text style and a
 * size-driven font size. Every entry point first casts the view through _toPointView, which throws
 * for views lacking the text point interface.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCartesianPointStyleBuilder<TPointView> : _CartesianPointStyleBuilder<TPointView> where TPointView : ITextCartesianPointView
    {
        public override IStyle _buildSelectedPointStyle(IPointView pointView, GrapeCity.DataVisualization.Options.ISelectionStyleOption apiSelectedStyle)
        {
            var cartesianPointView = _toPointView(pointView);
            var style = base._buildSelectedPointStyle(cartesianPointView, apiSelectedStyle);

            // The plot-level option is applied after the global one, so the same order is kept for
            // unselected styles below.
            _OptionUtility._applyTextStyleOption(style, cartesianPointView._getPlotView()._getDefinition()._dvConfigOption.selectedTextStyle);
            _OptionUtility._applyTextStyleOption(style, cartesianPointView._getPlotView()._getDefinition()._plotConfigOption.selectedTextStyle);

            return style;
        }

        public override IStyle _buildUnselectedPointStyle(IPointView pointView)
        {
            var cartesianPointView = _toPointView(pointView);
            var style = base._buildUnselectedPointStyle(cartesianPointView);

            _OptionUtility._applyTextStyleOption(style, cartesianPointView._getPlotView()._getDefinition()._dvConfigOption.unselectedTextStyle);
            _OptionUtility._applyTextStyleOption(style, cartesianPointView._getPlotView()._getDefinition()._plotConfigOption.unselectedTextStyle);

            return style;
        }

        protected override TPointView _toPointView(IPointView pointView)
        {
            if (pointView is ITextCartesianPointView)
            {
                return (TPointView)pointView;
            }
            throw new RuntimeError(ErrorCode.Unknown);
        }

        protected override void _applyColor(IStyle style, IColor color, TPointView pointView)
        {
            base._applyColor(style, color, pointView);

            // When the plot draws symbols, the color stays with the base handling and textFill is
            // left untouched.
            if ((pointView._getPlotView() as ITextCartesianPlotView).showSymbol())
            {
                return;
            }

            if (color is _CssColor)
            {
                style.textFill = (color as _CssColor).color;
            }
            else if (color is _LinearGradientColor)
            {
                // A gradient with no stops leaves textFill unchanged; otherwise its first stop
                // becomes a solid text color.
                if ((color as _LinearGradientColor).colorStops.Count > 0)
                {
                    style.textFill = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get((color as _LinearGradientColor).colorStops, 0).color;
                }
            }
            else if (color is _RadialGradientColor && (color as _RadialGradientColor).colorStops.Count > 0)
            {
                // Radial gradients follow the same first-stop rule, with the empty check folded
                // into the condition.
                style.textFill = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get((color as _RadialGradientColor).colorStops, 0).color;
            }
        }

        protected override void _applyDataPointStyle(IStyle style, TPointView pointView)
        {
            base._applyDataPointStyle(style, pointView);

            //datapoint textstyle
            _OptionUtility._applyTextStyleOption(style, pointView._getPlotView()._dataPointDataLabelOption().textStyle);
            // The point's own text style is applied after the plot's data label text style.
            _OptionUtility._applyTextStyleOption(style, pointView.text.textStyle);


            //datapoint size
            var size = pointView.size;
            // A null size keeps whatever font size the text style options produced.
            if (size != null)
            {
                style.fontSize = this._defaultFontSize(style, size.Value);
            }
        }

        private string _defaultFontSize(IStyle style, double size)
        {
            double parsedFontSize;
            // The current font size, possibly set by the text style options above, is the base
            // that size enlarges.
            if (style.fontSize != null)
            {
                parsedFontSize = Functions.parseFloat(style.fontSize);
            }
            else
            {
                // With no font size set, 14 is the base: size 2 gives 14 + 2*2 = 18, returned as
                // "18".
                parsedFontSize = 14;
            }
            // Each size unit adds two to the font size: base "12" and size 3 give 12 + 6 = 18.
            return (parsedFontSize + size * 2).toString();
        }
    }
}
