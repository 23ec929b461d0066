/*
 * Infers one schema field per property name across all items of an unpivoted data source. Each
 * name is typed from the first item whose value gives a non-null answer. That value is compared
 * with every item's value for the same name, so mixed types yield an Unknown field. Strings that
 * the date parser accepts become date fields.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public class _UnpivotDataSchemaBuilder : _DataSchemaBuilder
    {
        protected override Dictionary<string, IDataField> _analyseItems(List<object> items, IDateStringParser dateParser, IDataOption dataOption)
        {
            var result = new Dictionary<string, IDataField>();

            foreach (var item in items)
            {
                foreach (var name in item.properties(true))
                {
                    // A name whose analysis returned null is checked again on later items; e.g.
                    // [{a: null}, {a: 5}] first stores null for a, then a number field.
                    if (result.get(name) == null)
                    {
                        var value = item.getPropertyValue(name);
                        result.set(name, this._analyseValueType(value, items, name, dateParser, dataOption));
                    }
                }
            }

            return result;
        }

        private IDataField _analyseValueType(object value, List<object> items, string fieldName, IDateStringParser dateParser, IDataOption dataOption)
        {
            if (value == null)
            {
                // A null value gives a null field only when every item lacks a value for the name;
                // otherwise null is returned so that a later non-null value decides.
                if (items.every(item => item.getPropertyValue(fieldName) == null))
                {
                    return new _NullDataField(fieldName, dataOption.name);
                }
                return null;
            }
            // E.g. values 1 and "x" have typeofs number and string, so the field becomes Unknown;
            // nulls never count as a mismatch.
            if (items.some(item =>
            {
                var itemValue = item.getPropertyValue(fieldName);
                return itemValue != null && Functions.TypeOf(itemValue) != Functions.TypeOf(value);
            }))
            {
                return new _BaseDataField(fieldName, DataType.Unknown, dataOption.name);
            }
            if (Functions.TypeOf(value) == "number")
            {
                return new _NumberDataField(fieldName, dataOption.name);
            }
            if (Functions.TypeOf(value) == "string")
            {
                if (dateParser._parseDate(_AnyTypeUtility._toStringOrNull(value)) != null)
                {
                    return new _DateDataField(fieldName, dataOption.name, dateParser);
                }
                return new _StringDataField(fieldName, dataOption.name);
            }
            if (value._isDate())
            {
                return new _DateDataField(fieldName, dataOption.name, dateParser);
            }
            if (Functions.TypeOf(value) == "boolean")
            {
                return new _BooleanDataField(fieldName, dataOption.name);
            }
            // Values of other kinds, such as objects that are not dates, get no field.
            return null;
        }
    }
}
