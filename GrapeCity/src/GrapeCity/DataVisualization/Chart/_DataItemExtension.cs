/*
 * Reads typed values out of loosely typed data records for chart fields. Each accessor looks up a
 * named property through _NativeExtension.getPropertyValue and wraps it as a DataValueType. It
 * then checks the runtime type name and returns the value only when that type matches, and null
 * otherwise. _toItem unwraps bin fields to the field they came from, then hands off to the
 * converter for the field's kind. Each converter takes either one record or an array of records,
 * and for an array returns the first match found in order. No state is kept between calls.
 */
using Extensions = GrapeCity.DataVisualization.TypeScript.Extensions;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataItemExtension
    {
        // start _DataItemExtension
        public static DataValueType _dataValue(object item, string fileName)
        {
            // Every accessor below starts from this lookup, so a change here changes them all.
            return _DataValueTypeExtension._toDataValueType(_NativeExtension.getPropertyValue(item, fileName));
        } // end _dataValue

        public static bool? _boolValueOrNull(object item, string fileName)
        {
            var value = _dataValue(item, fileName);

            // A null value gives null. A value whose type is "boolean" gives true or false. Any
            // other type, such as the number 1 or the string "true", gives null and is never
            // coerced.
            return value == null
                ? null
                : Functions.TypeOf(value) == "boolean"
                ? (bool?)(value == (DataValueType)true)
                : null;
        } // end _boolValueOrNull

        public static Date _dateValueOrNull(object item, string fileName, IDateStringParser dateStringParser)
        {
            var value = _dataValue(item, fileName);

            // A real date is converted and returned. A string goes to the parser, and the parser's
            // result, which may be null, is returned. For strings the parser is dereferenced, so
            // callers must supply one whenever the property may hold text.
            return value == null
                ? null
                : _DataValueTypeExtension._isDate(value)
                ? _DataValueTypeExtension._toDate(value)
                : Functions.TypeOf(value) == "string"
                ? dateStringParser._parseDate((string)value)
                : null;
        } // end _dateValueOrNull

        public static string _stringValueOrNull(object item, string fileName)
        {
            var value = _dataValue(item, fileName);

            // Only true strings pass, so a number such as 5 yields null rather than "5".
            return value == null
                ? null
                : Functions.TypeOf(value) == "string"
                ? (string)value
                : null;
        } // end _stringValueOrNull

        public static double? _numberValueOrNull(object item, string fileName)
        {
            var value = _dataValue(item, fileName);

            // Only values of type "number" pass; numeric strings such as "5" yield null.
            return value == null
                ? null
                : Functions.TypeOf(value) == "number"
                ? (double?)(double)value
                : null;
        } // end _numberValueOrNull

        /// <summary>
        /// Keeps whichever supported type the value has, rather than demanding one type.
        /// </summary>
        public static DataValueType _dataValueOrNull(object item, string fileName, IDateStringParser dateStringParser = null)
        {
            var value = _dataValue(item, fileName);

            if (value == null)
            {
                return null;
            }

            // The checks run in a fixed order: boolean, date, string, number.
            if (Functions.TypeOf(value) == "boolean")
            {
                return (DataValueType)(value == (DataValueType)true);
            }

            if (_AnyTypeExtension._isDate(value))
            {
                return (DataValueType)_AnyTypeExtension._toDate(value);
            }

            // With a parser, a string it accepts comes back as a date. A string it rejects, or any
            // string when no parser is given, is kept as text.
            if (Functions.TypeOf(value) == "string")
            {
                if (dateStringParser != null)
                {
                    var date = dateStringParser._parseDate((string)value);

                    if (date != null)
                    {
                        return (DataValueType)date;
                    }
                }

                return (DataValueType)(string)value;
            }

            if (Functions.TypeOf(value) == "number")
            {
                return (DataValueType)(double)value;
            }

            // Any other type name ends here as null.
            return null;
        } // end _dataValueOrNull

        public static DataValueType _toItem(IDataField dataField, object items)
        {
            // Bin fields are unwrapped first so that the type checks below see the underlying
            // field kind.
            dataField = _getDataField(dataField);

            // The first interface that matches wins, so a field implementing several kinds is read
            // as a number before string, date or boolean.
            if (dataField is INumberDataField)
            {
                return (DataValueType)_toNumberItem(dataField as INumberDataField, items);
            }

            if (dataField is IStringDataField)
            {
                return (DataValueType)_toStringItem(dataField as IStringDataField, items);
            }

            if (dataField is IDateDataField)
            {
                return (DataValueType)_toDateItem(dataField as IDateDataField, items);
            }

            if (dataField is IBooleanDataField)
            {
                return (DataValueType)_toBooleanItem(dataField as IBooleanDataField, items);
            }

            if (dataField is INullDataField)
            {
                return _toNullItem(dataField as INullDataField, items);
            }

            // A field of none of these kinds yields null.
            return null;
        } // end _toItem

        public static IDataField _getDataField(IDataField dataField)
        {
            if (dataField is IBinDataField)
            {
                // Recursion unwraps bins nested inside bins down to a field that is not a bin.
                return _getDataField((dataField as IBinDataField).originalField());
            }

            return dataField;
        } // end _getDataField

        public static string _toStringItem(IStringDataField dataField, object items)
        {
            if (items is null)
            {
                return null;
            }

            // For an array, records are scanned in order until one holds a string under the
            // field's name. For example, with [{n: 3}, {n: "a"}] and field n, the first record
            // gives null (a number) and the loop returns "a". If no record matches, null is
            // returned.
            if (Array.isArray(items))
            {
                var result = (string)null;

                foreach (object item in Extensions.asArray<object>(items))
                {
                    result = _stringValueOrNull(item, dataField._name);

                    if (result != null)
                    {
                        break;
                    }
                }

                return result;
            }

            // A single record is read directly. Any other non-null value, such as a bare string,
            // gives null.
            if (Functions.TypeOf(items) == "object")
            {
                return _stringValueOrNull(items, dataField._name);
            }

            return null;
        } // end _toStringItem

        public static double? _toNumberItem(INumberDataField dataField, object items)
        {
            if (items is null)
            {
                // default for double? is null, the same as the other no-match returns.
                return default;
            }

            if (Array.isArray(items))
            {
                var result = (double?)null;

                foreach (object item in Extensions.asArray<object>(items))
                {
                    result = _numberValueOrNull(item, dataField._name);

                    // HasValue tests presence, so a record holding 0 stops the scan just like any
                    // other number.
                    if (result.HasValue)
                    {
                        break;
                    }
                }

                return result;
            }

            if (Functions.TypeOf(items) == "object")
            {
                return _numberValueOrNull(items, dataField._name);
            }

            return null;
        } // end _toNumberItem

        public static bool? _toBooleanItem(IBooleanDataField dataField, object items)
        {
            if (items is null)
            {
                return default;
            }

            if (Array.isArray(items))
            {
                var result = (bool?)null;

                foreach (object item in Extensions.asArray<object>(items))
                {
                    result = _boolValueOrNull(item, dataField._name);

                    // A stored false also counts as a found value and ends the scan.
                    if (result.HasValue)
                    {
                        break;
                    }
                }

                return result;
            }

            if (Functions.TypeOf(items) == "object")
            {
                return _boolValueOrNull(items, dataField._name);
            }

            return null;
        } // end _toBooleanItem

        public static Date _toDateItem(IDateDataField dataField, object items)
        {
            if (items is null)
            {
                return null;
            }

            if (Array.isArray(items))
            {
                var result = (Date)null;

                foreach (object item in Extensions.asArray<object>(items))
                {
                    // The field's parser is fetched again for each record and passed through, so
                    // string dates in every record are parsed.
                    result = _dateValueOrNull(item, dataField._name, dataField._dateParser());

                    if (result != null)
                    {
                        break;
                    }
                }

                return result;
            }

            if (Functions.TypeOf(items) == "object")
            {
                return _dateValueOrNull(items, dataField._name, dataField._dateParser());
            }

            return null;
        } // end _toDateItem

        public static DataValueType _toNullItem(INullDataField dataField, object items)
        {
            // Null-kind fields always produce null, whatever items holds.
            return null;
        } // end _toNullItem
    } // end _DataItemExtension
}
