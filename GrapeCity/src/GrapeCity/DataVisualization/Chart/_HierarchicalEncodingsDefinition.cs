/*
 * Holds the encoding definitions of a hierarchical chart. The detail and value encoding lists are
 * kept here. The five legend definitions and the text and tooltip content lists are passed on to
 * the generic _EncodingsDefinition base. The base's first, category argument is given null, and
 * the data fields are exposed only through the two list properties.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalEncodingsDefinition
        : _EncodingsDefinition<
                ICategoryEncodingDefinition,
                ILegendDefinition,
                ILegendDefinition,
                ILegendDefinition,
                ILegendDefinition,
                ILegendDefinition>,
        IHierarchicalEncodingsDefinition
    {
        /// <summary>
        /// Private setters mean these lists are assigned only in the constructor; both properties
        /// read and write the backing fields declared below.
        /// </summary>
        public System.Collections.Generic.List<IDetailEncodingDefinition> _detailEncodingDefinitions
        {
            get { return _detailDefinitions; }
            private set
            {
                _detailDefinitions = value;
            }
        }

        public System.Collections.Generic.List<IValueEncodingDefinition> _valueEncodingDefinitions
        {
            get { return this._valueDefinitions; }
            private set { this._valueDefinitions = value; }
        }

        private System.Collections.Generic.List<IDetailEncodingDefinition> _detailDefinitions;
        private System.Collections.Generic.List<IValueEncodingDefinition> _valueDefinitions;

        /// <summary>
        /// Both lists are stored as passed, without copying, so a caller that later changes its
        /// list changes this definition too. A null list is kept as is, since nothing here checks
        /// for it.
        /// </summary>
        public _HierarchicalEncodingsDefinition(System.Collections.Generic.List<IDetailEncodingDefinition> detailEncodingDefinitions
            , System.Collections.Generic.List<IValueEncodingDefinition> valueEncodingDefinitions
            , ILegendDefinition colorEncodingDefinition
            , ILegendDefinition shapeEncodingDefinition
            , ILegendDefinition sizeEncodingDefinition
            , ILegendDefinition backgroundColorEncodingDefinition
            , ILegendDefinition lightnessEncodingDefinition
            , System.Collections.Generic.List<IContentEncodingDefinition> textEncodingDefinitions
            , System.Collections.Generic.List<IContentEncodingDefinition> tooltipEncodingDefinitions) :
            base(null, colorEncodingDefinition, shapeEncodingDefinition, sizeEncodingDefinition, backgroundColorEncodingDefinition, lightnessEncodingDefinition, textEncodingDefinitions, tooltipEncodingDefinitions)
        {
            _detailEncodingDefinitions = detailEncodingDefinitions;
            _valueEncodingDefinitions = valueEncodingDefinitions;
        }
    }
}
