/*
 * Classifies, converts and compares loosely typed values. Every converter and Compare first calls
 * GetValue, which unwraps a DataValueType to its Value and a Date to its localDateTime, so the
 * checks below only see plain CLR values. The Is* methods trust a DataValueType's Type tag instead
 * of inspecting its payload. Conversions fall back to 0, NaN, false or null rather than throwing
 * in most cases, while Compare returns -2 when it finds no ordering between two values.
 */
using System;
using System.Globalization;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.TypeScript
{
    public class ObjectUtil
    {
        internal static bool IsNumberType(System.Type type)
        {
            return ObjectUtil.IsNumericType(type);
        }

        /// <summary>
        /// Matches the exact runtime type only, so char, bool and enums count as non-numeric even
        /// though they convert to numbers.
        /// </summary>
        internal static bool IsNumericType(System.Type type)
        {
            return type == typeof(double)
                || type == typeof(int)
                || type == typeof(float)
                || type == typeof(decimal)
                || type == typeof(long)
                || type == typeof(short)
                || type == typeof(sbyte)
                || type == typeof(ulong)
                || type == typeof(uint)
                || type == typeof(ushort)
                || type == typeof(byte);
        }

        internal static bool IsNumericValue(object value)
        {
            if (value == null)
                return false;

            return ObjectUtil.IsNumericType(value.GetType());
        }

        internal static bool IsStringValue(object value)
        {
            if (value == null)
                return false;

            return value.GetType() == typeof(string);
        }

        internal static bool IsBooleanValue(object value)
        {
            if (value == null)
                return false;

            return value.GetType() == typeof(bool);
        }

        internal static bool IsDateTimeValue(object value)
        {
            if (value == null)
                return false;

            return value.GetType() == typeof(System.DateTime);
        }

        /// <summary>
        /// For a DataValueType the answer comes from its Type tag alone, for example "number", so
        /// the wrapped Value is never inspected.
        /// </summary>
        public static bool IsNumber(object obj)
        {
            if (obj is DataValueType dataValue)
                return dataValue.Type == "number";

            return ObjectUtil.IsNumericValue(obj);
        }

        public static bool IsString(object obj)
        {
            if (obj is DataValueType dataValue)
                return dataValue.Type == "string";

            return ObjectUtil.IsStringValue(obj);
        }

        public static bool IsBoolean(object obj)
        {
            if (obj is DataValueType dataValue)
                return dataValue.Type == "boolean";

            return ObjectUtil.IsBooleanValue(obj);
        }

        /// <summary>
        /// A Date instance and a boxed DateTime both count as dates, but a DateTimeOffset does not.
        /// </summary>
        public static bool IsDate(object obj)
        {
            if (obj is DataValueType dataValue)
                return dataValue.Type == "date";

            if (obj is Date)
                return true;

            return ObjectUtil.IsDateTimeValue(obj);
        }

        /// <summary>
        /// Null becomes 0.0 and true becomes 1. An unparseable string or an unrecognised object
        /// becomes NaN, so callers must check for NaN and not for 0.
        /// </summary>
        public static double ToDouble(object obj)
        {
            object value = ObjectUtil.GetValue(obj);

            if (value == null)
                return 0.0;

            if (ObjectUtil.IsNumericValue(value))
                return System.Convert.ToDouble(value);

            if (ObjectUtil.IsStringValue(value))
            {
                double parsed;
                if (Functions.TryParse(System.Convert.ToString(value), out parsed))
                    return parsed;

                return double.NaN;
            }

            if (ObjectUtil.IsBooleanValue(value))
                return System.Convert.ToBoolean(value) ? 1 : 0;

            if (ObjectUtil.IsDateTimeValue(value))
                return new Date(System.Convert.ToDateTime(value), (TimeZoneInfo)null).valueOf();

            return double.NaN;
        }

        public static int ToInt32(object obj)
        {
            return System.Convert.ToInt32(ObjectUtil.ToDouble(obj));
        }

        /// <summary>
        /// Null gives the text "null" instead of an empty string.
        /// </summary>
        public static string ToString(object obj)
        {
            if (obj == null)
                return "null";

            if (obj is DataValueType dataValue)
                return dataValue.toString();

            if (obj is Date date)
                return Extensions.toString(date);

            if (obj is bool)
                return (bool)obj ? "true" : "false";

            // Doubles use the invariant culture, so 1.5 always prints as "1.5". Other types fall
            // through to Convert.ToString, which follows the current culture.
            if (obj is double)
                return ((double)obj).ToString(CultureInfo.InvariantCulture);

            return System.Convert.ToString(obj);
        }

        /// <summary>
        /// Null, false, 0, NaN and the empty string give false. Any other non-null value, including
        /// any object type, gives true.
        /// </summary>
        public static bool ToBoolean(object obj)
        {
            object value = ObjectUtil.GetValue(obj);

            if (value == null)
                return false;

            if (ObjectUtil.IsBooleanValue(value))
                return System.Convert.ToBoolean(value);

            if (ObjectUtil.IsNumericValue(value))
            {
                double number = System.Convert.ToDouble(value);
                if (number == 0.0)
                    return false;

                return !double.IsNaN(number);
            }

            if (ObjectUtil.IsStringValue(value))
                return !string.IsNullOrEmpty(System.Convert.ToString(value));

            return true;
        }

        public static Date ToDate(object obj)
        {
            // An existing Date is returned as is. Anything that does not unwrap to a DateTime
            // gives null.
            if (obj is Date)
                return (Date)obj;

            object value = ObjectUtil.GetValue(obj);

            if (ObjectUtil.IsDateTimeValue(value))
                return new Date(System.Convert.ToDateTime(value), (TimeZoneInfo)null);

            return null;
        }

        public static System.DateTime ToDateTime(object obj)
        {
            // Because of Convert.ToDateTime, a null value gives DateTime.MinValue and a string is
            // parsed with the current culture.
            return System.Convert.ToDateTime(ObjectUtil.GetValue(obj));
        }

        public static int Compare(object x, object y)
        {
            x = ObjectUtil.GetValue(x);
            y = ObjectUtil.GetValue(y);

            // This compares references, so two separately boxed equal numbers do not match here
            // and are handled further down.
            if (x == y)
                return 0;

            bool xIsString = ObjectUtil.IsStringValue(x);
            bool yIsString = ObjectUtil.IsStringValue(y);
            bool xIsNull = x == null;
            bool yIsNull = y == null;

            // Two strings are compared only through String.a, and numeric parsing is never tried
            // for them.
            if (xIsString && yIsString)
                return String.a(ObjectUtil.ToString(x), ObjectUtil.ToString(y));

            if (xIsNull && yIsNull)
                return 0;

            // A string against a null gives -2 whichever way round they are.
            if (xIsString && yIsNull)
                return -2;

            if (xIsNull && yIsString)
                return -2;

            // Booleans and dates are turned into numbers here, so later steps can order them
            // against numbers.
            if (ObjectUtil.IsBooleanValue(x))
                x = System.Convert.ToBoolean(x) ? 1 : 0;

            if (ObjectUtil.IsBooleanValue(y))
                y = System.Convert.ToBoolean(y) ? 1 : 0;

            if (ObjectUtil.IsDateTimeValue(x))
                x = new Date(System.Convert.ToDateTime(x), (TimeZoneInfo)null).valueOf();

            if (ObjectUtil.IsDateTimeValue(y))
                y = new Date(System.Convert.ToDateTime(y), (TimeZoneInfo)null).valueOf();

            System.Type xType = x == null ? null : x.GetType();
            System.Type yType = y == null ? null : y.GetType();

            // The IComparable path runs only when the types match or are assignable. Comparing int
            // 3 with double 3.0 skips it and reaches the numeric branch below.
            if (x is IComparable xComparable && (xType == yType || xType.IsAssignableFrom(yType)))
                return xComparable.CompareTo(y);

            // The result is negated because y is the receiver here, which keeps the sign relative
            // to x.
            if (y is IComparable yComparable && (yType == xType || yType.IsAssignableFrom(xType)))
                return -yComparable.CompareTo(x);

            bool xIsNumber = ObjectUtil.IsNumericValue(x);
            bool yIsNumber = ObjectUtil.IsNumericValue(y);

            // When neither side is numeric, the values are checked only for equality and cannot be
            // ordered.
            if (!(xIsNumber || yIsNumber))
                return object.Equals(x, y) ? 0 : -2;

            // Null counts as 0 against a number, so Compare(null, 5) gives -1.
            if (x == null)
                x = 0;

            if (y == null)
                y = 0;

            xIsNumber = ObjectUtil.IsNumericValue(x);
            yIsNumber = ObjectUtil.IsNumericValue(y);

            if (xIsNumber && yIsNumber)
            {
                double xNumber = System.Convert.ToDouble(x);
                double yNumber = System.Convert.ToDouble(y);
                if (xNumber == yNumber)
                    return 0;

                return xNumber > yNumber ? 1 : -1;
            }

            double parsed;

            // A numeric string on one side is parsed. For example, Compare(5, "7") gives -1 if
            // Functions.TryParse yields 7.
            if (xIsNumber && ObjectUtil.IsString(y) && Functions.TryParse(ObjectUtil.ToString(y), out parsed))
            {
                double xNumber = System.Convert.ToDouble(x);
                if (xNumber == parsed)
                    return 0;

                return xNumber > parsed ? 1 : -1;
            }

            if (yIsNumber && ObjectUtil.IsString(x) && Functions.TryParse(ObjectUtil.ToString(x), out parsed))
            {
                double yNumber = System.Convert.ToDouble(y);
                if (parsed == yNumber)
                    return 0;

                return parsed > yNumber ? 1 : -1;
            }

            // An unparseable string against a number gives -2.
            return -2;
        }

        /// <summary>
        /// The unwrap order matters. A DataValueType whose Value is a Date ends up as that Date's
        /// localDateTime.
        /// </summary>
        public static object GetValue(object obj)
        {
            if (obj == null)
                return null;

            if (obj is DataValueType dataValue)
                obj = dataValue.Value;

            if (obj is Date date)
                obj = date.localDateTime;

            return obj;
        }

        public ObjectUtil()
        {
        }
    }
}
