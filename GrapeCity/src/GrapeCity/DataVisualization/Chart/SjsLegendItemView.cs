/*
 * Builds a legend item whose spacing comes from the owning SjsItemizedLegendView and whose symbol
 * size comes from the item's own size, the legend's symbolSize option or the label font, in that
 * order. Both methods cast the owning legend view to SjsItemizedLegendView.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class SjsLegendItemView : _LegendItemView
    {
        public SjsLegendItemView(IItemizedLegendContentView ownerView, _ItemizedLegendItemDataModel data) : base(ownerView, data)
        {
        }

        protected override double _itemSpace()
        {

            return ((SjsItemizedLegendView)this._legendView())._itemSpace();

        }

        protected override ISize _calculateSymbolSize(IRender render, ISize labelSize)
        {
            // The label style is applied inside a transform only to read the font size, then
            // restored; a font size that does not parse as a number falls back to 12.
            render.beginTransform();
            this._applyLegendItemLabelStyle(render);
            var value = Functions.parseFloat(render.fontSize);
            if (Functions.isNaN(value))
            {
                value = 12;
            }
            render.restoreTransform();

            var symbol = this._data._getSymbol();
            var bdch = this._data._size;
            // An explicit item size takes priority, but only when the symbol is shown.
            if (bdch != null && symbol._showSymbol())
            {
                return symbol._measureSymbolSize(render, (double)bdch);
            }

            var symbolSize = ((SjsItemizedLegendView)this._legendView())._sjsOption().symbolSize;
            // By default the symbol is 28 wide and half the font size high; a configured width is
            // raised to at least the height.
            double width = 28;
            var height = value * 0.5;
            if (symbolSize != null)
            {
                var bdcl = symbolSize.height;
                if (bdcl != null)
                {
                    height = bdcl ?? 0;
                }
                var c = symbolSize.width;
                if (c != null)
                {
                    width = Math.Max(c ?? 0, height);
                }
            }

            // Line-style symbols keep the wide shape, while other symbols become a square with
            // sides equal to the height, for example 6 by 6 for a 12-unit font.
            if (symbol is _CartesianLineLegendSymbolView || symbol is _LineLegendSymbolView || symbol is _OverlayLineSymbol)
            {
                return new Size(width, height);
            }

            return new Size(height, height);
        }
    }

}
