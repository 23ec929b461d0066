/*
 * Provides JavaScript-style helpers for C# code that mirrors TypeScript. Extension methods return,
 * cast or wrap arbitrary objects, and Functions supplies global-like constants, NaN tests, lenient
 * number parsing and typeof-style type names. Several helpers special-case Options.DataValueType,
 * reading its Type string or Value, so a wrapped value is tested, converted or named through what
 * it holds. String parsing runs from parseFloat through TryParse, which tries the invariant
 * culture before the current one.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.TypeScript
{
    public static class Extensions
    {
        public static string toString(this object obj)
        {
            return obj.ToString();
        }

        /// <summary>
        /// Returns the same instance when obj already is a List&lt;T&gt;. Any other generic List is
        /// copied into a new List&lt;T&gt; with each element cast, and a non-list throws
        /// InvalidOperationException.
        /// </summary>
        public static List<T> asArray<T>(this object obj)
        {
            List<T> result;
            if (obj is List<T>)
                result = obj as List<T>;
            else if (obj.GetType().Name == "List`1")
            {
                result = new List<T>();
                // A List<object> is enumerated directly. Other closed List types are read by
                // reflection through Count and the indexer property Item. Each element arrives
                // boxed, so the cast to T is an unboxing that needs the exact type; for example, a
                // List<int> read as List<double> throws InvalidCastException.
                var list = obj as List<Object>;
                if (list == null)
                {
                    var Count = (int)obj.GetType().GetProperty("Count").GetValue(obj);
                    var prop = obj.GetType().GetProperty("Item");
                    for (int i = 0; i < Count; i++)
                        result.Add((T)prop.GetValue(obj, new Object[] { i }));
                }
                else
                {
                    foreach (var item in list)
                        result.Add((T)item);
                }
            }
            else
                throw new InvalidOperationException("asArray");
            return result;
        }
        /// <summary>
        /// Null yields default(T). A request for DataValueType always builds a new wrapper around
        /// obj, even when obj already is one, so a raw number or string becomes a DataValueType.
        /// Any other T is a plain cast that throws on mismatch.
        /// </summary>
        public static T As<T>(this object obj)
        {
            if (obj == null)
                return default(T);
            if (typeof(T) == typeof(Options.DataValueType))
                return (T)(object)new Options.DataValueType(obj, null);
            return (T)obj;
        }
    }
    public static class Functions
    {
        public const double NaN = Double.NaN;
        public const double Infinity = Double.PositiveInfinity;
        public static bool isNaN(double num)
        {
            return double.IsNaN(num);
        }
        /// <summary>
        /// A null nullable counts as not NaN.
        /// </summary>
        public static bool isNaN(double? num)
        {
            return num.HasValue && double.IsNaN(num.Value);
        }
        public static bool isNaN(GrapeCity.DataVisualization.Options.DataValueType num)
        {
            // Null is not NaN, but a value whose Type is "undefined" is, as JavaScript's
            // isNaN(undefined) is true. Otherwise the explicit double conversion decides.
            if ((object)num == null)
                return false;
            if (num.Type == "undefined")
                return true;
            return double.IsNaN((double)num);
        }
        /// <summary>
        /// Only a boxed double or a DataValueType can test as NaN. Strings and all other objects
        /// return false rather than being coerced as JavaScript would.
        /// </summary>
        public static bool isNaN(object obj)
        {
            if (obj is double)
            {
                var num = (double)obj;
                return double.IsNaN(num);
            }
            if (obj == null)
                return false;

            var dvt = obj as Options.DataValueType;
            if ((object)dvt != null)
                return isNaN(dvt);
            return false;
        }
        public static bool isFinite(double num)
        {
            return Number.isFinite(num);
        }
        public static double parseInt(string value, int fromBase = 10)
        {
            return Number.parseInt(value, fromBase);
        }
        public static double parseFloat(double value)
        {
            return value;
        }
        /// <summary>
        /// Trailing non-digit characters are cut before parsing, so "12.5px" becomes "12.5" and
        /// gives 12.5. Leading text is never removed, so "px12" gives NaN, and a string with no
        /// digit at all is parsed whole.
        /// </summary>
        public static double parseFloat(string value)
        {
            if (!string.IsNullOrEmpty(value) && !char.IsDigit(value[value.Length - 1]))
            {
                int last = value.Length - 1;
                while (last >= 0 && !char.IsDigit(value[last]))
                    last--;
                if (last >= 0)
                    value = value.Substring(0, last + 1);
            }
            double result;
            if (TryParse(value, out result))
                return result;
            return double.NaN;
        }
        public static bool TryParse(string value, out double num)
        {
            if (double.TryParse(value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent |
              System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowLeadingWhite |
              System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowTrailingWhite,
              System.Globalization.CultureInfo.InvariantCulture, out num))
                return true;
            // Reached only when the invariant-culture parse fails. On total failure num is reset
            // to 0 and false is returned.
            if (double.TryParse(value, out num))
                return true;
            num = 0;
            return false;
        }
        public static double ToNumber(object obj)
        {
            if (obj == null)
                return 0;
            var dv = obj as Options.DataValueType;
            if ((object)dv != null)
                obj = dv.Value;
            if (obj is string)
                return Number.parseFloat((string)obj);
            try
            {
                return Convert.ToDouble(obj);
            }
            catch
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Null, or a wrapper with no Type, reports "object", as typeof null does in JavaScript.
        /// </summary>
        public static string TypeOf(GrapeCity.DataVisualization.Options.DataValueType obj)
        {
            string result;
            if ((object)obj == null)
                return "object";
            result = obj.Type;
            if (result == null)
                return "object";
            return result;
        }
        public static string TypeOf(double? obj)
        {
            if (obj.HasValue)
                return "number";
            return "object";
        }
        public static string TypeOf(double obj)
        {
            return "number";
        }
        /// <summary>
        /// Checks run in order: wrapper Type, then string, number and boolean through ObjectUtil,
        /// falling back to "object".
        /// </summary>
        public static string TypeOf(object obj)
        {
            if (obj == null)
                return "object";
            var d = obj as Options.DataValueType;
            if ((object)d != null)
            {
                if (d.Type == null)
                    return "object";
                else
                    return d.Type;
            }
            if (ObjectUtil.isString(obj))
                return "string";
            if (ObjectUtil.isNumber(obj))
                return "number";
            if (ObjectUtil.isBoolean(obj))
                return "boolean";
            return "object";
        }
    }
}
