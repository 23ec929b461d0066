/*
 * Builds category encodings from an ordered list of data field definitions, plus the list of
 * detail encodings for cartesian plots. The hierarchical base lazily turns each field into one
 * grouping definition, and all of them share a single sorter and, when nulls are excluded, a
 * single filter. The cartesian subclass adds a cached identifier made from the field names and a
 * label taken from the first field. The builder keeps only single-field detail encodings, with at
 * most one cluster-or-stack encoding and one mirror encoding.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianCategoryEncodingDefinition : _HierarchicalCategoryEncodingDefinition, ICartesianCategoryEncodingDefinition
    {
        /// <summary>
        /// Cache for the identifier; stays null until the first _getIdentifier call.
        /// </summary>
        private string _identifier;
        public _CartesianCategoryEncodingDefinition(IPlotDefinition plotDefinition, List<IDataFieldDefinition> dataFieldDefinitions, bool excludeNulls, ISortDefinition sortDefinition, 
            ISortDefinition dataSliceSortDefinition)
            : base(plotDefinition, dataFieldDefinitions, excludeNulls, sortDefinition, dataSliceSortDefinition)
        {
            _identifier = null;
        }
        public string _getIdentifier()
        {
            // Computed on the first call and reused afterwards, so fields named Region and Year
            // give "Region-Year" every time.
            if (this._identifier == null)
            {
                var field = _dataFieldDefinitions.map(item => item._dataField._name);
                this._identifier = field.join("-");
            }
            return this._identifier;
        }
        public IFilter _getExcludeNullsFilter()
        {
            // Returns null whatever excludeNulls flag was passed to the constructor.
            return null;
        }
        public string _getLabel()
        {
            // Only the first field's label is used, even when several fields form the hierarchy.
            return this._dataFieldDefinitions.get(0)._label;
        }
    }

    public class _HierarchicalCategoryEncodingDefinition : _CategoryEncodingDefinition, IHierarchicalCategoryEncodingDefinition
    {
        /// <summary>
        /// Cache for the grouping list; null until _hierarchicalGroupingDefinitions is first read.
        /// </summary>
        private List<IDataFieldGroupingDefinition> _hierarchicalGroupingDefinitions_1;
        private List<IDataFieldDefinition> _dataFieldDefinitions_1;
        public _HierarchicalCategoryEncodingDefinition(IPlotDefinition plotDefinition, List<IDataFieldDefinition> dataFieldDefinitions, bool excludeNulls,
            ISortDefinition sortDefinition, ISortDefinition dataSliceSortDefinition)
            : base(plotDefinition, excludeNulls, sortDefinition, dataSliceSortDefinition)
        {
            this._dataFieldDefinitions = dataFieldDefinitions;
            // Left null so the groupings are built on first access, from the plot, null and sort
            // settings held by the base.
            this._hierarchicalGroupingDefinitions_1 = null;

        }

        public List<IDataFieldDefinition> _dataFieldDefinitions
        {
            get
            {
                return this._dataFieldDefinitions_1;
            }
            private set
            {
                this._dataFieldDefinitions_1 = value;
            }

        }
        public List<IDataFieldGroupingDefinition> _hierarchicalGroupingDefinitions
        {
            get
            {
                // Built once and then cached, so every read returns the same list instance.
                if (this._hierarchicalGroupingDefinitions_1 == null)
                {
                    this._hierarchicalGroupingDefinitions_1 = this._buildHierarchicalGroupingDefinitions(this._plotDefinition, this._excludeNulls, this._sortDefinition);
                }
                return this._hierarchicalGroupingDefinitions_1;
            }
        }

        public override bool equalsWith(IEncodingDefinition definition)
        {
            // Shared settings are compared by the base first; the other definition must then be
            // hierarchical and have an equal field list, as judged by the shared comparer.
            if (!base.equalsWith(definition))
            {
                return false;
            }
            if (!(definition is IHierarchicalCategoryEncodingDefinition definition_))
            {
                return false;
            }
            return _DataFieldDefinitionEqualityComparer._dataFieldDefinitionArrayEqualityComparer._equalsWith(this._dataFieldDefinitions, definition_._dataFieldDefinitions);
        }

        protected List<IDataFieldGroupingDefinition> _buildHierarchicalGroupingDefinitions(IPlotDefinition plotDefinition,
            bool excludeNulls, ISortDefinition sortDefinition)
        {
            // The null filter comes from the default built-in builders, with no options and the
            // plot's plugin collection; it is null when nulls are kept.
            IFilter filter = excludeNulls ? _BuildInCategoryFilterBuilderCollection._defaultBuildInFilterBuilders()._filter((List<IConfigPluginOption>)null, plotDefinition._pluginCollection) : null;
            // One sorter instance serves every hierarchy level.
            var sorter = new _DefaultGroupingsSorter<DataValueType, IDimensionValueGroup>(sortDefinition);
            var groupDefinitions = new List<IDataFieldGroupingDefinition>();
            // An empty field list yields an empty grouping list, one grouping per field otherwise,
            // in field order.
            if (this._dataFieldDefinitions.Count >= 1)
            {
                foreach (var dataFieldDefinition in this._dataFieldDefinitions)
                {
                    var groupDefinition = new _DataFieldGroupingDefinition<DataValueType, IDimensionValueGroup>(dataFieldDefinition, sorter, filter);
                    groupDefinitions.push(groupDefinition);
                }
            }
            return groupDefinitions;
        }
    }

    public class _CartesianDetailEncodingDefinitionListBuilder : _DetailEncodingDefinitionListBuilder
    {
        /// <summary>
        /// Shared instance that callers can reuse instead of constructing a new builder.
        /// </summary>
        public static readonly _CartesianDetailEncodingDefinitionListBuilder _detailEncodingDefinitionListBuilder = new _CartesianDetailEncodingDefinitionListBuilder();

        public _CartesianDetailEncodingDefinitionListBuilder()
            : base(new List<IDetailEncodingDefinitionBuilder> { _SingleDataFieldDetailEncodingDefinitionBuilder._detailEncodingDefinitionBuilder }, true)
        {
        }

        /// <summary>
        /// Options are processed in order, and the first matching option decides which encoding
        /// fills each limited slot.
        /// </summary>
        public override List<IDetailEncodingDefinition> _buildDetailEncodingDefinitions(IPlotDefinition plotDefinition, List<IDetailEncodingOption> encodingOptions)
        {
            var definitions = new List<IDetailEncodingDefinition>();
            // A null or empty option list gives an empty result.
            if (encodingOptions != null && encodingOptions.Count > 0)
            {
                foreach (var item in encodingOptions)
                {
                    var encodingDefinition = this._buildDetailEncodingDefinition(plotDefinition, item);
                    // Options that build nothing or build a multi-field encoding are dropped
                    // silently.
                    if (encodingDefinition == null || !(encodingDefinition is ISingleDataFieldDetailEncodingDefinition))
                    {
                        continue;
                    }
                    var cartesianDetailEncodingDefinition = encodingDefinition as ISingleDataFieldDetailEncodingDefinition;
                    // Cluster and stack share one slot, so only the first of either is kept; for
                    // example, options cluster, stack, mirror give [mirror, cluster].
                    if ((cartesianDetailEncodingDefinition is IClusterGroupDetailEncodingDefintion) || (cartesianDetailEncodingDefinition is IStackGroupDetailEncodingDefintion))
                    {
                        if (!definitions.some(a => a is IClusterGroupDetailEncodingDefintion || a is IStackGroupDetailEncodingDefintion))
                        {
                            definitions.push(cartesianDetailEncodingDefinition);
                        }
                    }
                    else if ((cartesianDetailEncodingDefinition is IMirrorGroupDetailEncodingDefinition))
                    {
                        if (!definitions.some(a => a is IMirrorGroupDetailEncodingDefinition))
                        {
                            // unshift puts the single kept mirror encoding ahead of everything
                            // added before it.
                            definitions.unshift(cartesianDetailEncodingDefinition);
                        }
                    }
                    else
                    {
                        // Other kinds are appended in option order with no duplicate check.
                        definitions.push(cartesianDetailEncodingDefinition);
                    }
                }
            }
            return definitions;
        }
    }

}
