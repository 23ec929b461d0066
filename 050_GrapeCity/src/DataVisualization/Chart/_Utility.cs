/*
 * Static helpers for chart code: rounding or truncating to a number of decimals, integer and
 * transparent-colour checks, min, max and clamp for doubles, and writing into a list at an index
 * that may lie past its end.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _Utility
    {
        public static readonly double _PI2 = Math.PI * 2;

        /// <summary>
        /// Convert the value to fixed precision.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static double _toFixed(double value, double precision, bool truncate)
        {
            // Truncation works on the number's text. It keeps precision digits after the decimal
            // point and parses the result back, so 3.14159 with precision 2 gives "3.14". A value
            // whose text has no "." is returned unchanged.
            if (truncate)
            {
                var strValue = NumberExtension.toString(value);
                var idx = strValue.indexOf(".");
                if (idx <= -1)
                {
                    return value;
                }
                // The exponent is removed before cutting and added back afterwards, so
                // "1.23456e-7" with precision 2 becomes "1.23e-7".
                var expIdx = StringExtension.toLowerCase(strValue).indexOf("e");
                var exponent = "";
                if (expIdx > -1)
                {
                    exponent = strValue.substr(expIdx, strValue.Length - expIdx);
                    strValue = strValue.substr(0, expIdx);
                }
                strValue = strValue.substr(0, idx + 1 + precision) + exponent;
                return Functions.parseFloat(strValue);
            } 
            else
            {
                // Rounds through toFixed, then parses the text back into a double.
                return Functions.parseFloat(NumberExtension.toFixed(value, precision));
            }
        }

        /// <summary>
        /// Checks whether the number is the integer.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool _isInteger(double value)
        {
            // A remainder of zero means there is no fractional part; for example, 2.5 % 1 is 0.5.
            return value % 1 == 0;
        }

        public static string _toNonNullString(string value, string defaultValue)
        {
            return value == null ? defaultValue : value;
        }

        /// <summary>
        /// Null, empty, "none", "transparent", "#00000000" and "rgba(0,0,0,0)" count as
        /// transparent. Only those exact spellings match, and letter case is ignored for the words
        /// and for rgba.
        /// </summary>
        public static bool _isStringColorTransparent(string color)
        {
            if (color == null)
            {
                return true;
            }
            var value = _toNonNullString(color, "");
            if (value == "" || value == "#00000000" || StringExtension.toLowerCase(value) == "transparent" || StringExtension.toLowerCase(value) == "none")
            {
                return true;
            }
            return StringExtension.toLowerCase(value) == "rgba(0,0,0,0)";
        }

        #region math
        /// <summary>
        /// An empty list returns positive infinity, and max returns negative infinity.
        /// </summary>
        public static double min(List<double> array)
        {
            var len = array.Count;
            var result = double.PositiveInfinity;
            for (var i = 0; i < len; i++)
            {
                if (array[i] < result) result = array[i];
            }
            return result;
        }
        public static double max(List<double> array)
        {
            var len = array.Count;
            var result = double.NegativeInfinity;
            for (var i = 0; i < len; i++)
            {
                if (array[i] > result) result = array[i];
            }
            return result;
        }
        public static double? clamp(double? value, double? min, double? max)
        {
            //NaN always yield NaN
            if (!value.HasValue)
                return value;

            // The max bound is applied before min, so min wins when the bounds cross: clamp(5, 10,
            // 3) first gives 3, then 10.
            if (max.HasValue && value > max.Value)
                value = max;
            if (min.HasValue && value < min.Value)
                value = min;
            return value;
        }
        #endregion

        #region assign value to array element
        /// <summary>
        /// A negative index throws. An index at or past the end pads the list with defaultValue up
        /// to that index, then appends the value. For example, with a count of 2 and an index of 4,
        /// positions 2 and 3 get the default and position 4 gets the value.
        /// </summary>
        public static void _assignValueToArray<T>(List<T> array, double index, T value, T defaultValue)
        {
            if (index < 0)
            {
                throw new RuntimeError(ErrorCode.UnexpectedNegativeValue, index);
            }
            else if (index >= array.Count)
            {
                for (var i = array.Count; i < index; i++)
                {
                    array.push(defaultValue);
                }
                array.push(value);
            }
            else
            {
                // update existing element
                array.set(index, value);
            }
        }
        #endregion
    }
}
