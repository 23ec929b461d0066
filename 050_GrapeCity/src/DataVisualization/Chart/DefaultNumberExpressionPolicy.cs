/*
 * Formats a number as a short label. The fraction is trimmed to a precision, and if the text is
 * still wider than maxLen it is redrawn with fewer decimals or in E notation. _numberToString
 * drives this, and GetDigitNum, using _log, rounds small fractions.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;

    public class DefaultNumberExpressionPolicy
    {
        public static string _numberToString(double num, double precision, double maxLen = 6)
        {
            double rem = default, res = default;
            string s = default, digits = default, value = default;

            // A minus sign takes one character, so negative numbers get one extra place.
            if (num < 0)
            {
                maxLen += 1;
            }

            // Splits num into an integer part and a fraction; in C# the remainder keeps the sign
            // of num, so both parts share it.
            rem = num % 1;
            res = num - rem;

            if (rem != 0)
            {
                if (precision == 0)
                {
                    rem = 0;
                }
                else if (Math.abs(rem) < Math.pow(0.1, precision))
                {
                    // A fraction below 0.1^precision is dropped only when there is an integer
                    // part; a pure fraction such as 0.0001 is kept as it is.
                    if (res != 0)
                    {
                        rem = 0;
                    }
                }
                else
                {
                    rem = GetDigitNum(rem, precision);
                }
            }

            num = res + rem;
            s = num.toString();

            if (s.Length <= maxLen)
            {
                return s;
            }

            // Pure fractions get maxLen-2 decimals, leaving room for "0."; if that rounds to zero,
            // E notation is used instead.
            if (res == 0)
            {
                value = num.toFixed(maxLen - 2);

                if (Functions.ToNumber(value) == 0)
                {
                    return string.Format("{0:E1}", num);
                }

                return value;
            }

            digits = res.toString();

            if (digits.Length == maxLen)
            {
                return num.toFixed(0);
            }

            // The integer digits leave room for a point, so the rest of the width goes to
            // decimals.
            if (digits.Length <= maxLen - 1)
            {
                return num.toFixed(maxLen - 1 - digits.Length);
            }

            return string.Format("{0:E1}", num);
        }

        private static double _log(double logBase, double value)
        {
            return Math.log(value) / Math.log(logBase);
        }

        /// <summary>
        /// Rounds to digit places counted after the leading zeros: for 0.0123 and 2, exp is 1,
        /// 0.123 gives "0.12", one zero is put after the point, and 0.012 results.
        /// </summary>
        private static double GetDigitNum(double num, double digit)
        {
            double exp = default;
            string val = default, res = default;

            if (num == 0)
            {
                return 0;
            }

            if (num < 0)
            {
                return -GetDigitNum(-num, digit);
            }

            exp = Math.floor(-_log(10, num));

            num *= Math.pow(10, exp);

            val = num.toFixed(digit);

            res = "";

            while (exp > 0)
            {
                res += "0";

                exp -= 1;
            }

            val = val.replace(".", "." + res);

            return Functions.parseFloat(val);
        }
    }
}
