/*
 * Reproduces JavaScript global functions (isNaN, isFinite, parseInt, parseFloat, typeof) and
 * number coercion for C# code that mirrors TypeScript. Overloads are chosen by the argument's
 * static type. The object overloads unwrap DataValueType first, then hand off to the typed
 * versions. isFinite and parseInt forward to Number. parseFloat trims trailing non-digits and then
 * goes through TryParse. ToNumber sends strings to Number.parseFloat.
 */
using System;
using System.Globalization;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.TypeScript
{
    public static class Functions
    {
        public const double NaN = double.NaN;
        public const double Infinity = double.PositiveInfinity;

        public static bool isNaN(double num)
        {
            return double.IsNaN(num);
        }

        public static bool isNaN(double? num)
        {
            // A null double? counts as not NaN and returns false.
            if (num.HasValue == false)
                return false;
            return double.IsNaN(num.Value);
        }

        public static bool isNaN(DataValueType num)
        {
            if (num is null)
                return false;
            // A DataValueType whose Type is "undefined" counts as NaN before any conversion;
            // otherwise its explicit double conversion is tested.
            if (num.Type == "undefined")
                return true;
            return double.IsNaN((double)num);
        }

        public static bool isNaN(object obj)
        {
            if (obj == null)
                return false;
            if (obj is DataValueType == true)
                return isNaN((DataValueType)obj);
            // Any other non-null value that is not a boxed double, such as a string or an int,
            // returns false without being converted.
            if (obj is double == false)
                return false;
            return double.IsNaN((double)obj);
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

        public static double parseFloat(string value)
        {
            if (string.IsNullOrEmpty(value))
                return NaN;

            // Scans back to the last digit and drops everything after it, so "12.5px" becomes
            // "12.5" and "3e" becomes "3". Leading text is kept, so "px12" fails and gives NaN. A
            // string with no digits runs pos down to -1 and is parsed unchanged.
            var pos = value.Length - 1;

            while (true)
            {
                if (pos < 0)
                    break;

                if (char.IsDigit(value[pos]))
                {
                    if (pos < value.Length - 1)
                        value = value.Substring(0, pos + 1);
                    break;
                }
                pos--;
            }

            if (TryParse(value, out var doubleVal))
                return doubleVal;

            return NaN;
        }

        public static bool TryParse(string value, out double num)
        {
            // Invariant culture is tried first with thousands separators and exponents allowed, so
            // "1,234.5" gives 1234.5. Only if that fails is the current culture's default parse
            // tried.
            if (double.TryParse(value,
                NumberStyles.AllowLeadingWhite |
                NumberStyles.AllowTrailingWhite |
                NumberStyles.AllowLeadingSign |
                NumberStyles.AllowDecimalPoint |
                NumberStyles.AllowThousands |
                NumberStyles.AllowExponent,
                CultureInfo.InvariantCulture, out var res))
            {
                num = res;
                return true;
            }
            if (double.TryParse(value, out var doubleVal))
            {
                num = doubleVal;
                return true;
            }
            // On failure num is set to 0, so callers must check the returned bool rather than the
            // value.
            num = 0;
            return false;
        }

        public static double ToNumber(object obj)
        {
            if (obj == null)
                return 0;

            switch(obj)
            {
                case DataValueType dataValueType:
                    obj = dataValueType.Value;
                    break;
            }

            if (obj is string text)
                return Number.parseFloat(text);

            try
            {
                return Convert.ToDouble(obj);
            }
            catch
            {
                return double.NaN;
            }
        }

        public static string TypeOf(DataValueType obj)
        {
            // A null DataValueType, or one whose Type is null, reports "object".
            var typeString = obj?.Type;

            if (typeString == null)
                return "object";

            return typeString;
        }

        public static string TypeOf(double? obj)
        {
            // A null double? reports "object", the same result as for a null object.
            if (obj.HasValue)
                return "number";
            return "object";
        }

        public static string TypeOf(double obj)
            => "number";

        public static string TypeOf(object obj)
        {
            if (obj == null)
                return "object";

            if (obj is DataValueType dataValue)
                return TypeOf(dataValue);

            // The checks run in order (string, then number, then boolean) through ObjectUtil; any
            // value that matches none of them reports "object".
            if (ObjectUtil.IsStringValue(obj))
                return "string";

            if (ObjectUtil.IsNumberValue(obj))
                return "number";

            if (ObjectUtil.IsBooleanValue(obj))
                return "boolean";

            return "object";
        }
    }
}
