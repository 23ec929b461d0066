/*
 * Holds an ordered list of data fields for a category encoding and turns them into one grouping
 * definition per field. The groupings are built lazily on first access from the plot,
 * exclude-nulls flag and sort definition held by the base. Two definitions are equal when the base
 * considers them equal and their field lists match under the shared array comparer.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
 
namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalCategoryEncodingDefinition : _CategoryEncodingDefinition, IHierarchicalCategoryEncodingDefinition
    {

        /// <summary>
        /// Assigned only in the constructor. Its order drives both the grouping order and the
        /// derived identifier.
        /// </summary>
        public List<IDataFieldDefinition> _dataFieldDefinitions { get; private set; }

        private List<IDataFieldGroupingDefinition> _dataFieldGroupingDefinitions;
        public List<IDataFieldGroupingDefinition> _hierarchicalGroupingDefinitions
        {
            get
            {
                // The groupings are built on the first read and then cached. They are not rebuilt
                // if the sort or the fields change afterwards.
                if (_dataFieldGroupingDefinitions == null)
                {
                    _dataFieldGroupingDefinitions = _buildHierarchicalGroupingDefinitions(_plotDefinition, _excludeNulls, _sortDefinition);
                }

                return _dataFieldGroupingDefinitions;
            }
        }

        public _HierarchicalCategoryEncodingDefinition(IPlotDefinition plotDefinition, List<IDataFieldDefinition> dataFieldDefinitions, bool excludeNulls, ISortDefinition sortDefinition, ISortDefinition dataSliceSortDefinition)
            : base(plotDefinition, excludeNulls, sortDefinition, dataSliceSortDefinition)
        {
            _dataFieldDefinitions = dataFieldDefinitions;
            _dataFieldGroupingDefinitions = null;
        }

        public override bool equalsWith(IEncodingDefinition definition)
        {
            // A definition that is not hierarchical fails at once, before any field comparison is
            // made.
            if (!(definition is IHierarchicalCategoryEncodingDefinition) || !base.equalsWith(definition))
            {
                return false;
            }
            var target = definition as IHierarchicalCategoryEncodingDefinition;

            return _DataFieldDefinitionEqualityComparer._dataFieldDefinitionArrayEqualityComparer._equalsWith(_dataFieldDefinitions, target._dataFieldDefinitions);
        }
        protected List<IDataFieldGroupingDefinition> _buildHierarchicalGroupingDefinitions(IPlotDefinition plotDefinition, bool excludeNulls, ISortDefinition sortDefinition)
        {
            var hierarchicalGroupings = new List<IDataFieldGroupingDefinition>();

            IFilter excludeNullsFilter = null;
            // When nulls are not excluded, the filter stays null and each grouping receives null.
            if (excludeNulls)
            {
                excludeNullsFilter = _BuildInCategoryFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, plotDefinition._pluginCollection);
            }

            // All groupings share one sorter instance, so every level is sorted by the same sort
            // definition.
            var groupingsSorter = new _DefaultGroupingsSorter<DataValueType, IDimensionValueGroup>(sortDefinition);

            // The groupings keep the same order as the fields. For example, fields [Region, City]
            // give two groupings, Region then City, and an empty field list gives an empty result.
            foreach (var dataFieldDefinition in _dataFieldDefinitions)
            {
                var group = new _DataFieldGroupingDefinition<DataValueType, IDimensionValueGroup>(dataFieldDefinition, groupingsSorter, excludeNullsFilter);
                hierarchicalGroupings.push(group);
            }

            return hierarchicalGroupings;
        }

    }
}
