/*
 * Adds a list of field definitions and a data-slice sort definition to a detail encoding, on top
 * of the plot, group and sort held by the base class. equalsWith extends the base comparison: the
 * other definition must pass the base check, must also be hierarchical, and must have a field list
 * equal under the shared array comparer. Finally, the slice sorts must be equal under the sort
 * comparer. Any failure returns false at once.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalDetailEncodingDefinition : _DetailEncodingDefinition, IHierarchicalDetailEncodingDefinition
    {
        private List<IDataFieldDefinition> dataFieldDefinitions;
        private ISortDefinition dataSliceSortDefinition;
        public _HierarchicalDetailEncodingDefinition(IPlotDefinition plotDefinition, List<IDataFieldDefinition> dataFieldDefinitions, Group group, ISortDefinition sortDefinition, ISortDefinition dataSliceSortDefinition) : base(plotDefinition, group, sortDefinition)
        {
            _dataFieldDefinitions = dataFieldDefinitions;
            _dataSliceSortDefinition = dataSliceSortDefinition;
        }

        public List<IDataFieldDefinition> _dataFieldDefinitions
        {
            get
            {
                return dataFieldDefinitions;
            }
            private set
            {
                dataFieldDefinitions = value;
            }
        }


        public ISortDefinition _dataSliceSortDefinition
        {
            get
            {
                return dataSliceSortDefinition;
            }
            private set
            {
                dataSliceSortDefinition = value;
            }
        }

        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (!base.equalsWith(definition)) { return false; }
            // This type check must come before the as-cast below, which would otherwise yield
            // null.
            if (!(definition is IHierarchicalDetailEncodingDefinition)) { return false; }
            var definition1 = (definition as IHierarchicalDetailEncodingDefinition);
            if (!_DataFieldDefinitionEqualityComparer._dataFieldDefinitionArrayEqualityComparer._equalsWith(_dataFieldDefinitions, definition1._dataFieldDefinitions)) { return false; }
            return _SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(_dataSliceSortDefinition, definition1._dataSliceSortDefinition);
        }
    }

}
