/*
 * Holds one aggregate request for a query: the data field it reads and the aggregate to apply,
 * with only the field set at construction.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class QueryAggregateOption
    {
        public IDataFieldDefinition dataFieldDefinition { get { return _dataFieldDefinition; } set { _dataFieldDefinition = value; } }
        private IDataFieldDefinition _dataFieldDefinition;

        /// <summary>
        /// Keeps the default value of Aggregate until assigned, because the constructor sets only
        /// the field.
        /// </summary>
        public Aggregate aggregate { get { return _aggregate; } set { _aggregate = value; } }
        private Aggregate _aggregate;

        public QueryAggregateOption(IDataFieldDefinition dataFieldDefinition)
        {
            this.dataFieldDefinition = dataFieldDefinition;
        }
    }
}
