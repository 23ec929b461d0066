/*
 * Builds the legend entry for an ellipse annotation: each _generate call creates a new ellipse
 * symbol from the stored stroke width, dash pattern, stroke and fill, gets a default string
 * formatter from the plot's plugin collection, and returns a one-item list that pairs them with
 * the label.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class EllipseLegendItemsGenerator:IAnnotationLegendItemsGenerater {

        private readonly string _label;
        private readonly IStyle _annotationStyle;

        public EllipseLegendItemsGenerator(string label, IStyle annotationStyle) {
            this._label = label;
            this._annotationStyle = annotationStyle;
        }

        public System.Collections.Generic.List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend) {
            var symbol = new _OverlayEllipseSymbol(this._annotationStyle.strokeWidth, this._annotationStyle.strokeDasharray, this._annotationStyle.stroke, this._annotationStyle.fill);
            var stringFormat = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, legend._definition._plotDefinition._pluginCollection);
            // No check is made on the label here, so a null or empty label still yields one entry.
            return new System.Collections.Generic.List<_ItemizedLegendItemDataModel>() {
                new _OverlayGeneralLegendItem(legend, symbol, this._label, stringFormat)
            };
        }
    }
}
