/*
 * Rounding helpers: a*b/c with the product formed in 64 bits, and rounding to the nearest multiple
 * of a step.
 */
using System;


namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal class MathUtil
    {
        internal static int MulDivRound(int a, int b, int c)
        {
            if (c == 0)
            {
                return -1;
            }
            try
            {
                long d = a;
                long e = b;
                // Math.Round sends halves to even: (3, 5, 2) gives 7.5 and so 8, (5, 1, 2) gives
                // 2.5 and so 2.
                return (int)System.Math.Round((double)(d * e) / c);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        internal static double RoundToMultiple(double a, double b)
        {
            var d = a / b;
            var i = (int)(d);
            if (d - i >= 0.5)
                return b * (i + 1);
            else
                return b * i;
        }
    }
}
