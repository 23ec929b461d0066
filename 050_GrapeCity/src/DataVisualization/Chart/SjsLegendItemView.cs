/*
 * Measures legend items for the itemized legend above, taking item spacing and option-driven
 * symbol sizes from it. The owning legend view must be an SjsItemizedLegendView, since both
 * members cast to it.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class SjsLegendItemView : _LegendItemView
    {
        public SjsLegendItemView(IItemizedLegendContentView ownerView, _ItemizedLegendItemDataModel data)
            : base(ownerView, data)
        {
        }

        ///<inheritdoc />
        override protected double _itemSpace()
        {
            return ((_legendView() as SjsItemizedLegendView))._itemSpace();
        }

        ///<inheritdoc />
        override protected ISize _calculateSymbolSize(IRender render, ISize labelSize)
        {
            // The label style is applied inside a begin/restore transform pair only to read the
            // font size. A non-numeric size falls back to 12.
            render.beginTransform();
            this._applyLegendItemLabelStyle(render);
            var fontSize = Functions.parseFloat(render.fontSize);
            if (Functions.isNaN(fontSize))
            {
                fontSize = 12;
            }
            render.restoreTransform();

            var symbol = _data._getSymbol();
            // An item with an explicit size and a visible symbol lets the symbol measure itself,
            // skipping the defaults below.
            if (_data._size != null && symbol._showSymbol())
            {
                return symbol._measureSymbolSize(render, _data._size.Value);
            }

            var symbolSize = ((_legendView() as SjsItemizedLegendView))._sjsOption().symbolSize;
            double width = 28;
            // Default height is half the font size (12 gives 6) and default width is 28. The
            // symbolSize options override the height, and the width becomes Math.b of the width
            // option and the height.
            double height = fontSize * 0.5;
            if (symbolSize != null)
            {
                if (symbolSize.height != null)
                {
                    height = symbolSize.height.Value;
                }
                if (symbolSize.width != null)
                {
                    width = Math.b(symbolSize.width.Value, height);
                }
            }

            // Line-type symbols keep the width-by-height box, and all other symbols get a
            // height-by-height square.
            if (symbol is _CartesianLineLegendSymbolView || symbol is _LineLegendSymbolView || symbol is _OverlayLineSymbol)
            {
                return new Size(width, height);
            }
            return new Size(height, height);
        }
    }
}
