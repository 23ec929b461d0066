/*
 * Legend entry data model that attaches the given symbol right after the base constructor stores
 * the legend, label and formatter.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class _OverlayGeneralLegendItem:_ItemizedLegendItemDataModel {

        public _OverlayGeneralLegendItem(_ItemizedLegendDataModel legend, ILegendSymbolView symbol, string label, IStringFormatting stringFormatting)
            : base(legend, label, stringFormatting) {
            this._setSymbol(symbol);
        }
    }
}
