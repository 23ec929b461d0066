/*
 * Adds Cartesian slots to the shared encodings context: one category definition and lists of
 * detail and value definitions. The base constructor runs first, so a new instance starts with
 * four empty lists (text, tooltip, detail, value), and the category and legend slots stay null
 * until they are assigned.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianEncodingsDefinitionContext : _EncodingsDefinitionContext, ICartesianEncodingsDefinitionContext
    {
        /// <summary>
        /// Holds a single category definition rather than a list, and stays null until something
        /// assigns it through the setter.
        /// </summary>
        private ICartesianCategoryEncodingDefinition categoryEncodingDefinition;

        public ICartesianCategoryEncodingDefinition _categoryEncodingDefinition
        {
            get { return this.categoryEncodingDefinition; }
            set { this.categoryEncodingDefinition = value; }
        }

        private List<IDetailEncodingDefinition> detailEncodingDefinitions;

        public List<IDetailEncodingDefinition> _detailEncodingDefinitions
        {
            get { return this.detailEncodingDefinitions; }
            set { this.detailEncodingDefinitions = value; }
        }

        private List<IValueEncodingDefinition> valueEncodingDefinitions;

        public List<IValueEncodingDefinition> _valueEncodingDefinitions
        {
            get { return this.valueEncodingDefinitions; }
            set { this.valueEncodingDefinitions = value; }
        }

        /// <summary>
        /// Because the setters accept any value, callers can later swap these lists out, including
        /// for null.
        /// </summary>
        public _CartesianEncodingsDefinitionContext()
        {
            this._detailEncodingDefinitions = new List<IDetailEncodingDefinition>();
            this._valueEncodingDefinitions = new List<IValueEncodingDefinition>();
        }
    }
}
