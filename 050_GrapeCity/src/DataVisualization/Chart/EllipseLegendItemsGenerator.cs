/*
 * Builds the single legend entry for an ellipse annotation. The stored label and style become an
 * ellipse symbol, paired with the default string formatting resolved against the plot's plugin
 * collection, and wrapped in one general overlay legend item.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class EllipseLegendItemsGenerator : IAnnotationLegendItemsGenerater
    {
        private readonly string _label;
        private readonly IStyle _annotationStyle;

        public EllipseLegendItemsGenerator(string label,IStyle annotationStyle)
        {
            _label = label;
            _annotationStyle = annotationStyle;
        }
        public List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend)
        {
            var annotationStyle = _annotationStyle;
            // The style's stroke width, dash pattern, stroke and fill all go to the symbol, which
            // renders from them later.
            var symbol = new _OverlayEllipseSymbol(annotationStyle.strokeWidth, annotationStyle.strokeDasharray,
                annotationStyle.stroke, annotationStyle.fill);
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null,
                legend._definition._plotDefinition._pluginCollection);
            return new List<_ItemizedLegendItemDataModel> { new _OverlayGeneralLegendItem(legend, symbol, _label, stringFormatting) };
        }
    }
}
