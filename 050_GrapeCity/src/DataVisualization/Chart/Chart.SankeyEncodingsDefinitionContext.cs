/*
 * Holds the Sankey-specific state that _SankeyEncodingsDefinitionBuilder fills during a build and
 * reads back when it creates the definition, on top of the fields of the base context.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyEncodingsDefinitionContext : _EncodingsDefinitionContext, ISankeyEncodingsDefinitionContext, IEncodingsDefinitionContext
    {

        private ISankeyCategoryEncodingDefinition _sankeyCategoryEncodingDefinition_;
        private List<IDetailEncodingDefinition> _detailEncodingDefinitions_;
        private List<IValueEncodingDefinition> _valueEncodingDefinitions_;

        /// <summary>
        /// Both lists start empty, so they are non-null before the builder replaces them. The
        /// category stays null until it is assigned.
        /// </summary>
        public _SankeyEncodingsDefinitionContext()
            : base()
        {
            this._detailEncodingDefinitions = new List<IDetailEncodingDefinition>();
            this._valueEncodingDefinitions = new List<IValueEncodingDefinition>();
        }
        /// <summary>
        /// These are plain read/write properties over the backing fields. Setting a list replaces
        /// the reference rather than copying its entries.
        /// </summary>
        public ISankeyCategoryEncodingDefinition _sankeyCategoryEncodingDefinition { get { return this._sankeyCategoryEncodingDefinition_; } set { this._sankeyCategoryEncodingDefinition_ = value; } }

        public List<IDetailEncodingDefinition> _detailEncodingDefinitions { get { return this._detailEncodingDefinitions_; } set { this._detailEncodingDefinitions_ = value; } }

        public List<IValueEncodingDefinition> _valueEncodingDefinitions { get { return this._valueEncodingDefinitions_; } set { this._valueEncodingDefinitions_ = value; } }
    }
}
