/*
 * Makes the legend entry for a line annotation, reading the label and the style reference from the
 * overlay view in the constructor. Generation yields an empty list when there is no label, and
 * otherwise one item with a line symbol and default string formatting from the plot's plugins.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class LineLegendItemsGenerater : IAnnotationLegendItemsGenerater
    {
        private readonly string _label;
        private readonly IStyle _annotationStyle;
        public LineLegendItemsGenerater(IAnnotationOverlayView overlay)
        {
            _label = overlay._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().label;
            _annotationStyle = overlay._annotationStyle();
        }
        public List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend)
        {
            return _generate0(legend);
        }

        List<_ItemizedLegendItemDataModel> _generate0(_ItemizedLegendDataModel legend)
        {
            // A null or empty label means the line gets no legend entry at all; the result is then
            // an empty list, not null.
            if (_label == null || _label == "")
            {
                return new List<_ItemizedLegendItemDataModel>();
            }

            var annotationStyle = _annotationStyle;
            // Unlike the rectangle and ellipse symbols, the line symbol is given no fill, only
            // stroke width, dash pattern and stroke.
            var symbol = new _OverlayLineSymbol(annotationStyle.strokeWidth, annotationStyle.strokeDasharray,
                annotationStyle.stroke);
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null,
                legend._definition._plotDefinition._pluginCollection);
            return new List<_ItemizedLegendItemDataModel> { new _OverlayGeneralLegendItem(legend, symbol, _label, stringFormatting) };
        }
    }
}
