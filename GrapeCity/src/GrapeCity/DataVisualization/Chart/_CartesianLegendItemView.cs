/*
 * Sizes the symbol drawn beside each Cartesian legend item, trying an explicit item size first,
 * then the related series style, text plots, the label height, and finally a fixed square.
 */
using System;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLegendItemView : _LegendItemView
    {
        public _CartesianLegendItemView(IItemizedLegendContentView ownerView, IItemizedLegendItemDataModel data) : base(ownerView, data)
        {
        }

        protected override ISize _calculateSymbolSize(IRender render, ISize labelSize)
        {
            var defaultSize = 16d;
            var symbolSize = _data._size;
            // An explicit size is used only when the symbol is shown; a hidden symbol with a size
            // falls through to the text-plot check below.
            if (symbolSize != null && _data._getSymbol()._showSymbol())
            {
                return _data._getSymbol()._measureSymbolSize(render, symbolSize.Value);
            }

            if (_data._getSymbol()._showSymbol())
            {
                var seriesStyle = _LegendUtility._getRelativedSeriesViewStyle(_data._getSymbol());
                if (seriesStyle != null && seriesStyle.symbolSize != null)
                {
                    // When the series style defines a symbol size, 1 is passed as the value rather
                    // than any size from the item.
                    return _data._getSymbol()._measureSymbolSize(render, 1);
                }
            }

            symbolSize = _data._size;
            // Reached with a non-null size only when the symbol is hidden, so text plots still get
            // a sized symbol.
            if (symbolSize != null && _legendView()._data()._getDefinition()._plotDefinition is _TextCartesianPlotDefinition)
            {
                return _data._getSymbol()._measureSymbolSize(render, symbolSize.Value);
            }

            if (labelSize.height > 0)
            {
                // For example, a 20-high label gives a 28 by 14 symbol, while a 10-high label
                // gives 16 by 7, because the width never drops below 16.
                var height = labelSize.height * 0.7;
                return new Size(TypeScript.Math.Max(2 * height, 16d), height);
            }

            return new Size(defaultSize, defaultSize);
        }  
    }
}
