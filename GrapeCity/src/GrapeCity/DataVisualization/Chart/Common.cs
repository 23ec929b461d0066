/*
 * Shared helpers for the chart: Date arithmetic that returns a shifted copy of its input, a
 * platform-dependent default font list, numeric rounding and range helpers, a color transparency
 * test, list assignment that grows the list to reach an index, and a table of fixed layout,
 * animation and tick constants. The types share no state, since every member is static or a
 * compile-time constant.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    public class _DateUtility
    {
        /// <summary>
        /// Each add method copies the instant through getTime first, so the setter changes only the
        /// new Date and the argument is left as it was. The amount is added to the current field
        /// value and passed to the matching setter.
        /// </summary>
        public static Date _addDays(Date value, int days)
        {
            var newDate = new Date(value.getTime());

            newDate.setDate(newDate.getDate() + days);

            return newDate;
        }

        public static Date _addMonths(Date value, int months)
        {
            var newDate = new Date(value.getTime());

            newDate.setMonth(newDate.getMonth() + months);

            return newDate;
        }

        public static Date _addYears(Date value, int years)
        {
            var newDate = new Date(value.getTime());

            newDate.setFullYear(newDate.getFullYear() + years);

            return newDate;
        }

        public static Date _addHours(Date value, int hours)
        {
            var newDate = new Date(value.getTime());

            newDate.setHours(newDate.getHours() + hours);

            return newDate;
        }

        public static Date _addMinutes(Date value, int minutes)
        {
            var newDate = new Date(value.getTime());

            newDate.setMinutes(newDate.getMinutes() + minutes);

            return newDate;
        }

        public static Date _addSeconds(Date value, int seconds)
        {
            var newDate = new Date(value.getTime());

            newDate.setSeconds(newDate.getSeconds() + seconds);

            return newDate;
        }

        // 한달 중 마지막 날짜인지 확인한다.
        public static bool _isMonthLastDay(Date date)
        {
            // The date counts as the last of its month when the day after it falls in another
            // month: for 31 January the next day is in February, so the result is true, while 30
            // January gives false.
            var nextDay = new Date(date.getTime());

            nextDay.setDate(nextDay.getDate() + 1);

            return nextDay.getMonth() != date.getMonth();
        }
    }

    public class _SystemUtility
    {
        public static string DefaultFontFamily()
        {
            // On macOS a comma-separated fallback list is returned; elsewhere a single family
            // name.
            if (_NativeExtension._isMacOS())
            {
                return "Helvetica Neue, Arial, sans-serif";
            }

            return "Helvetica";
        }
    }

    public class _Utility
    {
        public static readonly double _PI2 = TypeScript.Math.PI * 2;

        /// <summary>
        /// With truncate set, the digits past precision are cut from the number's string form
        /// rather than rounded, so 1.2399 at precision 2 gives 1.23. Without it, toFixed rounds and
        /// the result is parsed back, giving 1.24.
        /// </summary>
        public static double _toFixed(double value, double precision, bool truncate)
        {
            if (truncate)
            {
                var strValue = value.toString();
                var pointIndex = strValue.indexOf(".");
                // A string with no point, such as an integer, is returned as it came in.
                if (pointIndex > -1)
                {
                    // Keeps the digits before the point, the point itself and precision digits
                    // after it, and then any exponent ("1.2345E-20" at precision 2 gives 1.23E-20).
                    var exponentIndex = strValue.toLowerCase().indexOf("e");
                    var exponent = "";
                    if (exponentIndex > -1)
                    {
                        exponent = strValue.substr(exponentIndex);
                        strValue = strValue.substr(0, exponentIndex);
                    }
                    strValue = strValue.substr(0, pointIndex + 1 + precision) + exponent;
                    value = Functions.parseFloat(strValue);
                }

                return value;
            }
            else
            {
                value = Functions.parseFloat(value.toFixed(precision));
            }

            return value;
        }

        public static bool _isInteger(double value)
        {
            // NaN and infinities leave a remainder of NaN, so they do not count as integers here.
            return value % 1 == 0;
        }

        public static string _toNonNullString(string value, string defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }

            return value;
        }

        public static bool _isStringColorTransparent(string color)
        {
            // Null counts as transparent. The other tests compare the whole string, ignoring case
            // for the keyword and rgba forms, so a value such as rgba(0, 0, 0, 0) written with
            // spaces does not match.
            if (color == null)
            {
                return true;
            }

            var c = _toNonNullString(color, "");

            return (
                c == "" ||
                c.toLowerCase() == "none" ||
                c.toLowerCase() == "transparent" ||
                c.toLowerCase() == "rgba(0,0,0,0)" ||
                c == "#00000000");
        }

        public static double min(List<double> array)
        {
            var len = array.Count;
            // An empty list returns positive infinity, and NaN entries never pass the comparison,
            // so they are skipped.
            var min = double.PositiveInfinity;
            for (var i = 0; i < len; i++)
            {
                if (array.get(i) < min)
                {
                    min = array.get(i);
                }
            }
            return min;
        }
        public static double max(List<double> array)
        {
            var len = array.Count;
            // This mirrors min: an empty list returns negative infinity, and NaN entries are
            // skipped.
            var min = double.NegativeInfinity;
            for (var i = 0; i < len; i++)
            {
                if (array.get(i) > min)
                {
                    min = array.get(i);
                }
            }
            return min;
        }

        public static double? clamp(double? value, double? min, double? max)
        {
            // A null value passes through, and a null bound is not applied. The maximum is tested
            // before the minimum, so when min exceeds max the minimum wins: clamp(5, 10, 3) first
            // lowers 5 to 3, then raises it to 10.
            if (value != null)
            {
                if (max != null && value > max)
                {
                    value = max;
                }
                if (min != null && value < min)
                {
                    value = min;
                }
            }
            return value;
        }

        // value 값을 지정한 index 위치로 옮겨 준다
        // ex) array[2] = value  --> _assignValueToArray(array, 2, value)
        public static void _assignValueToArray<T>(List<T> array, double index, T value, T defaultValue = default)
        {
            var length = array.Count;

            if (index < 0)        // index값이 0보다 작을 수 없다. 잘못된 경우이므로 exception처리 해준다.
            {
                throw new RuntimeError(ErrorCode.UnexpectedNegativeValue, index);
            }
            else if (length <= index)       // array 길이 이상인 index값인 경우에는 index위치에 있는 값을 value로 설정하고, 나머지는 default값으로 설정
            {
                // 중간에 공백(array 최대 길이 ~ index-1) 만큼은 default값으로 설정
                var last = length - 1;
                // last starts one below the old length, so this loop pushes (index minus length)
                // defaults: for length 2 and index 4 it pushes two, filling positions 2 and 3, and
                // the value then lands at 4.
                while (last++ < index - 1)
                {
                    array.push(defaultValue);
                }
                
                // 마지막에 value값 설정
                array.push(value);
            }
            else        // 정상적인 범위에서 value값을 옮겨 준다
            {
                array.set(index, value);
            }
        }
    }

    public class _Constants
    {
        public const double Precision = 0.01;
        public const double LabelPadding = 2;
        public const double TooltipThreshold = 15;
        public const string BarLineStroke = "#000000";
        public const double MiterSize = 4;
        public const double MajorTick = 4;
        public const double MinorTick = 2;
        public const double LogBase = 10;
        public const double AxisOrigin = 0;
        public const double BarWidth = 0.7;
        public const double TextOffset = 0;
        public const double ViewSize = 1;
        public const double AnimationStay = 200;
        public const double SymbolValue = 15;
        public const double NeedleEndOffset = 10;
        public const double AnimationDuration = 200;
        public const double AnimationStartDelay = 0;
        public const double AnimationEndDelay = 0;
        public const double Padding = 0;
        public const double Margin = 0;
        public const double StrokeWidth = 0;
        public const string DataPointTextScope = "DataPoint";
        public const string ClusterTextScope = "Cluster";
        public const double ZoomInAcceleratedSpeed = 1.1;
        public const double ZoomOutAcceleratedSpeed = 0.9;
        public const double AxisMaxWidthOrHeight = 0.75;
        public const double AxisSetValueMaxWidthOrHeight = 0.5;
        public const double MaxMajorTickCount = 1000;
        public const double MaxMinorTickCount = 2000;
    }
}
