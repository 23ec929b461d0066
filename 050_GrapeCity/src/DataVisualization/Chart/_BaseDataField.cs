/*
 * Describes a named, typed data field tied to a data source, with its DataType fixed when it is
 * constructed; the typed subclasses only choose that type. The name and data source can be set
 * only through the constructor. equalsWith treats two fields as equal when they are the same
 * object, or when they share both type and name; the data source is not compared.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseDataField : IDataField, IEquatable<IDataField>
    {
        private readonly GrapeCity.DataVisualization.Options.DataType _fieldType;
        
        private string _fieldName;
        
        private string _fieldDataSource;
        
        public _BaseDataField(string name, GrapeCity.DataVisualization.Options.DataType type, string dataSource)
        {
            _name = name;
            _fieldType = type;
            _dataSource = dataSource;
        }
        
        public string _name
        {
            get
            {
                return _fieldName;
            }
            private set
            {
                _fieldName = value;
            }
        }
        
        public string _dataSource
        {
            get
            {
                return this._fieldDataSource;
            }
            private set
            {
                this._fieldDataSource = value;
            }
        }
        
        public GrapeCity.DataVisualization.Options.DataType _type()
        {
            return _fieldType;
        }
        
        /// <summary>
        /// The identity check runs before the null check. Two distinct Number fields named "x" that
        /// come from different data sources still compare equal.
        /// </summary>
        public virtual bool equalsWith(IDataField other)
        {
            if (((object)this == (object)other))
            {
                return true;
            }
            if ((other == null))
            {
                return false;
            }
            if ((other._type() != _type()))
            {
                return false;
            }
            return _name == other._name;
        }
    }
}
