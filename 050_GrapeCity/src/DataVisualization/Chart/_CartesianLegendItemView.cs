/*
 * Sizes a cartesian legend item's symbol. It tries four sources in turn: an explicit size, a
 * related series style, an explicit size for text plots, and finally the label height.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLegendItemView : _LegendItemView
    {
        public _CartesianLegendItemView(IItemizedLegendContentView ownerView, IItemizedLegendItemDataModel data) : base(ownerView, data)
        {
        }

        protected override ISize _calculateSymbolSize(IRender render, ISize labelSize)
        {
            double defaultSymbolSize = 16;

            var symbolSize = _data._size;
            if (symbolSize != null && _data._getSymbol()._showSymbol())
            {
                return _data._getSymbol()._measureSymbolSize(render, symbolSize.Value);
            }

            // Reached when no size is set or the symbol is hidden. A series style with its own
            // symbolSize is measured with 1.
            if (_data._getSymbol()._showSymbol())
            {
                var seriesStyle = _LegendUtility._getRelativedSeriesViewStyle(_data._getSymbol());
                if (seriesStyle != null && seriesStyle.symbolSize != null)
                {
                    return _data._getSymbol()._measureSymbolSize(render, 1);
                }
            }

            // Reaching here with a size means the symbol is hidden. Only text cartesian plots
            // still use that size.
            symbolSize = _data._size;
            if (symbolSize != null &&
                (_legendView()._data()._getDefinition()._plotDefinition is _TextCartesianPlotDefinition))
            {
                return _data._getSymbol()._measureSymbolSize(render, symbolSize.Value);
            }

            if (labelSize.height > 0)
            {
                // For a label 20 high the symbol is 14 high, and Math.b receives 28 and 16 for its
                // width.
                var size = labelSize.height * 0.7;
                return new Size(Math.b(2 * size, defaultSymbolSize), size);
            }
            else
            {
                // An empty label gives a 16 by 16 symbol.
                return new Size(defaultSymbolSize, defaultSymbolSize);
            }
        }
    }
}
