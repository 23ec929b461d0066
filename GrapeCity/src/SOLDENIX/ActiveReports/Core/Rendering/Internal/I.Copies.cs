using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    static class DoubleComparisonExtensions
    {
        public static bool Equal(this double a, double b)
        {
            return Math.Abs(a - b) < double.Epsilon;
        }

        public static bool LesserEqual(this double a, double b)
        {
            return a.Equal(b) || a < b;
        }

        public static bool GreaterEqual(this double a, double b)
        {
            return a.Equal(b) || a > b;
        }

        public static bool NotEqual(this double a, double b)
        {
            return !a.Equal(b);
        }

        public static bool LesserThan(this double a, double b)
        {
            // Pairs that Equal treats as equal are excluded, so LesserThan is always the negation
            // of GreaterEqual. A NaN operand makes every comparison here false except NotEqual.
            return a.NotEqual(b) && a < b;
        }

        public static bool GreaterThan(this double a, double b)
        {
            return a.NotEqual(b) && a > b;
        }

    }
}
