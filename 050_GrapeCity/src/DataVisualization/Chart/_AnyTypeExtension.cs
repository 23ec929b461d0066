using System;
using System.Text;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AnyTypeExtension
    {
        #region basic judgement
        public static bool _isBoolean(object value)
        {
            return ObjectUtil.IsBoolean(value);
        }

        public static bool _isDate(object value)
        {
            return ObjectUtil.IsDate(value);
        }

        public static bool _isNumber(object value)
        {
            return ObjectUtil.IsNumber(value);
        }

        public static bool _isString(object value)
        {
            return ObjectUtil.IsString(value);
        }

        #endregion

        #region type cast
        /// <summary>
        /// Null is tested before the type, so a null raises UnexpectedNullValue rather than
        /// NumberRequired, and a value _isNumber rejects is not coerced but fails with the value
        /// passed as a message argument.
        /// </summary>
        public static double _toNumber(object value)
        {
            if (value == null)
            {
                throw new RuntimeError(ErrorCode.UnexpectedNullValue);
            }

            if (!_isNumber(value))
            {
                throw new RuntimeError(ErrorCode.NumberRequired, value);
            }

            return ObjectUtil.ToDouble(value);
        }

        /// <summary>
        /// Same null-then-type order, and anything _isString rejects raises StringRequired instead
        /// of being converted.
        /// </summary>
        public static string _toString(object value)
        {
            if (value == null)
            {
                throw new RuntimeError(ErrorCode.UnexpectedNullValue);
            }

            if (!_isString(value))
            {
                throw new RuntimeError(ErrorCode.StringRequired, value);
            }

            return ObjectUtil.ToString(value);
        }

        /// <summary>
        /// Same order again; values _isDate rejects raise DateRequired.
        /// </summary>
        public static Date _toDate(object value)
        {
            if (value == null)
            {
                throw new RuntimeError(ErrorCode.UnexpectedNullValue);
            }

            if (!_isDate(value))
            {
                throw new RuntimeError(ErrorCode.DateRequired, value);
            }

            return ObjectUtil.ToDate(value);
        }

        /// <summary>
        /// Only string and number JSON elements can match, and every other kind returns null. A
        /// string must exactly match a member name, and a number must equal a defined member value.
        /// </summary>
        public static int? _toEnumValueOrNull(JsonElement value, Type enumType)
        {

            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    var strValue = value.GetString();
                    if (Enum.IsDefined(enumType, strValue))
                        return (int)Enum.Parse(enumType, strValue);
                    break;
                case JsonValueKind.Number:
                    var intValue = value.GetInt32();
                    if (Enum.IsDefined(enumType, intValue))
                        return intValue;
                    break;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Returns null for an undefined name, where Enum.Parse alone would throw.
        /// </summary>
        public static int? _toEnumValueOrNull(string value, Type enumType)
        {
            if (Enum.IsDefined(enumType, value))
                return (int)Enum.Parse(enumType, value);
            return null;
        }

        public static int? _toEnumValueOrNull(double value, Type enumType)
        {
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 becomes 2
            // and 2.6 becomes 3 before the IsDefined check.
            int intValue = Convert.ToInt32(value);
            if (Enum.IsDefined(enumType, intValue))
                return intValue;
            return null;
        }

        #endregion

        #region operation on any
        /// <summary>
        /// Returns a bool rather than one of the operands, and because &amp;&amp; short-circuits,
        /// the right side is converted only when the left is true.
        /// </summary>
        public static bool _and(object left, object right)
        {
            return ObjectUtil.ToBoolean(left) && ObjectUtil.ToBoolean(right);
        }

        public static bool _or(object left, object right)
        {
            return ObjectUtil.ToBoolean(left) || ObjectUtil.ToBoolean(right);
        }

        /// <summary>
        /// Equality depends entirely on ObjectUtil.Compare returning 0, and _notEqual is its exact
        /// negation.
        /// </summary>
        public static bool _equal(object left, object right)
        {
            return ObjectUtil.Compare(left, right) == 0;
        }

        public static bool _notEqual(object left, object right)
        {
            return !_equal(left, right);
        }

        /// <summary>
        /// Both sides are converted to double, so ordering is numeric whatever the operand types,
        /// and if either side converts to NaN all four comparisons return false.
        /// </summary>
        public static bool _greaterThan(object left, object right)
        {
            return ObjectUtil.ToDouble(left) > ObjectUtil.ToDouble(right);
        }

        public static bool _greaterThanOrEqual(object left, object right)
        {
            return ObjectUtil.ToDouble(left) >= ObjectUtil.ToDouble(right);
        }

        public static bool _lessThan(object left, object right)
        {
            return ObjectUtil.ToDouble(left) < ObjectUtil.ToDouble(right);
        }

        public static bool _lessThanOrEqual(object left, object right)
        {
            return ObjectUtil.ToDouble(left) <= ObjectUtil.ToDouble(right);
        }

        /// <summary>
        /// If either operand is a string, both are stringified and joined, so a string and a number
        /// are concatenated rather than summed. Otherwise the boxed double sum is returned.
        /// </summary>
        public static object _add(object left, object right)
        {
            if (ObjectUtil.IsString(left) || ObjectUtil.IsString(right))
                return ObjectUtil.ToString(left) + ObjectUtil.ToString(right);
            return ObjectUtil.ToDouble(left) + ObjectUtil.ToDouble(right);
        }

        public static double _subtract(object left, object right)
        {
            return ObjectUtil.ToDouble(left) - ObjectUtil.ToDouble(right);
        }

        public static double _multiply(object left, object right)
        {
            return ObjectUtil.ToDouble(left) * ObjectUtil.ToDouble(right);
        }

        /// <summary>
        /// Double rules apply, so dividing by zero does not throw: 1 divided by 0 gives Infinity
        /// and 0 divided by 0 gives NaN.
        /// </summary>
        public static double _divide(object left, object right)
        {
            return ObjectUtil.ToDouble(left) / ObjectUtil.ToDouble(right);
        }

        /// <summary>
        /// The result takes the sign of the dividend, so -7 modulo 3 gives -1.
        /// </summary>
        public static double _modulo(object left, object right)
        {
            return ObjectUtil.ToDouble(left) % ObjectUtil.ToDouble(right);
        }

        public static bool _not(object value)
        {
            return !ObjectUtil.ToBoolean(value);
        }

        public static double _negative(object value)
        {
            return -ObjectUtil.ToDouble(value);
        }

        /// <summary>
        /// Unary plus only coerces to a number and leaves the value unchanged.
        /// </summary>
        public static double _positive(object value)
        {
            return ObjectUtil.ToDouble(value);
        }

        #endregion
    }
}
