/*
 * Pairs a sort definition with the data field it orders, both passed to the constructor. The
 * property is named sortDefinion while its backing field is _sortDefinition.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class QueryOrderByOption
    {
        public ISortDefinition sortDefinion { get { return _sortDefinition; } set { _sortDefinition = value; } }
        private ISortDefinition _sortDefinition;

        public IDataFieldDefinition dataFieldDefinition { get { return _dataFieldDefinition; } set { _dataFieldDefinition = value; } }
        private IDataFieldDefinition _dataFieldDefinition;

        public QueryOrderByOption(ISortDefinition sortDefinion, IDataFieldDefinition dataFieldDefinition)
        {
            this.sortDefinion = sortDefinion;
            this.dataFieldDefinition = dataFieldDefinition;
        }
    }
}
