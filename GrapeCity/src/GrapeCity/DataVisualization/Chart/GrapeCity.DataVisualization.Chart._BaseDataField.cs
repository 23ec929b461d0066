/*
 * Describes typed data fields and a named schema of them. Each field subclass only fixes the
 * DataType it passes to _BaseDataField, which stores the name, type and data source;
 * _DateDataField also keeps a date parser. Fields compare by type and name, while schemas compare
 * by reference identity.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BaseDataField : IDataField, IEquatable<IDataField>
    {
        private string nameValue;
        private string dataSourceValue;
        /// <summary>
        /// Set once in the constructor; _type() exposes it as a method rather than a property.
        /// </summary>
        private readonly GrapeCity.DataVisualization.Options.DataType typeValue;

        public _BaseDataField(string name, GrapeCity.DataVisualization.Options.DataType type, string dataSource)
        {
            _name = name;
            typeValue = type;
            _dataSource = dataSource;
        }

        public string _name
        {
            get { return this.nameValue; }
            private set { this.nameValue = value; }
        }

        public string _dataSource
        {
            get { return this.dataSourceValue; }
            private set { this.dataSourceValue = value; }
        }

        public GrapeCity.DataVisualization.Options.DataType _type()
        {
            return this.typeValue;
        }

        /// <summary>
        /// Two fields match when they are the same instance, or when both have the same DataType
        /// and the same name by ordinal string comparison. Data source and date parser are not
        /// compared, so String fields named "sales" from two sources are equal, while a Number
        /// field "sales" and a String field "sales" are not.
        /// </summary>
        public virtual bool equalsWith(IDataField other)
        {
            // On interface-typed operands == is reference identity.
            if (this == other)
                return true;
            if (other == null)
                return false;
            if (other._type() != _type())
                return false;
            return _name == other._name;
        }

    }

    public class _BooleanDataField : _BaseDataField, IBooleanDataField, IDataField, IEquatable<IDataField>
    {
        public _BooleanDataField(string name, string dataSource) : base(name, GrapeCity.DataVisualization.Options.DataType.Boolean, dataSource)
        {
        }
    }

    public class _DateDataField : _BaseDataField, IDateDataField, IDataField, IEquatable<IDataField>
    {
        private readonly IDateStringParser dateParserValue;

        public IDateStringParser _dateParser()
        {
            return this.dateParserValue;
        }

        /// <summary>
        /// The parser is stored as given and returned by _dateParser().
        /// </summary>
        public _DateDataField(string name, string dataSource, IDateStringParser dateParser) : base(name, GrapeCity.DataVisualization.Options.DataType.Date, dataSource)
        {
            this.dateParserValue = dateParser;
        }
    }

    public class _NullDataField : _BaseDataField, INullDataField, IDataField, IEquatable<IDataField>
    {
        /// <summary>
        /// Fields created here report DataType.Unknown, so they equal only other Unknown fields
        /// with the same name.
        /// </summary>
        public _NullDataField(string name, string dataSource) : base(name, GrapeCity.DataVisualization.Options.DataType.Unknown, dataSource)
        {
        }
    }

    public class _NumberDataField : _BaseDataField, INumberDataField, IDataField, IEquatable<IDataField>
    {
        public _NumberDataField(string name, string dataSource) : base(name, GrapeCity.DataVisualization.Options.DataType.Number, dataSource)
        {
        }
    }

    public class _StringDataField : _BaseDataField, IStringDataField, IDataField, IEquatable<IDataField>
    {
        public _StringDataField(string name, string dataSource) : base(name, GrapeCity.DataVisualization.Options.DataType.String, dataSource)
        {
        }
    }

    public class _DataSchema : IDataSchema, IEquatable<IDataSchema>
    {
        private string nameValue;
        private System.Collections.Generic.Dictionary<string, IDataField> fieldsValue;

        public _DataSchema(System.Collections.Generic.Dictionary<string, IDataField> fields, string name)
        {
            _fields = fields;
            _name = name;
        }

        public string _name
        {
            get { return this.nameValue; }
            private set { this.nameValue = value; }
        }

        public System.Collections.Generic.Dictionary<string, IDataField> _fields
        {
            get { return this.fieldsValue; }
            private set { this.fieldsValue = value; }
        }

        /// <summary>
        /// Only the same instance matches; two schemas with equal names and equal fields are still
        /// different.
        /// </summary>
        public bool equalsWith(IDataSchema other)
        {
	        return this == other;
        }
    }
}
