/*
 * Defines a legend built from a list of data fields, whose equality test also requires the same
 * fields. The constructor passes fixed arguments to the base legend and keeps the field list as
 * given.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;


namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalLegendEncodingDefinition : _LegendEncodingDefinition, IHierarchicalLegendEncodingDefinition
    {
        private List<IDataFieldDefinition> _dataFieldDefinitionList;
        public List<IDataFieldDefinition> _dataFieldDefinitions
        {
            get
            {
                return _dataFieldDefinitionList;
            }
            private set
            {
                _dataFieldDefinitionList = value;
            }
        } 

        /// <summary>
        /// Always calls the base with "Default", an empty string and null. Only the plot, the
        /// legend type and the data-model builder vary between instances.
        /// </summary>
        public _HierarchicalLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.LegendType type, List<IDataFieldDefinition> dataFieldDefinitions, ILegendDataModelBuilder legendDataModelBuilder) : base(plotDefinition, type, "Default", "", legendDataModelBuilder, null)
        {
            this._dataFieldDefinitions = dataFieldDefinitions;
        }

        /// <summary>
        /// Two legends are equal only if the base checks pass, the other one is hierarchical, and
        /// the shared array comparer finds their data-field lists equal.
        /// </summary>
        public override bool equalsWith(ILegendDefinition definition)
        {
            if (!base.equalsWith(definition))
            {
                return false;
            }
            if (!(definition is IHierarchicalLegendEncodingDefinition))
            {
                return false;
            }
            var hierarchicalDefinition = definition as IHierarchicalLegendEncodingDefinition;
            return _DataFieldDefinitionEqualityComparer._dataFieldDefinitionArrayEqualityComparer._equalsWith(this._dataFieldDefinitions, hierarchicalDefinition._dataFieldDefinitions);
        }
    }
}
