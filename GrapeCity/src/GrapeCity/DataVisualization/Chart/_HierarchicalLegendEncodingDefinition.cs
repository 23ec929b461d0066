/*
 * Describes a hierarchical plot's legend by adding the data field definitions it is built from to
 * the base legend encoding definition. The list is set once by the constructor and is read-only
 * from outside afterwards, since the setter is private.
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
    public class _HierarchicalLegendEncodingDefinition : _LegendEncodingDefinition, IHierarchicalLegendEncodingDefinition
    {
        private List<IDataFieldDefinition> __dataFieldDefinitions;
        public List<IDataFieldDefinition> _dataFieldDefinitions
        {
            get
            {
                return this.__dataFieldDefinitions;
            }
            private set
            {
                this.__dataFieldDefinitions = value;
            }
        }
        /// <summary>
        /// The fixed "Default" and "" arguments and the null last argument go to the base for every
        /// instance; only the plot, legend type, fields and data model builder vary.
        /// </summary>
        public _HierarchicalLegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.LegendType type, List<IDataFieldDefinition> dataFieldDefinitions, ILegendDataModelBuilder legendDataModelBuilder) : base(plotDefinition, type, "Default", "", legendDataModelBuilder, null)
        {
            _dataFieldDefinitions = dataFieldDefinitions;
        }
        /// <summary>
        /// Returns true only when the other definition is also hierarchical, the base comparison
        /// passes, and both data field lists match under the shared array comparer. Any other type
        /// returns false without comparing fields.
        /// </summary>
        public override bool equalsWith(ILegendDefinition definition)
        {
            if (definition is IHierarchicalLegendEncodingDefinition)
            {
                if (base.equalsWith((ILegendDefinition)definition))
                {
                    {
                        var __t1 = definition as IHierarchicalLegendEncodingDefinition;
                        return _DataFieldDefinitionEqualityComparer._dataFieldDefinitionArrayEqualityComparer._equalsWith(_dataFieldDefinitions, __t1._dataFieldDefinitions);
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
