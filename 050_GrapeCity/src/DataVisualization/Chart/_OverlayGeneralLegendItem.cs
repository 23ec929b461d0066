/*
 * Pairs a label and string formatting with a given symbol, handing the first two to the base
 * legend item model and attaching the symbol afterwards.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayGeneralLegendItem : _ItemizedLegendItemDataModel
    {
        public _OverlayGeneralLegendItem(_ItemizedLegendDataModel legend, ILegendSymbolView symbol, string label,
            IStringFormatting stringFormatting) : base(legend, label, stringFormatting)
        {
            _setSymbol(symbol);
        }
    }
}
