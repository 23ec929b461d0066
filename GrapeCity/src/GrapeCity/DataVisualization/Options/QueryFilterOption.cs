/*
 * Describes one query filter as a data field, an operator string and a comparison value. The
 * constructor sets only the field, so the operator and the value stay unset until assigned.
 */
using JsonElement = System.Text.Json.JsonElement;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class QueryFilterOption
    {
        public IDataFieldDefinition dataFieldDefinition { get { return _dataFieldDefinition; } set { _dataFieldDefinition = value; } }
        private IDataFieldDefinition _dataFieldDefinition;

        /// <summary>
        /// Held as free text, and nothing here checks it against a set of known operators.
        /// </summary>
        public string filterOperator { get { return _filterOperator; } set { _filterOperator = value; } }
        private string _filterOperator;

        public DataValueType value { get { return _value; } set { _value = value; } }
        private DataValueType _value;

        public QueryFilterOption(IDataFieldDefinition dataFieldDefinition)
        {
            this.dataFieldDefinition = dataFieldDefinition;
        }
    }
}
