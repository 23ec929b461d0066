/*
 * A data field of type DataType.Date that also carries the IDateStringParser given at
 * construction. _dateParser returns that parser unchanged, and nothing here checks it for null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DateDataField : _BaseDataField, IDateDataField, IDataField, IEquatable<IDataField>
    {
        private readonly IDateStringParser _dateStringParser;

        public IDateStringParser _dateParser()
        {
            return this._dateStringParser;
        }
        
        public _DateDataField(string name, string dataSource, IDateStringParser dateParser) : 
                base(name, GrapeCity.DataVisualization.Options.DataType.Date, dataSource)
        {
            this._dateStringParser = dateParser;
        }
    }
}
