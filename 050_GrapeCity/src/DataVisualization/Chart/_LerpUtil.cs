/*
 * Blends between two numbers, or between two strings that contain numbers. For strings, each
 * number in the target is replaced by a value blended from the number in the same position of the
 * source. lerpString collects the source numbers with getNumbersFromString. It then parses each
 * target match, blends it through lerpNumber and formats it with a chosen count of decimals.
 * Missing or unparsable numbers count as zero.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    public class _LerpUtil
    {

        /// <summary>
        /// Null endpoints count as zero. A t of 0 gives x1 and 1 gives x2; values outside 0..1
        /// extrapolate.
        /// </summary>
        public static double lerp(double? x1, double? x2, double t)
        {
            if (x1 is null)
            {
                x1 = new double?(0.0);
            }

            if (x2 is null)
            {
                x2 = new double?(0.0);
            }

            double? ch = x1 + (x2 - x1) * t;
            return (double)ch.Value;
        }
        

        public static string lerpString(string from, string to, double t)
        {
            // The optional group captures the fractional part with its dot, and the replacer
            // receives it as fraction.
            RegExp cd = new RegExp("-?\\d+(\\.\\d+)?", "g");
            List<double?> numbers = getNumbersFromString(from);
            // Captured by the lambda, so it advances across matches and pairs the n-th target
            // number with the n-th source number; extra target numbers blend from zero.
            int index = 0;
            return StringExtension.replace(to, cd, (string match, string fraction) =>
            {
                double? fromValue = index < numbers.Count ? numbers[index] : null;
                index++;
                if (fromValue is null)
                {
                    fromValue = new double?(0.0);
                }

                double digits;
                double toDigits = fraction is null ? 0 : fraction.Length - 1;
                // Before the end, the larger decimal count of either side is kept; at t = 1 only
                // the target's count is used. Example: from "10", to "20.5", t 0.5 gives toDigits
                // 1, fromDigits 0, so 15 is formatted with 1 decimal.
                if (t != 1.0)
                {
                    double fromDigits = _LerpUtil.getDecimalLength(fromValue.Value);
                    digits = fromDigits > toDigits ? fromDigits : toDigits;
                }
                else
                {
                    digits = toDigits;
                }

                return NumberExtension.toFixed(_LerpUtil.lerpNumber(fromValue, _LerpUtil.getNumberFromString(match), t), new double?(digits));
            });
        }
        
        public static List<double?> getNumbersFromString(string s)
        {
            RegExp by = new RegExp("(-?\\d+(?:\\.\\d+)?)", "g");
            RegExpArray cd = null;
            List<double?> ch = new List<double?>();
            while ((cd = by.exec(s)) != null)
            {
                // Unparsable text is stored as null, which keeps positions aligned with the
                // target's numbers.
                ArrayExtension.push<double?>(ch, new double?[] { _LerpUtil.getNumberFromString(cd[1]) });
            }

            return ch;
        }
        
        /// <summary>
        /// Counts the digits after the dot in the number's text, so 1.25 gives 2 and whole numbers
        /// give 0.
        /// </summary>
        private static double getDecimalLength(double a)
        {
            string by = NumberExtension.toString(a);
            int ch = StringExtension.indexOf(by, ".");
            if (ch != -1)
            {
                return (by.Length - ch - 1);
            }

            return 0.0;
        }
        

        public static double lerpNumber(double? from, double? to, double t)
        {
            if (!from.HasValue)
            {
                from = new double?(0.0);
            }

            if (!to.HasValue)
            {
                to = new double?(0.0);
            }

            return (double)from.Value + ((double)to.Value - (double)from.Value) * t;
        }
        
        /// <summary>
        /// Null input or text that converts to NaN yields null, which lerpNumber treats as zero.
        /// </summary>
        private static double? getNumberFromString(string a)
        {
            if (a is null)
            {
                return default(double?);
            }

            double by = Functions.ToNumber(a);
            if (Functions.isNaN(by))
            {
                return default(double?);
            }

            return new double?(by);
        }
    }
}
