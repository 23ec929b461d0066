/*
 * Builds the legend entry for a line annotation, reading the label and the style straight from the
 * overlay view when it is constructed. Generation returns an empty list when the label is null or
 * empty; otherwise it returns one entry whose line symbol carries stroke width, dash pattern and
 * stroke colour but no fill.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class LineLegendItemsGenerater:IAnnotationLegendItemsGenerater {

        private readonly string _label;
        private readonly IStyle _annotationStyle;

        public LineLegendItemsGenerater(IAnnotationOverlayView overlay) {
            this._label = overlay._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().label;
            this._annotationStyle = overlay._annotationStyle();
        }

        public System.Collections.Generic.List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend) {
            switch (this._label) {
            case "":
            case null:
                break;
            // The var pattern matches every remaining value, so any non-empty label reaches this
            // branch.
            case var @case:
                {
                    var symbol = new _OverlayLineSymbol(this._annotationStyle.strokeWidth, this._annotationStyle.strokeDasharray, this._annotationStyle.stroke);
                    var stringFormat = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, legend._definition._plotDefinition._pluginCollection);
                    return new System.Collections.Generic.List<_ItemizedLegendItemDataModel>() {
                        new _OverlayGeneralLegendItem(legend, symbol, this._label, stringFormat)};
                }
            }
            // Reached only through the break above.
            return new System.Collections.Generic.List<_ItemizedLegendItemDataModel>();
        }
    }
}
