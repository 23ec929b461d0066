/*
 * Legend symbol for line series: a horizontal stroke through the vertical middle of the rectangle,
 * with the inherited scatter point symbol optionally drawn over it. Whether that symbol appears
 * depends on the related series style's symbols setting when _applyOther found one, and otherwise
 * on the constructor flag. Gradient strokes are drawn as a filled band the width of the stroke
 * instead of a line.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLineLegendSymbolView : _CartesianScatterLegendSymbolView
    {
        public _CartesianLineLegendSymbolView(bool showSymbol) : base(_CartesianLineLegendSymbolStyleBuilder._cartesianLineLegendSymbolStyleBuilder())
        {
            this.showSymbol = showSymbol;
            return;
        }

        public override bool _showSymbol()
        {
            // A value set by _applyOther takes priority over the constructor flag, and null falls
            // back to it.
            return this._showSymbolResult ?? this.showSymbol;
        }

        protected override void _applyOther()
        {
            ISeriesStyleOption seriesStyle = null;
            // Cleared on every apply so that a Size legend or a missing series style never keeps a
            // value from an earlier apply.
            this._showSymbolResult = null;
            if (_LegendUtility._isType(this._legendItemView()._data._legend, LegendType.Size))
            {
            }
            else
            {
                seriesStyle = _LegendUtility._getRelativedSeriesViewStyle(this);
                if (seriesStyle != null)
                {
                    _DataPointStyleOptionExtension._mergeDataPointStyleOption(this._getDataPointStyleOption(), seriesStyle);
                    this._showSymbolResult = seriesStyle.symbols;
                }
            }
            return;
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            // The cast relies on the line style builder passed in the constructor. The width of 1
            // is set before the style is applied, so the style can replace it.
            var lineStyle = (this._styleBuilder as ICartesianLineLegendSymbolStyleBuilder)._buildLegendSymbolLineStyle(this, context);
            render.strokeWidth = 1;
            _StyleUtility._applyStyle(render, lineStyle);
            var stroke = render.stroke;
            if (stroke is _LinearGradientColor)
            {
                this.renderGradientLine(render, rectangle.left, rectangle.top + rectangle.height / 2, rectangle.width);
            }
            else if (stroke is _RadialGradientColor)
            {
                this.renderGradientLine(render, rectangle.left, rectangle.top + rectangle.height / 2, rectangle.width);
            }
            else
            {
                render.drawLine(rectangle.left, rectangle.top + rectangle.height / 2, rectangle.right, rectangle.top + rectangle.height / 2, null, null);
            }
            render.restoreTransform();
            // The symbol is drawn after the line so that it sits on top of it.
            if (this._showSymbol())
            {
                base.render(render, rectangle, context);
            }
            return;
        }

        private void renderGradientLine(IRender render, double left, double centerY, double width)
        {
            // Uses the width left by the applied line style. With width 3 and centerY 10, the band
            // spans y 8.5 to 11.5. Nothing is drawn when the width is unset or not positive.
            double? lineWidth = render.strokeWidth;
            if (lineWidth.HasValue && lineWidth.Value > 0)
            {
                render.beginTransform();
                render.fill = render.stroke;
                render.strokeWidth = 0;
                render.drawRect(left, centerY - lineWidth.Value / 2, width, lineWidth.Value, null, null);
                render.restoreTransform();
            }
            return;
        }

        private readonly bool showSymbol;
        private bool? _showSymbolResult;
    }
}
