/*
 * Holds the full set of encodings for a Sankey chart. The base class keeps the category encoding,
 * the legend-typed color, shape, size, background color and lightness encodings, and the text and
 * tooltip lists. This class keeps the detail and value lists. The generic arguments fix the
 * category encoding to the Sankey form, so _getSankeyCategoryEncodingDefinition returns it already
 * typed.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyEncodingsDefinition : _EncodingsDefinition<ISankeyCategoryEncodingDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition>, ISankeyEncodingsDefinition
    {
        public _SankeyEncodingsDefinition(
            ISankeyCategoryEncodingDefinition? categoryEncodingdefinition,
            List<IDetailEncodingDefinition>? detailEncodingDefinitions,
            List<IValueEncodingDefinition>? valueEncodingDefinitions,
            ILegendDefinition? colorEncodingDefinition,
            ILegendDefinition? shapeEncodingDefinition,
            ILegendDefinition? sizeEncodingDefinition,
            ILegendDefinition? backgroundColorEncodingDefinition,
            ILegendDefinition? lightnessEncodingDefinition,
            List<IContentEncodingDefinition>? textEncodingDefinitions,
            List<IContentEncodingDefinition>? tooltipEncodingDefinitions
            ) : base(categoryEncodingdefinition, colorEncodingDefinition, shapeEncodingDefinition, sizeEncodingDefinition, backgroundColorEncodingDefinition, lightnessEncodingDefinition, textEncodingDefinitions, tooltipEncodingDefinitions)
        {
            // The detail and value lists are not passed to the base constructor; they are stored
            // here as given, null included.
            _detailEncodingDefinitions = detailEncodingDefinitions;
            _valueEncodingDefinitions = valueEncodingDefinitions;
        }

        public ISankeyCategoryEncodingDefinition? _getSankeyCategoryEncodingDefinition()
        {
            return _categoryEncodingDefinition;
        }

        public List<IDetailEncodingDefinition>? _detailEncodingDefinitions { get; private set; }

        public List<IValueEncodingDefinition>? _valueEncodingDefinitions { get; private set; }
    }
}
