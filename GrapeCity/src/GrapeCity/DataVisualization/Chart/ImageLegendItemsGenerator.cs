/*
 * Produces a single legend entry for an image annotation from an image symbol that takes no style,
 * the label given at construction, and the default string formatter built from the plot's plugin
 * collection.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class ImageLegendItemsGenerator:IAnnotationLegendItemsGenerater {

        private readonly string _label;

        public ImageLegendItemsGenerator(string label) {
            this._label = label;
        }

        public System.Collections.Generic.List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend) {
            var symbol = new _OverlayImageSymbol();
            var stringFormat = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, legend._definition._plotDefinition._pluginCollection);
            // The list always holds one item, even when the label is null or empty.
            return new System.Collections.Generic.List<_ItemizedLegendItemDataModel>() {
                new _OverlayGeneralLegendItem(legend, symbol, this._label, stringFormat)
            };
        }
    }
}
