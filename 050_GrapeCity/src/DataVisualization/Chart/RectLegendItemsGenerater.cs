/*
 * Creates the legend entry used for rectangle, needle and path annotations. The result is one
 * general overlay item whose rectangle symbol carries the annotation's stroke width, dash pattern,
 * stroke and fill, with default string formatting resolved through the plot's plugin collection.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class RectLegendItemsGenerater:IAnnotationLegendItemsGenerater
    {
        private readonly string _label;
        private readonly IStyle _annotationStyle;

        public RectLegendItemsGenerater(string label,IStyle annotationStyle)
        {
            _label = label;
            _annotationStyle = annotationStyle;
        }
        /// <summary>
        /// No label check is made here, so an item is produced even when the label is null or
        /// empty, unlike the line and text generators.
        /// </summary>
        public List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend)
        {
            var annotationStyle = _annotationStyle;
            var symbol = new _OverlayRectSymbol(annotationStyle.strokeWidth, annotationStyle.strokeDasharray,
                annotationStyle.stroke, annotationStyle.fill);
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null,
                legend._definition._plotDefinition._pluginCollection);
            return new List<_ItemizedLegendItemDataModel> { new _OverlayGeneralLegendItem(legend, symbol, _label, stringFormatting) };
        }
    }
}
