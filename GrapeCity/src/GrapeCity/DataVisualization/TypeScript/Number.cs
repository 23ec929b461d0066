/*
 * Gives doubles JavaScript-style number behaviour: named constants, NaN and finiteness tests,
 * string parsing that returns NaN instead of throwing, and formatting extensions that always use
 * the invariant culture.
 */
using System;
using System.Globalization;

namespace GrapeCity.DataVisualization.TypeScript
{
    public sealed class Number
	{
        public const double MIN_VALUE = Double.Epsilon;
        public const double MAX_VALUE = Double.MaxValue;
        public const double NaN = Double.NaN;
        public const double NEGATIVE_INFINITY = Double.NegativeInfinity;
        public const double POSITIVE_INFINITY = Double.PositiveInfinity;

		public static Boolean IsNotANumber(double num)
        {
            return Double.IsNaN(num);
        }

		public static Boolean isFinite(double num)
        {
            // NaN and both infinities count as not finite.
            return !Double.IsNaN(num) && num != Double.PositiveInfinity && num != Double.NegativeInfinity;
        }

        public static double parseInt(string value, int fromBase = 10)
        {
            try
            {
                // For base 10, the pattern takes the leading run of sign, space and digit
                // characters, so trailing text such as units is ignored before int.Parse.
                if (fromBase == 10)
                {
                    var match = value.match(@"^([\s-+0-9]+).*");
                    if (match != null)
                    {
                        return int.Parse(match[1]);
                    }
                }
                else
                {
                    // Convert.ToInt32 accepts only bases 2, 8, 10 and 16; any other base throws
                    // and ends as NaN.
                    return Convert.ToInt32(value, fromBase);
                }
            }
            catch
            {
            }
            // Reached when base 10 finds no match or any parse step throws.
            return Number.NaN;
        }

        public static double parseFloat(string value)
        {
            double result;
            if (!Functions.TryParse(value, out result))
            {
                return Number.NaN;
            }
            return result;
        }
    }

	public static class NumberExtension
	{
        public static string toFixed(this double num, double? digits = null)
        {
            if (!digits.HasValue) digits = 0;
            int digitsValue = Convert.ToInt32(digits);
            string format = "f" + digitsValue;
            // Rounding away from zero first makes 2.5 with 0 digits give "3".
            double roundedValue = System.Math.Round(num, digitsValue, MidpointRounding.AwayFromZero);
            return roundedValue.ToString(format, CultureInfo.InvariantCulture);
        }

        public static string toString(this double num)
        {
            return num.ToString(CultureInfo.InvariantCulture);
        }

        public static string toString(this double? num)
        {
            // Null is rejected rather than formatted.
            if(!num.HasValue) throw new System.ArgumentNullException();
            return toString(num.Value);
        }

        public static string toString(this double num, int toBase = 10)
        {
            if (double.IsNaN(num))
            {
                return "NaN";
            }
            else if (toBase == 10)
            {
                // Calling with no base resolves to the single-parameter overload above.
                return num.toString();
            }
            else
            {
                // The cast to long drops the fraction first, so 10.9 in base 2 gives "1010".
                return Convert.ToString((long)num, toBase);
            }
        }
    }
}
