/*
 * Produces the legend entry for an image annotation: one general overlay legend item holding the
 * label, an image symbol built with no style values, and the default string formatting looked up
 * through the plot's plugin collection.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class ImageLegendItemsGenerator : IAnnotationLegendItemsGenerater
    {
        private readonly string _label;

        public ImageLegendItemsGenerator(string label)
        {
            _label = label;
        }

        public List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend)
        {
            var symbol = new _OverlayImageSymbol();
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null,
                legend._definition._plotDefinition._pluginCollection);
            return new List<_ItemizedLegendItemDataModel> { new _OverlayGeneralLegendItem(legend, symbol, _label, stringFormatting) };
        }
    }
}
