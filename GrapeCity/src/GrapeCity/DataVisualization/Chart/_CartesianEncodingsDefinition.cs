/*
 * Holds the encoding definitions of a Cartesian chart. It fixes the generic base to a Cartesian
 * category type and plain legend definitions, and adds lists of detail and value encodings. The
 * static empty instance has no category or legend encodings and empty lists.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _CartesianEncodingsDefinition : _EncodingsDefinition<ICartesianCategoryEncodingDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition>, ICartesianEncodingsDefinition
    {
        /// <summary>
        /// Category and all five legend slots are null here, while the four lists are real empty
        /// lists. Each list is one instance shared by every user of this field, so anything added
        /// to it is seen everywhere.
        /// </summary>
        public readonly static _CartesianEncodingsDefinition _emptyEncodingsDefinition = new _CartesianEncodingsDefinition(null, new List<IDetailEncodingDefinition>(), new List<IValueEncodingDefinition>(), null, null, null, null, null, new List<IContentEncodingDefinition>(), new List<IContentEncodingDefinition>());

        /// <summary>
        /// Everything except the detail and value lists goes to the base constructor. The two lists
        /// are stored by reference, without null checks or copying.
        /// </summary>
        public _CartesianEncodingsDefinition(ICartesianCategoryEncodingDefinition categoryEncodingdefinition, List<IDetailEncodingDefinition> detailEncodingDefinitions, List<IValueEncodingDefinition> valueEncodingDefinitions, ILegendDefinition colorEncodingDefinition, ILegendDefinition shapeEncodingDefinition, ILegendDefinition sizeEncodingDefinition, ILegendDefinition backgroundColorEncodingDefinition, ILegendDefinition lightnessEncodingDefinition, List<IContentEncodingDefinition> textEncodingDefinitions, List<IContentEncodingDefinition> tooltipEncodingDefinitions)
               : base(categoryEncodingdefinition, colorEncodingDefinition, shapeEncodingDefinition, sizeEncodingDefinition, backgroundColorEncodingDefinition, lightnessEncodingDefinition, textEncodingDefinitions, tooltipEncodingDefinitions)
        {
            _detailEncodingDefinitions = detailEncodingDefinitions;
            _valueEncodingDefinitions = valueEncodingDefinitions;
        }

        /// <summary>
        /// Returns the same object as the base `_getCategoryEncodingDefinition`, but typed as
        /// Cartesian with no cast, because the generic parameter was fixed to
        /// `ICartesianCategoryEncodingDefinition`.
        /// </summary>
        public ICartesianCategoryEncodingDefinition _getCartesianCategoryEncodingDefinition()
        {
            return _categoryEncodingDefinition;
        }

        /// <summary>
        /// The private setter means only the constructor assigns this list, though its contents
        /// stay mutable.
        /// </summary>
        public List<IDetailEncodingDefinition> _detailEncodingDefinitions
        {
            get;
            private set;
        }

        public List<IValueEncodingDefinition> _valueEncodingDefinitions
        {
            get;
            private set;
        }
    }
}
