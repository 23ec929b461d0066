namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;

    /// <summary>
    /// Ordering predicates for doubles that all defer to Equal, so they agree with one another on
    /// which values count as equal.
    /// </summary>
    internal static class DoubleExtensions
    {
        /// <summary>
        /// Returns true, if doubles are equal.
        /// </summary>
        /// <remarks>Values are equal, if difference 
        /// between they less than epsilon.</remarks>
        /// <param name="a">First value.</param>
        /// <param name="b">Second value.</param>
        /// <returns>True, if values are equal.</returns>
        public static bool Equal(this double a, double b)
        {
            // double.Epsilon is the smallest positive double, so only a difference of exactly zero
            // passes. For example, 0.1 + 0.2 and 0.3 differ by about 5.5e-17 and compare unequal.
            // Any NaN operand yields false.
            return (Math.Abs(a - b) < double.Epsilon);
        }

        /// <summary>
        /// Double "less or equals" predicate.
        /// </summary>
        /// <param name="a">First value.</param>
        /// <param name="b">Second value.</param>
        /// <returns>True if first value is less or equals to second</returns>
        public static bool LesserEqual(this double a, double b)
        {
            return (a.Equal(b) || (a < b));
        }

        /// <summary>
        /// Double "greater or equals" predicate.
        /// </summary>
        /// <param name="a">First value.</param>
        /// <param name="b">Second value.</param>
        /// <returns>True if first value is greater or equals to second</returns>
        public static bool GreaterEqual(this double a, double b)
        {
            return (a.Equal(b) || (a > b));
        }

        /// <summary>
        /// Double "Not equal to" predicate.
        /// </summary>
        /// <param name="a">First value.</param>
        /// <param name="b">Second value.</param>
        /// <returns>True if first value is not equal to second</returns>
        public static bool NotEqual(this double a, double b)
        {
            return !a.Equal(b);
        }

        /// <summary>
        /// Double "Less than" predicate.
        /// </summary>
        /// <param name="a">First value.</param>
        /// <param name="b">Second value.</param>
        /// <returns>True if first value is less than second</returns>
        public static bool LesserThan(this double a, double b)
        {
            // Ruling out Equal first keeps LesserThan the negation of GreaterEqual for every
            // non-NaN pair.
            return (a.NotEqual(b) && a < b);
        }

        /// <summary>
        /// Double "Greater than" predicate.
        /// </summary>
        /// <param name="a">First value.</param>
        /// <param name="b">Second value.</param>
        /// <returns>True if first value is greater than second</returns>
        public static bool GreaterThan(this double a, double b)
        {
            return (a.NotEqual(b) && a > b);
        }
    }
}
