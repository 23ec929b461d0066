/*
 * Infers a data schema from plain item objects, keeps data sources addressable by schema name with
 * one default, and orders single data values. _DataSchemaBuilder reads every property of every
 * item, picks a field type per property and wraps the fields with the option's name.
 * _DataSourceDictionary indexes sources by that schema name. Lookups that find nothing return a
 * new empty source built from an empty schema rather than null. _DataValueTypeComparer puts nulls
 * and NaN first and falls back to numeric conversion when the two values differ in kind.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataSchemaBuilder
    {
        public IDataSchema _buildDataSchema(List<object> items, IDataOption dataOption, PluginCollection? pluginCollection = null)
        {
            // A null option is rejected here because its dateFormats and name are read below.
            if (dataOption == null)
            {
                throw new OptionError(ErrorCode.UnexpectedNullValue, dataOption);
            }
            
            // One parser serves every date field created for this schema, so all of them read
            // strings with the same formats.
            _DateStringParser dateStringParser = new _DateStringParser(dataOption.dateFormats, pluginCollection);
            
            return new _DataSchema(
                this._analyseItems(items, dateStringParser, dataOption),
                dataOption.name);
        }
        
        public IDataSchema _buildEmptyDataSchema()
        {
            return new _DataSchema(new Dictionary<string, IDataField>(), null);
        }
        
        /// <summary>
        /// Returns one field per property name seen on any item; a property's type comes from the
        /// first item whose value for it falls into a known kind.
        /// </summary>
        protected virtual Dictionary<string, IDataField> _analyseItems(
            List<object> items,
            IDateStringParser dateStringParser,
            IDataOption dataOption)
        {
            var fields = new Dictionary<string, IDataField>();
            foreach (var item in items)
            {
                foreach (var propName in _NativeExtension.properties(item, true))
                {
                    IDataField? field = fields.get(propName);
                    // On first sight a property becomes a null field, so a property whose values
                    // never match a kind still appears in the schema.
                    if (field == null)
                    {
                        field = new _NullDataField(propName, dataOption.name);
                        fields.set(propName, field);
                    }

                    var value = _NativeExtension.getPropertyValue(item, propName);
                    // Once a property has a typed field, later items are skipped for it, so mixed
                    // values keep the first kind found.
                    if (!(field is INullDataField))
                    {
                        continue;
                    }

                    // The tests run in a fixed order: number, then string, then a date object,
                    // then boolean.
                    if (Functions.TypeOf(value) == "number")
                    {
                        fields.set(propName, new _NumberDataField(propName, dataOption.name));
                        continue;
                    }
                    
                    if (Functions.TypeOf(value) == "string")
                    {
                        // A string that the parser accepts as a date makes the property a date
                        // field, not a string field.
                        if (dateStringParser._parseDate(value as string) != null)
                        {
                            fields.set(propName, new _DateDataField(propName, dataOption.name, dateStringParser));
                            continue;
                        }
                        fields.set(propName, new _StringDataField(propName, dataOption.name));
                        continue;
                    }

                    if (_AnyTypeExtension._isDate(value))
                    {
                        fields.set(propName, new _DateDataField(propName, dataOption.name, dateStringParser));
                        continue;
                    }

                    // A value matching no test, such as null, leaves the null field in place, so a
                    // later item can still set the type.
                    if (Functions.TypeOf(value) == "boolean")
                    {
                        fields.set(propName, new _BooleanDataField(propName, dataOption.name));
                    }
                }
            }
            
            return fields;
        }
    }

    public class _DataSourceDictionary : IDataSourceDictionary
    {
        private IDataSource? _defaultSource;
        private readonly Dictionary<string, IDataSource> _dataSourceDictionary;
        private readonly List<IDataSource> _dataSourceArray;

        public IDataSource? _defaultDataSource => this._defaultSource;
        
        public List<IDataSource> _dataSources => this._dataSourceArray;
        
        public _DataSourceDictionary()
        {
            this._dataSourceDictionary = new();
            this._dataSourceArray = new List<IDataSource>();
        }
        
        /// <summary>
        /// Only the first source with a given name is indexed; a later source with that name is
        /// still added to _dataSources but is not reachable by name.
        /// </summary>
        public void _add(IDataSource dataSource)
        {
            string? name = dataSource._schema._name;
            
            if (name != null && !_NativeExtension._isNullOrWhiteSpace(name))
            {
                if (this._dataSourceDictionary.get(name) == null)
                {
                    // The first source added becomes the default, whether it is named or not.
                    if (this._defaultSource == null)
                    {
                        this._defaultSource = dataSource;
                    }
                    this._dataSourceDictionary.set(name, dataSource);
                }
            }
            else if (this._defaultSource == null)
            {
                this._defaultSource = dataSource;
            }
            else if (!_NativeExtension._isNullOrWhiteSpace(this._defaultSource._schema._name))
            {
                this._defaultSource = dataSource;
            }
            
            this._dataSourceArray.push(dataSource);
        }
        
        /// <summary>
        /// A null or blank name asks for the default source.
        /// </summary>
        public IDataSource? _dataSource(string? name)
        {
            if (name != null && !_NativeExtension._isNullOrWhiteSpace(name))
            {
                if (this._dataSourceDictionary.TryGetValue(name, out var result) && result != null)
                {
                    return result;
                }
                else
                {
                    // An unknown name returns a new empty source, not the default, and it is not
                    // stored.
                    return new _DataSource(new List<object>(), null, new _DataSchemaBuilder()._buildEmptyDataSchema());
                }
            }
            else
            {
                if (this._defaultSource != null)
                {
                    return this._defaultSource;
                }
                else
                {
                    return new _DataSource(new List<object>(), null, new _DataSchemaBuilder()._buildEmptyDataSchema());
                }
            }
        }
    }

    public class _DataValueTypeComparer : IComparer<DataValueType>
    {
        public static readonly _DataValueTypeComparer _defaultDataValueTypeComparer = new _DataValueTypeComparer();

        /// <summary>
        /// Returns a negative, zero or positive value. Nulls sort before everything and NaN before
        /// other numbers; 3 against 5 gives -2.
        /// </summary>
        public double _compare(DataValueType a, DataValueType b)
        {
            if ((a == null) && (b == null))
            {
                return 0;
            }

            if (a == null)
            {
                return -1;
            }

            if (b == null)
            {
                return 1;
            }

            if ((Functions.TypeOf(a) == "number") && (Functions.TypeOf(b) == "number"))
            {
                var isAaNaN = Functions.isNaN((double)a);
                var isBaNaN = Functions.isNaN((double)b);

                if (isAaNaN && isBaNaN)
                {
                    return 0;
                }
                else if (isAaNaN)
                {
                    return -1;
                }
                else if (isBaNaN)
                {
                    return 1;
                }
                else
                {
                    return (double)a - (double)b;
                }
            }

            if ((Functions.TypeOf(a) == "string") && (Functions.TypeOf(b) == "string"))
            {
                // Strings compare with locale-aware ordering.
                return ((string)a).localeCompare((string)b);
            }

            if ((Functions.TypeOf(a) == "boolean") && (Functions.TypeOf(b) == "boolean"))
            {
                if (a == b)
                {
                    return 0;
                }
                // false sorts before true: true against false gives 1.
                return a == true ? 1 : -1;
            }

            if ((a.Value is GrapeCity.DataVisualization.TypeScript.Date) && (b.Value is GrapeCity.DataVisualization.TypeScript.Date))
            {
                // Dates compare by the difference of their valueOf results.
                return a.valueOf() - b.valueOf();
            }

            // The remaining steps handle values of different kinds, or same-TypeOf values that no
            // branch above handled.
            _NativeExtension._ConsoleWarning("Compare data between different data type.");

            if ((Functions.TypeOf(a) == "number") && Functions.isNaN(a))
            {
                return -1;
            }

            if ((Functions.TypeOf(b) == "number") && Functions.isNaN(b))
            {
                return 1;
            }

            // When kinds differ, a is always treated as the smaller value, whatever order the
            // arguments come in.
            if (Functions.TypeOf(a) != Functions.TypeOf(b))
            {
                return -1;
            }

            return this._toNumber(a) - this._toNumber(b);
        }
        
        /// <summary>
        /// Maps a value onto a number for mixed comparisons: every string counts as 0, true as 1
        /// and false as 0.
        /// </summary>
        private double _toNumber(DataValueType a)
        {
            if (Functions.TypeOf(a) == "number")
            {
                return (double)a;
            }

            if (Functions.TypeOf(a) == "string")
            {
                return 0;
            }

            if (Functions.TypeOf(a) == "boolean")
            {
                return a == true ? 1 : 0;
            }

            if (a.Value is GrapeCity.DataVisualization.TypeScript.Date)
            {
                return a.valueOf();
            }

            // Any kind not listed above throws instead of producing a number.
            throw new RuntimeError(ErrorCode.Unknown, a);
        }
    }
}
