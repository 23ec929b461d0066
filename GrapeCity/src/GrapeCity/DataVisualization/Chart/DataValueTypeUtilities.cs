/*
 * Converts between raw values and DataValueType wrappers, and offers type checks, conversions and
 * equality for them. _toDataValueType wraps booleans, numbers, strings and dates. _toAnyObject and
 * _toObjectItem unwrap them again, and a date comes back as its numeric valueOf rather than as a
 * Date. The strict _to* conversions raise InvalidArgument when the wrapped type does not match.
 * _DataValueTypeEqualityComparer exposes shared comparer instances whose equality goes through
 * _DataValueTypeExtension._equalsWith.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataValueTypeEqualityComparer : IEqualityComparer<DataValueType>
    {
        /// <summary>
        /// Shared instance, which is also the element comparer passed to the array comparer below.
        /// </summary>
        public static readonly _DataValueTypeEqualityComparer _dataValueTypeEqualityComparer;
        public static readonly _ArrayEqualityComparer<DataValueType> _dataValueTypeArrayEqualityComparer;

        public bool _equalsWith(DataValueType a, DataValueType b)
        {
            return _DataValueTypeExtension._equalsWith(a, b);
        }
        public _DataValueTypeEqualityComparer()
        {
        }
        static _DataValueTypeEqualityComparer()
        {
            // This must run before the next line, because the array comparer receives this field,
            // which would still be null if the two lines were swapped.
            _dataValueTypeEqualityComparer = new _DataValueTypeEqualityComparer();
            _dataValueTypeArrayEqualityComparer = new _ArrayEqualityComparer<DataValueType>(_dataValueTypeEqualityComparer);
        }
    }
    public class _DataValueTypeExtension
    {
        /// <summary>to the most proper type.
        ///precedence: null -> DataValueType -> boolean -> number -> string -> date -> null
        ///</summary>
        /// <param name="value">any object.
        ///</param>
        public static DataValueType _toDataValueType(object value)
        {
            if (value == null)
            {
                return null;
            }
            // An existing wrapper is returned as it is, not wrapped a second time.
            DataValueType valueTyped = value as DataValueType;
            if (valueTyped != null)
            {
                return valueTyped;
            }
            string type = Functions.TypeOf(value);
            if (type == "boolean")
            {
                return new DataValueType(value);
            }
            if (type == "number")
            {
                return new DataValueType(value);
            }
            if (type == "string")
            {
                return new DataValueType(value);
            }
            // Dates are tested after the typeof checks, and any value that passes none of the
            // tests yields null.
            if (_AnyTypeExtension._isDate(value))
            {
                return new DataValueType(value);
            }
            return null;
        }
        /// <summary>to the original javascript object the parameter contains</summary>
        /// <param name="value">A DataValueType object.
        ///</param>
        public static object _toAnyObject(DataValueType value)
        {
            if (value == null)
            {
                return null;
            }
            string type = value.Type;
            // Numbers and dates both come back through valueOf, so a date is returned as its
            // numeric value and not as a Date object.
            if (type == "number")
            {
                return value.valueOf();
            }
            if (type == "date")
            {
                return value.valueOf();
            }
            if (type == "string")
            {
                return value.toString();
            }
            if (type == "boolean")
            {
                return value.Value;
            }
            // Any other Type yields null, the same as null input.
            return null;
        }
        public static Dictionary<string, object> _toObjectItem(Dictionary<string, DataValueType> item)
        {
            // Builds a new dictionary with the same keys and leaves the input unchanged, and each
            // null value maps to null.
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (KeyValuePair<string, DataValueType> pair in item)
            {
                result[pair.Key] = _DataValueTypeExtension._toAnyObject(pair.Value);
            }
            return result;
        }
        public static bool _isBoolean(DataValueType value)
        {
            // Classifies through Functions.TypeOf on the wrapper, whereas _isDate below tests the
            // wrapped Value directly and returns false for null.
            return Functions.TypeOf(value) == "boolean";
        }
        public static bool _isDate(DataValueType value)
        {
            if (value == null)
            {
                return false;
            }
            return value.Value is Date;
        }
        public static bool _isNumber(DataValueType value)
        {
            return Functions.TypeOf(value) == "number";
        }
        public static bool _isString(DataValueType value)
        {
            return Functions.TypeOf(value) == "string";
        }
        public static bool _toBool(DataValueType value)
        {
            if (value == null)
            {
                return false;
            }
            string type = value.Type;
            if (type == "number")
            {
                double number = value.valueOf();
                // Both 0 and NaN give false, while 2.5 or -1 gives true.
                return number != 0 && !Functions.isNaN(number);
            }
            if (type == "date")
            {
                // Any date counts as true, whatever its value.
                return true;
            }
            if (type == "string")
            {
                // Only the empty string is false, so " " or "0" gives true.
                return value.toString() != "";
            }
            if (type == "boolean")
            {
                return (bool)value.Value;
            }
            // A wrapper whose Type is none of the four raises InvalidArgument instead of
            // defaulting.
            throw new RuntimeError(ErrorCode.InvalidArgument , value);
        }
        public static Date _toDate(DataValueType value)
        {
            // Expects a non-null value, and a value that does not hold a Date raises
            // InvalidArgument.
            if (value.Value is Date)
            {
                return (Date)value;
            }
            throw new RuntimeError(ErrorCode.InvalidArgument , value);
        }
        public static double _toNumber(DataValueType value)
        {
            // A number-typed wrapper is cast, and any other type raises InvalidArgument, so a
            // numeric string is not parsed.
            if (Functions.TypeOf(value) == "number")
            {
                return (double)value;
            }
            throw new RuntimeError(ErrorCode.InvalidArgument , value);
        }
        public static string _toString(DataValueType value)
        {
            // A string-typed wrapper is cast, and numbers or dates are not turned into text but
            // raise InvalidArgument.
            if (Functions.TypeOf(value) == "string")
            {
                return (string)value;
            }
            throw new RuntimeError(ErrorCode.InvalidArgument , value);
        }
        public static bool _equalsWith(DataValueType a, DataValueType b)
        {
            return DataValueType.Equals(a, b);
        }
    }
}
