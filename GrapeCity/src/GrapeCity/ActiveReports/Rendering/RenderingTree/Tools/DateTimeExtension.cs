/*
 * Extension methods that map a DateTime to its calendar quarter (1 to 4) and to a display name for
 * that quarter; GetQuarterName builds on GetQuarter.
 */
using System.Collections.Generic;
using System.Globalization;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Tools
{
    /// <summary>
    /// Extensions method for DateTime
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// Keys are two-letter ISO language names, and each array holds four names indexed by
        /// quarter minus one. A language without an entry falls back to the quarter digit.
        /// </summary>
        private static readonly Dictionary<string, string[]> _quarterNamesMap = new Dictionary<string, string[]>
        {
            {"en", new[] {"Q1", "Q2", "Q3", "Q4"}},
            {"ja", new[] {"Q1", "Q2", "Q3", "Q4"}},
            {"zh", new[] {"一季度", "二季度", "三季度", "四季度"}},
        };

        /// <summary>
        /// Returns a name of Quarter
        /// </summary>
        public static string GetQuarterName(this System.DateTime date, CultureInfo culture = null)
        {
            var quarter = date.GetQuarter();

            if (culture != null && _quarterNamesMap.ContainsKey(culture.TwoLetterISOLanguageName))
                return _quarterNamesMap[culture.TwoLetterISOLanguageName][quarter - 1];

            // Default return quarter Number
            return quarter.ToString();

        }

        /// <summary>
        /// Returns a quarter
        /// </summary>
        public static int GetQuarter(this System.DateTime date)
        {
            // Integer division groups months in threes: May gives (5 + 2) / 3 = 2, December gives
            // (12 + 2) / 3 = 4.
            return (date.Month + 2) / 3;
        }
    }
}
