/*
 * Holds the detail and value definitions that _HierarchicalEncodingsDefinitionBuilder collects, on
 * top of the base context's fields. Both lists start empty rather than null, so reading them
 * before the builder step fills them still yields empty lists.
 */
using System;
using System.Collections.Generic;
using _Array = System.Array;
using _String = System.String;
using _Function = System.Func<object[], object>;
using _Error = System.Exception;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalEncodingsDefinitionContext : _EncodingsDefinitionContext, IHierarchicalEncodingsDefinitionContext, IEncodingsDefinitionContext
    {
        public List<IDetailEncodingDefinition> _detailEncodingDefinitions { get; set; }
        public List<IValueEncodingDefinition> _valueEncodingDefinitions { get; set; }
        public _HierarchicalEncodingsDefinitionContext()
        {
            _detailEncodingDefinitions = new List<IDetailEncodingDefinition>();
            _valueEncodingDefinitions = new List<IValueEncodingDefinition>();
        }
    }
}
