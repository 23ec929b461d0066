/*
 * Converts between FormatType values and their localized column-format names, both ways, and lists
 * those names. Lookups that miss resolve to General or its name, so a bad input degrades to the
 * general format instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class FormatTypeMapper
    {
        private static readonly Dictionary<FormatType, string> FormatTypeMap = new Dictionary<FormatType, string>
        {
            { FormatType.General, TableColumnsGeneralFormat },
            { FormatType.Currency, TableColumnsCurrencyFormat },
            { FormatType.Number, TableColumnsNumberFormat },
            { FormatType.Percent, TableColumnsPercentFormat },
            { FormatType.Date, TableColumnsDateFormat },
        };

        /// <summary>
        /// Reverse of FormatTypeMap; ToDictionary requires the five resource strings to be distinct
        /// or the class fails to initialize.
        /// </summary>
        private static readonly Dictionary<string, FormatType> StringFormatTypeMap = FormatTypeMap.ToDictionary(kv => kv.Value, kv => kv.Key);

        public static string GetFormatName(FormatType formatType)
        {
            return FormatTypeMap.TryGetValue(formatType, out var value) ? value : TableColumnsGeneralFormat;
        }

        /// <summary>
        /// Returns FormatType for given format name.
        /// </summary>
        /// <param name="formatType">Format name</param>
        /// <returns><see cref="FormatType"/>.</returns>
        public static FormatType GetFormatType(string formatType)
        {
            // Exact, case-sensitive match; for example a trimmed or differently cased name gives
            // General, and null throws.
            return StringFormatTypeMap.TryGetValue(formatType, out var value) ? value : FormatType.General;
        }

        public static string[] GetFormatNames()
        {
            // Returns a fresh array on every call.
            return FormatTypeMap.Values.ToArray();
        }
    }
}
