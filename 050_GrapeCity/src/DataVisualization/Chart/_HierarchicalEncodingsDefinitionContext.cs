/*
 * Holds the mutable state shared while a hierarchical encodings definition is built. It adds
 * detail and value lists to the base context. Both lists start empty, so a reader sees an empty
 * list rather than null until the builder replaces them.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;


namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalEncodingsDefinitionContext : _EncodingsDefinitionContext, IHierarchicalEncodingsDefinitionContext, IEncodingsDefinitionContext
    {
        private List<IDetailEncodingDefinition> _detailEncodingDefinitionList;
        public List<IDetailEncodingDefinition> _detailEncodingDefinitions
        {
            get => this._detailEncodingDefinitionList;
            set => this._detailEncodingDefinitionList = value;
        }

        private List<IValueEncodingDefinition> _valueEncodingDefinitionList;
        public List<IValueEncodingDefinition> _valueEncodingDefinitions
        {
            get => this._valueEncodingDefinitionList;
            set => this._valueEncodingDefinitionList = value;
        }

        /// <summary>
        /// Starts both lists empty. The builder later assigns new lists instead of adding to these
        /// ones.
        /// </summary>
        public _HierarchicalEncodingsDefinitionContext()
        {
            this._detailEncodingDefinitions = new List<IDetailEncodingDefinition>();
            this._valueEncodingDefinitions = new List<IValueEncodingDefinition>();
        }
    }
}
