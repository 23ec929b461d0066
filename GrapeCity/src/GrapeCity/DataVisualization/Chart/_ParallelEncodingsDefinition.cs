/*
 * Holds the finished encodings of a parallel plot. The category, legend and content encodings go
 * to the base class. The detail and value encodings, which the base constructor does not take, are
 * kept here as arrays.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelEncodingsDefinition : _EncodingsDefinition<IParallelCategoryEncodingDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition>, IParallelEncodingsDefinition
    {
        /// <summary>
        /// Every legend parameter has the type ILegendDefinition, so the compiler cannot catch two
        /// of them being swapped. Callers must pass them in the listed order.
        /// </summary>
        public _ParallelEncodingsDefinition(
            IParallelCategoryEncodingDefinition categoryEncodingdefinition,
            List<IDetailEncodingDefinition> detailEncodingDefinitions,
            List<IValueEncodingDefinition> valueEncodingDefinitions,
            ILegendDefinition colorEncodingDefinition,
            ILegendDefinition shapeEncodingDefinition,
            ILegendDefinition sizeEncodingDefinition,
            ILegendDefinition backgroundColorEncodingDefinition,
            ILegendDefinition lightnessEncodingDefinition,
            List<IContentEncodingDefinition> textEncodingDefinitions,
            List<IContentEncodingDefinition> tooltipEncodingDefinitions
        ) : base(
                categoryEncodingdefinition,
                colorEncodingDefinition,
                shapeEncodingDefinition,
                sizeEncodingDefinition,
                backgroundColorEncodingDefinition,
                lightnessEncodingDefinition,
                textEncodingDefinitions,
                tooltipEncodingDefinitions
            )
        {
            _detailEncodingDefinitions = detailEncodingDefinitions.toArray();
            // The value list that the builder passes here is always a new list holding zero or one
            // entry.
            _valueEncodingDefinitions = valueEncodingDefinitions.toArray();
        }

        public IDetailEncodingDefinition[] _detailEncodingDefinitions { get; private set; }
        public IValueEncodingDefinition[] _valueEncodingDefinitions { get; private set; }
    }
}
