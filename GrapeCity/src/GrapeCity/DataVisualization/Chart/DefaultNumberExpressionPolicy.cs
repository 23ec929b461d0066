/*
 * Formats a double as a short display string: the fraction is rounded to a given number of
 * significant digits, and text longer than maxLen falls back to fixed decimals or to scientific
 * notation with one decimal. _roundFraction does the rounding, using _log to count leading zeros.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 数字表达式字符串构造策略的默认实现。
    /// </summary>
    public class DefaultNumberExpressionPolicy
    {
        public static string _numberToString(double num, double precision, double maxLen = 6)
        {
            double e = 0;
            double r = 0;
            string s = null;
            string o = null;
            string i = null;
            // A minus sign takes one character.
            if (num < 0)
                maxLen++;
            e = num % 1;
            r = num - e;
            if (e != 0)
            {
                // A fraction under 0.1^precision is kept whole only when there is no integer part:
                // at precision 2, 0.0001 survives but 5.0001 becomes 5.
                if (precision == 0)
                    e = 0;
                else if (!(Math.abs(e) < Math.pow(0.1, precision)))
                    e = _roundFraction(e, precision);
                else if (r != 0)
                    e = 0;
            }
            num = r + e;
            i = NumberExtension.toString(num);
            if (i.Length <= maxLen)
                return i;
            // A pure fraction gets maxLen - 2 decimals, leaving room for "0."; if that rounds to
            // zero, scientific notation is used instead.
            if (r == 0)
            {
                o = NumberExtension.toFixed(num, maxLen - 2);
                if (Functions.ToNumber(o) == 0)
                    return string.Format("{0:E1}", num);
                return o;
            }
            s = NumberExtension.toString(r);
            // Example, precision 2: 1234.5678 rounds to 1234.57, seven characters; the integer
            // part has four, so one decimal fits and 1234.6 is returned.
            if (s.Length == maxLen)
                return NumberExtension.toFixed(num, 0);
            if (s.Length <= maxLen - 1)
                return NumberExtension.toFixed(num, maxLen - 1 - s.Length);
            return string.Format("{0:E1}", num);
        }

        private static double _log(double newBase, double value)
        {
            return Math.log(value) / Math.log(newBase);
        }

        private static double _roundFraction(double value, double precision)
        {
            if (value == 0)
                return 0;
            if (value < 0)
                return -_roundFraction(-value, precision);
            // l is the count of zeros between the point and the first significant digit, so
            // 0.001234 scales to 0.1234 and at precision 2 ends as 0.0012.
            double l = Math.floor(-_log(10, value));
            value *= Math.pow(10, l);
            string r = NumberExtension.toFixed(value, precision);
            // A carry to 1, as when 0.0999 scales to 1.00, drops one zero and uses 0.10 instead.
            if (l > 0 && Functions.parseFloat(r) >= 1)
            {
                l--;
                r = NumberExtension.toFixed(Functions.parseFloat(r) / 10, precision);
            }
            string zeros = "";
            while (l > 0)
            {
                zeros += "0";
                l--;
            }
            r = StringExtension.replace(r, ".", "." + zeros);
            return Functions.parseFloat(r);
        }
    }
}
