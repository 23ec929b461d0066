/*
 * Builds the legend entry that the builder uses for rectangle, needle and path annotations: a
 * rectangle symbol with the annotation's stroke width, dash pattern, stroke and fill, plus the
 * label and a default formatter from the plot's plugin collection.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class RectLegendItemsGenerater:IAnnotationLegendItemsGenerater {

        private readonly string _label;
        private readonly IStyle _annotationStyle;

        public RectLegendItemsGenerater(string label, IStyle annotationStyle) {
            this._label = label;
            this._annotationStyle = annotationStyle;
        }

        public System.Collections.Generic.List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend) {
            var symbol = new _OverlayRectSymbol(this._annotationStyle.strokeWidth, this._annotationStyle.strokeDasharray, this._annotationStyle.stroke, this._annotationStyle.fill);
            var stringFormat = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, legend._definition._plotDefinition._pluginCollection);
            // One entry is returned whatever the label is, including null or empty.
            return new System.Collections.Generic.List<_ItemizedLegendItemDataModel>() {
                new _OverlayGeneralLegendItem(legend, symbol, this._label, stringFormat)
            };
        }
    }
}
