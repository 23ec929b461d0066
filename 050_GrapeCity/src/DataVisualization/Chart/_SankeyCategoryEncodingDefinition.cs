/*
 * Describes a Sankey chart's category encoding as a pair of data fields, one where a link starts
 * and one where it ends, on top of the category settings the base class keeps. The grouping built
 * from those two fields is not made in the constructor. It is created on first read of
 * _sankeyGroupingDefinition and cached. Both fields have private setters assigned only in the
 * constructor, so the cache stays in step with them.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyCategoryEncodingDefinition : _CategoryEncodingDefinition, ISankeyCategoryEncodingDefinition
    {
        /// <summary>
        /// Backing cache for _sankeyGroupingDefinition; null means it has not been built yet.
        /// </summary>
        private ISankeyGroupingDefinition? __sankeyGroupingDefinition;

        public _SankeyCategoryEncodingDefinition(
            IPlotDefinition plotDefinition,
            IDataFieldDefinition fromFieldDefinition,
            IDataFieldDefinition toFieldDefinition,
            bool excludeNulls,
            ISortDefinition? sortDefinition,
            ISortDefinition? dataSliceSortDefinition)
            : base(plotDefinition, excludeNulls, sortDefinition, dataSliceSortDefinition)
        {
            _fromFieldDefinition = fromFieldDefinition;

            _toFieldDefinition = toFieldDefinition;

            __sankeyGroupingDefinition = null;
        }

        public IDataFieldDefinition _fromFieldDefinition { get; private set; }

        public IDataFieldDefinition _toFieldDefinition { get; private set; }

        public ISankeyGroupingDefinition? _sankeyGroupingDefinition
        {
            get
            {
                // The builder always returns a new object, so after the first read every later
                // read returns that same cached instance.
                if (__sankeyGroupingDefinition == null)
                {
                    __sankeyGroupingDefinition = _buildSankeyGroupingDefinition(_plotDefinition, _fromFieldDefinition, _toFieldDefinition, _excludeNulls, _sortDefinition);
                }

                return __sankeyGroupingDefinition;
            }
        }

        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (!base.equalsWith(definition))
            {
                return false;
            }

            // Only another Sankey category encoding has from and to fields to compare, so a
            // definition of any other type is unequal.
            if (!(definition is ISankeyCategoryEncodingDefinition e))
            {
                return false;
            }

            if (!e._fromFieldDefinition.equalsWith(_fromFieldDefinition))
            {
                return false; 
            }

            return e._toFieldDefinition.equalsWith(_toFieldDefinition);
        }

        protected ISankeyGroupingDefinition? _buildSankeyGroupingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition fromFieldDefinition, IDataFieldDefinition toFieldDefinition, bool excludeNulls, ISortDefinition? sortDefinition)
        {
            // With excludeNulls set, the filter comes from the default built-in filter builders,
            // called with a null first argument and the plot's plugins; otherwise no filter is
            // applied.
            IFilter? filter = excludeNulls == true ? _BuildInCategoryFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, plotDefinition._pluginCollection) : null;
            return new _SankeyGroupingDefinition(fromFieldDefinition, toFieldDefinition, null, filter);
        }
    }
}
