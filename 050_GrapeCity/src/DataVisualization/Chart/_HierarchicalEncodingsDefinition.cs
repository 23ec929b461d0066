/*
 * Holds the encoding setup for hierarchical charts: the base class gets the color, shape, size,
 * background color, lightness, text and tooltip encodings, while the detail and value encoding
 * lists are kept on this class.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalEncodingsDefinition : _EncodingsDefinition<ICategoryEncodingDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition, ILegendDefinition>, IHierarchicalEncodingsDefinition
    {
        private List<IDetailEncodingDefinition> _detailEncodings;
        private List<IValueEncodingDefinition> _valueEncodings;

        /// <summary>
        /// The category slot of the base constructor gets null, so the hierarchy's levels come from
        /// the detail encodings list rather than from a category encoding.
        /// </summary>
        public _HierarchicalEncodingsDefinition(List<IDetailEncodingDefinition> detailEncodingDefinitions, List<IValueEncodingDefinition> valueEncodingDefinitions, ILegendDefinition colorEncodingDefinition, ILegendDefinition shapeEncodingDefinition, ILegendDefinition sizeEncodingDefinition, ILegendDefinition backgroundColorEncodingDefinition, ILegendDefinition lightnessEncodingDefinition, List<IContentEncodingDefinition> textEncodingDefinitions, List<IContentEncodingDefinition> tooltipEncodingDefinitions) : base(null, colorEncodingDefinition, shapeEncodingDefinition, sizeEncodingDefinition, backgroundColorEncodingDefinition, lightnessEncodingDefinition, textEncodingDefinitions, tooltipEncodingDefinitions)
        {
            // The lists are stored by reference through the private setters, so later changes made
            // by the caller to these lists show up here.
            _detailEncodingDefinitions = detailEncodingDefinitions;
            _valueEncodingDefinitions = valueEncodingDefinitions;
        }

        public List<IDetailEncodingDefinition> _detailEncodingDefinitions
        {
            get => _detailEncodings;
            private set => this._detailEncodings = value;
        }

        public List<IValueEncodingDefinition> _valueEncodingDefinitions
        {
            get => this._valueEncodings;
            private set => this._valueEncodings = value;
        }
    }
}
