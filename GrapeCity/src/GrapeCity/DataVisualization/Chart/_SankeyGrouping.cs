/*
 * Wraps one grouping of data slices together with its source/target key, and builds such groupings
 * on request; a null key yields no grouping.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyGrouping : _DataModel, ISankeyGrouping
    {
        public ISankeyGroupingKey key { get; private set; }
        public _SankeyGrouping(ISankeyGroupingKey key, IDataSlices dataSlices) : base(dataSlices)
        {
            this.key = key;
        }
    }

    /// <summary>
    /// The parent and field-definition arguments are ignored, so each grouping depends only on its
    /// key and slices.
    /// </summary>
    public class _SankeyGroupingBuilder : IGroupingBuilder<ISankeyGroupingKey, ISankeyGrouping>
    {
        public ISankeyGrouping _buildGrouping(ISankeyGroupingKey groupingKey,
            IDataSlices dataSlices,
            ISankeyGrouping parent,
            IDataFieldDefinition dataFieldDefinition)
        {
            if (groupingKey == null) return null;
            return new _SankeyGrouping(groupingKey, dataSlices);
        }
    }
}
