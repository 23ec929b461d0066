using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a category encoding definition for parallel plot.
    /// </summary>
    public class _ParallelCategoryEncodingDefinition : _CategoryEncodingDefinition, IParallelCategoryEncodingDefinition
    {
        /// <summary>
        /// Supplies the data field for this axis; the series filters and aggregates by this field's
        /// name.
        /// </summary>
        private readonly IDataFieldDefinition _dataFieldDefinition;
        /// <summary>
        /// Initializes a new instance of the <see cref="_ParallelCategoryEncodingDefinition"/> class.
        /// </summary>
        public _ParallelCategoryEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition dataFieldDefinition, bool excludeNulls, ISortDefinition sortDefinition) : base(plotDefinition, excludeNulls, sortDefinition)
        {
            _dataFieldDefinition = dataFieldDefinition;
        }

        public IDataFieldDefinition _getDataFieldDefinition()
        {
            return _dataFieldDefinition;
        }
    }
}
