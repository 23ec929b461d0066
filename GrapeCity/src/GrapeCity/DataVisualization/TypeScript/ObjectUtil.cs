using System;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.TypeScript
{
    public class ObjectUtil
    {
        internal static bool IsNumericClrType(Type type)
        {
            return IsNumericType(type);
        }

        /// <summary>
        /// Only these eleven exact types count as numeric, so char, enums and any other type return
        /// false.
        /// </summary>
        internal static bool IsNumericType(Type type)
        {
            return type == typeof(double)
                || type == typeof(int)
                || type == typeof(long)
                || type == typeof(float)
                || type == typeof(decimal)
                || type == typeof(short)
                || type == typeof(byte)
                || type == typeof(sbyte)
                || type == typeof(uint)
                || type == typeof(ulong)
                || type == typeof(ushort);
        }

        /// <summary>
        /// Null is never a number; the check uses the runtime type of the boxed value.
        /// </summary>
        internal static bool IsNumberValue(object value)
        {
            if (value == null)
            {
                return false;
            }

            return ObjectUtil.IsNumericType(value.GetType());
        }

        internal static bool IsStringValue(object value)
        {
            if (value == null)
            {
                return false;
            }

            return value.GetType() == typeof(string);
        }

        internal static bool IsBooleanValue(object value)
        {
            if (value == null)
            {
                return false;
            }

            return value.GetType() == typeof(bool);
        }

        /// <summary>
        /// Only DateTime matches, so a DateTimeOffset or a Date object returns false here.
        /// </summary>
        internal static bool IsDateValue(object value)
        {
            if (value == null)
            {
                return false;
            }

            return value.GetType() == typeof(DateTime);
        }

        public static bool IsNumber(object obj)
        {
            // A wrapper is judged only by its Type tag and not by its Value, so a wrapper tagged
            // "number" counts as a number whatever it holds.
            return obj is DataValueType ? ((DataValueType)obj).Type == "number" : ObjectUtil.IsNumberValue(obj);
        }

        public static bool IsString(object obj)
        {
            return obj is DataValueType ? ((DataValueType)obj).Type == "string" : ObjectUtil.IsStringValue(obj);
        }

        public static bool IsBoolean(object obj)
        {
            return obj is DataValueType ? ((DataValueType)obj).Type == "boolean" : ObjectUtil.IsBooleanValue(obj);
        }

        public static bool IsDate(object obj)
        {
            if (obj is DataValueType)
            {
                DataValueType dataValue = (DataValueType)obj;
                if (dataValue != null)
                {
                    return dataValue.Type == "date";
                }
            }

            // A bare Date counts as a date even though it carries no Type tag; after that, only a
            // raw DateTime qualifies.
            if (obj is Date)
            {
                return true;
            }

            return ObjectUtil.IsDateValue(obj);
        }

        /// <summary>
        /// Falls through by category after unwrapping: null gives 0, true gives 1, a number is
        /// widened, a DateTime becomes Date.valueOf(), and a string goes through
        /// Functions.TryParse. Every other value, and any string that fails to parse, gives NaN;
        /// for example "abc" gives NaN.
        /// </summary>
        public static double ToDouble(object obj)
        {
            object value = GetValue(obj);
            if (value == null)
            {
                return 0d;
            }

            if (ObjectUtil.IsBooleanValue(value))
            {
                return ((bool)value) ? 1 : 0;
            }

            if (ObjectUtil.IsNumberValue(value))
            {
                return Convert.ToDouble(value);
            }

            if (ObjectUtil.IsDateValue(value))
            {
                return new Date(Convert.ToDateTime(value)).valueOf();
            }

            if (ObjectUtil.IsStringValue(value))
            {
                double number;
                if (Functions.TryParse(Convert.ToString(value), out number))
                {
                    return number;
                }
            }

            return double.NaN;
        }

        public static int ToInt32(object obj)
        {
            // Convert.ToInt32 on a double rounds half to even (2.5 gives 2) and throws
            // OverflowException for NaN or out-of-range values, so an unparsable string throws
            // here.
            return Convert.ToInt32(ObjectUtil.ToDouble(obj));
        }

        public static string ToString(object obj)
        {
            if (obj == null)
            {
                // Null becomes the literal text "null", not an empty string.
                return "null";
            }

            DataValueType dataValue = obj as DataValueType;
            if (dataValue != null) return dataValue.toString();
            Date date = obj as Date;
            if (date != null) return Extensions.toString(date);
            if (obj is bool)
            {
                return ((bool)obj) ? "true" : "false";
            }

            if (obj is double)
            {
                var dbl = (double)obj;
                // Invariant culture makes 1.5 print as "1.5" in every locale; other numeric types
                // fall through to Convert.ToString, which follows the current culture.
                return dbl.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return Convert.ToString(obj);
        }

        /// <summary>
        /// Null, false, 0 (including -0), NaN and the empty string are false, and everything else
        /// is true. The string "0" is true because only emptiness is tested, and a DateTime is also
        /// true.
        /// </summary>
        public static bool ToBoolean(object obj)
        {
            object value = GetValue(obj);
            if (value == null)
            {
                return false;
            }

            if (ObjectUtil.IsBooleanValue(value))
            {
                return Convert.ToBoolean(value);
            }

            if (ObjectUtil.IsNumberValue(value))
            {
                double number = Convert.ToDouble(value);
                if (number == 0)
                {
                    return false;
                }

                if (double.IsNaN(number))
                {
                    return false;
                }

                return true;
            }
            else if (ObjectUtil.IsStringValue(value))
            {
                return !string.IsNullOrEmpty(Convert.ToString(value));
            }

            return true;
        }

        /// <summary>
        /// A Date is returned as the same instance. Otherwise only an unwrapped DateTime is
        /// converted, and anything else, strings included, yields null.
        /// </summary>
        public static Date ToDate(object obj)
        {
            if (obj is Date)
            {
                return (Date)obj;
            }

            object value = GetValue(obj);
            if (ObjectUtil.IsDateValue(value))
            {
                return new Date(Convert.ToDateTime(value));
            }

            return null;
        }

        public static DateTime ToDateTime(object obj)
        {
            // Convert.ToDateTime gives DateTime.MinValue for null, parses strings with the current
            // culture, and throws for types it cannot convert.
            return Convert.ToDateTime(GetValue(obj));
        }

        /// <summary>
        /// Returns 0, 1 or -1 for ordered pairs, or -2 when the pair cannot be ordered. Callers
        /// must treat -2 as distinct from "less than".
        /// </summary>
        public static int Compare(object x, object y)
        {
            x = GetValue(x);
            y = GetValue(y);
            // This is reference equality on boxed objects, so two separately boxed 5s are not
            // caught here and are compared further down.
            if (x == y)
            {
                return 0;
            }

            var xIsString = ObjectUtil.IsStringValue(x);
            var yIsString = ObjectUtil.IsStringValue(y);
            var xIsNull = x == null;
            var yIsNull = y == null;

            if (xIsString && yIsString)
            {
                return String.LocaleCompare(ObjectUtil.ToString(x), ObjectUtil.ToString(y));
            }

            if (xIsNull && yIsNull)
            {
                return 0;
            }

            // A string against null is unordered in either position, so this is not a sort order
            // and the result is not antisymmetric.
            if (xIsString && yIsNull)
            {
                return -2;
            }

            if (xIsNull && yIsString)
            {
                return -2;
            }

            // Booleans become 1 or 0 and DateTimes become Date.valueOf() numbers, so both can be
            // ordered against plain numbers below.
            if (ObjectUtil.IsBooleanValue(x))
            {
                x = Convert.ToBoolean(x) ? 1 : 0;
            }

            if (ObjectUtil.IsBooleanValue(y))
            {
                y = Convert.ToBoolean(y) ? 1 : 0;
            }

            if (ObjectUtil.IsDateValue(x))
            {
                x = new Date(Convert.ToDateTime(x)).valueOf();
            }

            if (ObjectUtil.IsDateValue(y))
            {
                y = new Date(Convert.ToDateTime(y)).valueOf();
            }

            Type xType = x == null ? null : x.GetType();
            Type yType = y == null ? null : y.GetType();

            // CompareTo is used only when y's type is the same as x's or derives from it. For
            // example, int 3 and int 5 give -1, but int 3 against long 5 skips this path.
            if (x is IComparable)
            {
                if (xType == yType || xType.IsAssignableFrom(yType))
                {
                    return ((IComparable)x).CompareTo(y);
                }
            }

            if (y is IComparable)
            {
                if (yType == xType || yType.IsAssignableFrom(xType))
                {
                    // The result is negated so it still reads from x's side.
                    return -((IComparable)y).CompareTo(x);
                }
            }

            var xIsNumber = ObjectUtil.IsNumberValue(x);
            var yIsNumber = ObjectUtil.IsNumberValue(y);

            // When neither side is numeric, the only outcomes are equal (0) or unordered (-2).
            if (!(xIsNumber || yIsNumber))
            {
                if (object.Equals(x, y))
                {
                    return 0;
                }

                return -2;
            }

            // Null counts as 0 once the other side is numeric, so Compare(null, 5) compares 0 with
            // 5 and gives -1.
            if (x == null)
            {
                x = 0;
            }

            if (y == null)
            {
                y = 0;
            }

            xIsNumber = ObjectUtil.IsNumberValue(x);
            yIsNumber = ObjectUtil.IsNumberValue(y);

            // Mixed numeric types compare as doubles; for example int 2 against double 2.5 gives
            // -1.
            if (xIsNumber && yIsNumber)
            {
                var xDouble = ObjectUtil.ToDouble(x);
                var yDouble = ObjectUtil.ToDouble(y);
                if (xDouble == yDouble)
                {
                    return 0;
                }

                return xDouble > yDouble ? 1 : -1;
            }

            double yNumber;
            // A number against a parsable string compares numerically; for example 10 against "9"
            // gives 1.
            if (xIsNumber && IsString(y) && Functions.TryParse(ObjectUtil.ToString(y), out yNumber))
            {
                var xDouble = ObjectUtil.ToDouble(x);
                if (xDouble == yNumber)
                {
                    return 0;
                }

                return xDouble > yNumber ? 1 : -1;
            }

            double xNumber;
            if (yIsNumber && IsString(x) && Functions.TryParse(ObjectUtil.ToString(x), out xNumber))
            {
                var yDouble = ObjectUtil.ToDouble(y);
                if (xNumber == yDouble)
                {
                    return 0;
                }

                return xNumber > yDouble ? 1 : -1;
            }

            // Any other pairing, such as a number against "abc", is unordered.
            return -2;
        }

        /// <summary>
        /// The order matters: a DataValueType is unwrapped before the Date check, so a wrapper
        /// holding a Date loses both layers. Only one wrapper level is removed.
        /// </summary>
        public static object GetValue(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            DataValueType dataValue = obj as DataValueType;
            if (dataValue != null)
            {
                obj = dataValue.Value;
            }

            Date date = obj as Date;
            if (date != null)
            {
                obj = date.localDateTime;
            }

            return obj;
        }
    }
}
