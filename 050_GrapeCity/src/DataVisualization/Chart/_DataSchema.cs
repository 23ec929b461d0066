/*
 * Groups data fields by key under a schema name; both the fields and the name are set once,
 * through the constructor.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataSchema : IDataSchema, IEquatable<IDataSchema>
    {
        private string _schemaName;
        
        /// <summary>
        /// Holds the caller's dictionary itself, so later changes the caller makes to it show
        /// through _fields.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, IDataField> _schemaFields;
        
        public _DataSchema(System.Collections.Generic.Dictionary<string, IDataField> fields, string name)
        {
            _fields = fields;
            _name = name;
        }
        
        public string _name
        {
            get
            {
                return _schemaName;
            }
            private set
            {
                _schemaName = value;
            }
        }
        
        public System.Collections.Generic.Dictionary<string, IDataField> _fields
        {
            get
            {
                return this._schemaFields;
            }
            private set
            {
                this._schemaFields = value;
            }
        }
        
        /// <summary>
        /// Equality is reference identity only, so two schemas with the same name and the same
        /// fields are not equal.
        /// </summary>
        public bool equalsWith(IDataSchema other)
        {
            return (object)this == (object)other;
        }
    }
}
