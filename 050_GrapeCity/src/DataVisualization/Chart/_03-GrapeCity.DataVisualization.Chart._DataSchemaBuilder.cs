/*
 * Builds a data schema for a list of items by inferring one typed field for each property name
 * seen across the items. _buildDataSchema checks the option, creates a date parser from its date
 * formats and plugins, then lets _analyseItems walk every item and property. Each property starts
 * as a null-type field and is replaced by the first value that can be classified.
 * _buildEmptyDataSchema gives a schema with no fields and no name.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
	
	
    using Options = GrapeCity.DataVisualization.Options;
    public class _DataSchemaBuilder
    {
        public IDataSchema _buildDataSchema(System.Collections.Generic.List<object> items, GrapeCity.DataVisualization.Options.IDataOption dataOption, PluginCollection pluginCollection = null)
        {
            if (dataOption == null)
            {
                // A missing data option is rejected before the parser or the fields are built,
                // since both need its name and date formats.
                throw new OptionError(ErrorCode.UnexpectedNullValue, dataOption);
            }
            var dateStringParser = new _DateStringParser(dataOption.dateFormats, pluginCollection);
            // The schema takes its name from the data option, so every field and the schema share
            // that name.
            return new _DataSchema(this._analyseItems(items, dateStringParser, dataOption), dataOption.name);
        }
        public IDataSchema _buildEmptyDataSchema()
        {
            return new _DataSchema(new System.Collections.Generic.Dictionary<string, IDataField>(), null);
        }
        
        /// <summary>
        /// A property's type is fixed by its first classifiable value. For x in items {x: null},
        /// {x: 5}, {x: "a"}, the first item leaves a null field, the second makes it a number
        /// field, and the third is ignored because the field is no longer null-typed.
        /// </summary>
        protected virtual System.Collections.Generic.Dictionary<string, IDataField> _analyseItems(System.Collections.Generic.List<object> items, IDateStringParser dateStringParser, GrapeCity.DataVisualization.Options.IDataOption dataOption)
        {
            var fields = new System.Collections.Generic.Dictionary<string, IDataField>();
            foreach (var item in items)
            {
                foreach (var p in _NativeExtension.properties(item, true))
                {
                    IDataField field = DictionaryExtension.get(fields, p);
                    if (field == null)
                    {
                        field = new _NullDataField(p, dataOption.name);
                        fields[p] = field;
                    }

                    // Only still-null fields are reclassified, so later items never change a type
                    // that is already decided.
                    if (field is INullDataField)
                    {
                        object value = _NativeExtension.getPropertyValue(item, p);
                        // Parsable date strings are tested before the plain string case, or they
                        // would become string fields. A value matching no branch, such as null,
                        // leaves the field null-typed for later items.
                        if (Functions.TypeOf(value) == "string" && dateStringParser._parseDate(value as string) != null)
                        {
                            fields[p] = new _DateDataField(p, dataOption.name, dateStringParser);
                        }
                        else if (Functions.TypeOf(value) == "number")
                        {
                            fields[p] = new _NumberDataField(p, dataOption.name);
                        }
                        else if (Functions.TypeOf(value) == "string")
                        {
                            fields[p] = new _StringDataField(p, dataOption.name);
                        }
                        else if (Functions.TypeOf(value) == "boolean")
                        {
                            fields[p] = new _BooleanDataField(p, dataOption.name);
                        }
                        else if (_AnyTypeExtension._isDate(value))
                        {
                            fields[p] = new _DateDataField(p, dataOption.name, dateStringParser);
                        }
                    }
                }
            }
            return fields;
        }
    }
}
