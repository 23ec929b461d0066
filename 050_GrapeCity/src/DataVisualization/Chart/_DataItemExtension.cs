/*
 * Reads a named property from a data item, or from the first usable entry of an array of items,
 * and turns it into a typed chart value. Each typed reader fetches the raw property through
 * _dataValue and returns it only when its runtime type matches, else null. _toItem first unwraps
 * bin fields to their underlying field, then picks the _toXItem reader for the field's kind. Each
 * of those readers accepts null, an array or a single object. Dates come either from date values
 * or from strings run through the field's date parser.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _DataItemExtension {
        /// <summary>
        /// Looks the property up by name and converts it to DataValueType; every reader below
        /// starts from this value.
        /// </summary>
        public static DataValueType _dataValue(object item, string fileName) { return _DataValueTypeExtension._toDataValueType(_NativeExtension.getPropertyValue(item, fileName)); }
        public static bool? _boolValueOrNull(object item, string fileName) {
            DataValueType value = _dataValue(item, fileName);
            if (value == null) {
                return null;
            }
            // TypeOf gives the JavaScript-style type name, so only a real boolean passes; the
            // string "true" yields null.
            if (Functions.TypeOf(value) == "boolean") {
                return value == (DataValueType)true;
            }
            return null;
        }
        public static Date _dateValueOrNull(object item, string fileName, IDateStringParser dateStringParser) {
            DataValueType value = _dataValue(item, fileName);
            if (value == null) {
                return null;
            }
            // Date values are returned as they are; a string goes to dateStringParser, whose
            // result is returned even when it is null.
            if (_DataValueTypeExtension._isDate(value)) {
                return _DataValueTypeExtension._toDate(value);
            }
            if (Functions.TypeOf(value) == "string") {
                return dateStringParser._parseDate((string)value);
            }
            return null;
        }
        public static string _stringValueOrNull(object item, string fileName) {
            DataValueType value = _dataValue(item, fileName);
            if (value == null) {
                return null;
            }
            if (Functions.TypeOf(value) == "string") {
                return (string)value;
            }
            return null;
        }
        public static double? _numberValueOrNull(object item, string fileName) {
            DataValueType value = _dataValue(item, fileName);
            if (value == null) {
                return null;
            }
            if (Functions.TypeOf(value) == "number") {
                return (double)value;
            }
            return null;
        }
        /// <summary>
        /// Keeps the value's own kind, checked in the order boolean, date, string, number. A string
        /// becomes a Date only when a parser is given and returns non-null; with no parser, or a
        /// parser that returns null for "abc", the string "abc" itself is returned.
        /// </summary>
        public static DataValueType _dataValueOrNull(object item, string fileName, IDateStringParser dateStringParser = null) {
            DataValueType value = _dataValue(item, fileName);
            if (value == null) {
                return null;
            }
            if (Functions.TypeOf(value) == "boolean") {
                return (DataValueType)(value == (DataValueType)true);
            }
            // The date check runs before the string check, so date objects are never returned as
            // strings.
            if (_AnyTypeExtension._isDate(value)) {
                return (DataValueType)_AnyTypeExtension._toDate(value);
            }
            if (Functions.TypeOf(value) == "string") {
                if (dateStringParser != null) {
                    Date date = dateStringParser._parseDate((string)value);
                    if (date != null) {
                        return (DataValueType)date;
                    }
                }
                return (DataValueType)(string)value;
            }
            if (Functions.TypeOf(value) == "number") {
                return (DataValueType)(double)value;
            }
            // Any other runtime type yields null.
            return null;
        }
        public static DataValueType _toItem(IDataField dataField, object items) {
            // A binned field is replaced by the field it was built from, so its raw values are
            // read with that field's type.
            dataField = _getDataField(dataField);
            // The first interface that matches decides the reader. A field that matches none of
            // them gives null.
            if (dataField is INumberDataField) {
                return (DataValueType)_toNumberItem(dataField as INumberDataField, items);
            }
            ;
            if (dataField is IStringDataField) {
                return (DataValueType)_toStringItem(dataField as IStringDataField, items);
            }
            ;
            if (dataField is IDateDataField) {
                return (DataValueType)_toDateItem(dataField as IDateDataField, items);
            }
            ;
            if (dataField is IBooleanDataField) {
                return (DataValueType)_toBooleanItem(dataField as IBooleanDataField, items);
            }
            ;
            // Null fields always give null, whatever the items hold.
            if (dataField is INullDataField) {
                return _toNullItem(dataField as INullDataField, items);
            }
            ;
            return null;
        }
        public static IDataField _getDataField(IDataField dataField) {
            // Recurses until it reaches a field that is not a bin field, so bins of bins also
            // resolve.
            if (dataField is IBinDataField) {
                return _getDataField((dataField as IBinDataField).originalField());
            }
            ;
            return dataField;
        }
        public static string _toStringItem(IStringDataField dataField, object items) {
            if (items == null) {
                return null;
            }
            // For an array, the first entry whose property holds a string wins. For example,
            // [{name: 1}, {name: "a"}] returns "a". Entries with other types are skipped, and null
            // is returned if none match.
            if (Array.isArray(items)) {
                foreach (var item in Extensions.asArray<object>(items)) {
                    string value = _stringValueOrNull(item, dataField._name);
                    if (value != null) {
                        return value;
                    }
                }
                return null;
            }
            // A single object is read directly; any other non-array value, such as a number, gives
            // null.
            if (Functions.TypeOf(items) == "object") {
                return _stringValueOrNull(items, dataField._name);
            }
            return null;
        }
        public static double? _toNumberItem(INumberDataField dataField, object items) {
            if (items == null) {
                return null;
            }
            if (Array.isArray(items)) {
                foreach (var item in Extensions.asArray<object>(items)) {
                    double? value = _numberValueOrNull(item, dataField._name);
                    // HasValue is used, so a value of 0 still counts as found and stops the
                    // search.
                    if (value.HasValue) {
                        return value;
                    }
                }
                return null;
            }
            if (Functions.TypeOf(items) == "object") {
                return _numberValueOrNull(items, dataField._name);
            }
            return null;
        }
        public static bool? _toBooleanItem(IBooleanDataField dataField, object items) {
            if (items == null) {
                return null;
            }
            if (Array.isArray(items)) {
                foreach (var item in Extensions.asArray<object>(items)) {
                    bool? value = _boolValueOrNull(item, dataField._name);
                    // A stored false counts as found here, because only HasValue is tested, not
                    // the bool itself.
                    if (value.HasValue) {
                        return value;
                    }
                }
                return null;
            }
            if (Functions.TypeOf(items) == "object") {
                return _boolValueOrNull(items, dataField._name);
            }
            return null;
        }
        public static Date _toDateItem(IDateDataField dataField, object items) {
            if (items == null) {
                return null;
            }
            if (Array.isArray(items)) {
                foreach (var item in Extensions.asArray<object>(items)) {
                    // The field's parser is fetched again for each entry and used for string
                    // values.
                    Date value = _dateValueOrNull(item, dataField._name, dataField._dateParser());
                    if (value != null) {
                        return value;
                    }
                }
                return null;
            }
            if (Functions.TypeOf(items) == "object") {
                return _dateValueOrNull(items, dataField._name, dataField._dateParser());
            }
            return null;
        }
        public static DataValueType _toNullItem(INullDataField dataField, object items) {
            // Ignores both arguments.
            return null;
        }
    }
}
