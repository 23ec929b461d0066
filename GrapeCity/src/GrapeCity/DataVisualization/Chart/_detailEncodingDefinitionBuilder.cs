/*
 * Turns a detail encoding option into a hierarchical definition and declares the detail encoding
 * types built from one data field. The hierarchical builder splits the option's field string into
 * levels on '>', resolves each level against the plot's data schema, and wraps the resolved fields
 * with a sort that applies either before grouping or as the regular sort. The single-field
 * definition adds a data field and a null-exclusion flag to the group and sort kept by its base.
 * The cluster and mirror types only subclass it, so their group kind is told apart by type.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalDetailEncodingDefinitionBuilder : IDetailEncodingDefinitionBuilder
    {
        /// <summary>
        /// Shared instance; the builder keeps no state, so one object serves every call.
        /// </summary>
        public static readonly _HierarchicalDetailEncodingDefinitionBuilder _detailEncodingDefinitionBuilder = new _HierarchicalDetailEncodingDefinitionBuilder();
        public IDetailEncodingDefinition _buildDetailEncodingDefinition(IPlotDefinition plotDefinition, IDetailEncodingOption option)
        {
            List<IDataFieldDefinition> dataFields = default;
            IDataFieldDefinition dataFieldDefinition;
            ISortDefinition builtSortDefinition = default;
            ISortDefinition sortDefinition;
            ISortDefinition preGroupingSortDefinition;

            if (option.@field == null)
            {
                return null;
            }

            dataFields = new List<IDataFieldDefinition>();

            // For example "Region>Country" yields two names and becomes a two-level hierarchy in
            // that order.
            foreach (string fieldName in _EscapedCharacterStringUtility._split(option.@field, ">"))
            {
                dataFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldName, plotDefinition._dataSchema, null);

                // Names that do not resolve against the schema are skipped, so later levels move
                // up rather than leaving a gap.
                if (dataFieldDefinition != null)
                {
                    ArrayExtension.push(dataFields, new IDataFieldDefinition[] { dataFieldDefinition });
                }
            }

            // Returns null when no level resolved, so callers get no definition instead of an
            // empty hierarchy.
            if (dataFields.Count <= 0)
            {
                return null;
            }

            // The sort is built against the data field name of the first resolved definition, so
            // with "Region>Country" and an unresolved "Region" it targets the field behind
            // "Country".
            builtSortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(option.sort, plotDefinition._dataSchema, ArrayExtension.@get(dataFields, 0)._dataField._name, null);

            // Only an exact true moves the sort into the pre-grouping slot; otherwise it becomes
            // the regular sort and the pre-grouping slot stays empty, so at most one of the two is
            // set.
            if (option.onlySortBeforeGrouping == true)
            {
                sortDefinition = default;
                preGroupingSortDefinition = builtSortDefinition;
            }
            else
            {
                sortDefinition = builtSortDefinition;
                preGroupingSortDefinition = default;
            }

            return new _HierarchicalDetailEncodingDefinition(plotDefinition, dataFields, option.group, sortDefinition, preGroupingSortDefinition);
        }
    }

    public class _ClusterGroupDetailEncodingDefinition : _SingleDataFieldDetailEncodingDefinition, IClusterGroupDetailEncodingDefintion
    {
        public _ClusterGroupDetailEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition dataFieldDefinition, Group group, bool excludeNulls, ISortDefinition sortDefinition) : base(plotDefinition, dataFieldDefinition, group, excludeNulls, sortDefinition)
        {

        }
    }

    public class _SingleDataFieldDetailEncodingDefinition : _DetailEncodingDefinition, ISingleDataFieldDetailEncodingDefinition
    {
        private IDataFieldDefinition dataFieldDefinitionValue;
        private bool excludeNullsValue;

        /// <summary>
        /// Initializes a new instance of the _SingleDataFieldDetailEncodingDefinition class.
        /// </summary>
        public _SingleDataFieldDetailEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition dataFieldDefinition, Group group, bool excludeNulls, ISortDefinition sortDefinition) : base(plotDefinition, group, sortDefinition)
        {
            _excludeNulls = excludeNulls;
            _dataFieldDefinition = dataFieldDefinition;
        }

        public IDataFieldDefinition _dataFieldDefinition
        {
            get
            {
                return dataFieldDefinitionValue;
            }
            private set
            {
                dataFieldDefinitionValue = value;
            }
        }

        public bool _excludeNulls
        {
            get
            {
                return this.excludeNullsValue;
            }
            private set
            {
                this.excludeNullsValue = value;
            }
        }

        /// <summary>
        /// Adds to the base detail checks that the null-exclusion flags match and the data field
        /// definitions compare equal. The field comparison is called on this instance's field,
        /// which the single-field builder never leaves null.
        /// </summary>
        public override bool equalsWith(IEncodingDefinition definition)
        {
            ISingleDataFieldDetailEncodingDefinition x;

            if (!base.equalsWith(definition))
                return false;

            if (!(definition is ISingleDataFieldDetailEncodingDefinition))
                return false;

            x = definition as ISingleDataFieldDetailEncodingDefinition;

            return _excludeNulls == x._excludeNulls
              && _dataFieldDefinition.equalsWith(x._dataFieldDefinition);
        }
    }

    public class _MirrorGroupDetailEncodingDefinition : _SingleDataFieldDetailEncodingDefinition, IMirrorGroupDetailEncodingDefinition
    {
        public _MirrorGroupDetailEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition dataFieldDefinition, Group group, bool excludeNulls, ISortDefinition sortDefinition) : base(plotDefinition, dataFieldDefinition, group, excludeNulls, sortDefinition)
        {
           
        }
    }
}
