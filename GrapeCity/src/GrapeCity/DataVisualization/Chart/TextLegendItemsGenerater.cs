/*
 * Builds the legend entry for a text annotation from its text overlay option. The symbol is drawn
 * in the option's text colour, and no entry is produced when the label is null or empty.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    public class TextLegendItemsGenerater:IAnnotationLegendItemsGenerater {

        private readonly string _label;
        private readonly string _textColor;

        public TextLegendItemsGenerater(GrapeCity.DataVisualization.Options.ITextOverlayOption option) {
            this._label = option.label;
            // Falls back to black when there is no text style or when its colour is null or empty,
            // so a style with colour "" gives black.
            this._textColor = (option.textStyle != null && option.textStyle.color != null && option.textStyle.color != "") ? option.textStyle.color : "black";
        }

        public List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend) {
            switch (this._label) {
            case "":
            case null:
                break;
            case var @case:
                {
                    var symbol = new _OverlayTextSymbol(new _CssColor(this._textColor));
                    var stringFormat = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, legend._definition._plotDefinition._pluginCollection);
                    return new List<_ItemizedLegendItemDataModel>() {
                        new _OverlayGeneralLegendItem(legend, symbol, this._label, stringFormat)
                    };
                }
            }

            // Reached for a null or empty label, so an unlabelled text annotation adds nothing to
            // the legend.
            return new List<_ItemizedLegendItemDataModel>();
        }
    }
}
