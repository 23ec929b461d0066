/*
 * Converts between AlignmentType values and their localized column-alignment names, both ways, and
 * supplies the four names for a picker. Unknown values or names resolve to Left, or to Left's
 * name, rather than failing.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class AlignmentTypeMapper
    {
        private static readonly Dictionary<AlignmentType, string> AlignmentTypeMap = new Dictionary<AlignmentType, string>
        {
            { AlignmentType.Left, TableColumnsAlignmentLeft },
            { AlignmentType.Center, TableColumnsAlignmentCenter },
            { AlignmentType.Right, TableColumnsAlignmentRight },
            { AlignmentType.Justify, TableColumnsAlignmentJustify },
        };

        /// <summary>
        /// Inverse of AlignmentTypeMap; ToDictionary throws if two alignment resource strings are
        /// equal, so they must stay distinct.
        /// </summary>
        private static readonly Dictionary<string, AlignmentType> StringFormatTypeMap = AlignmentTypeMap.ToDictionary(kv => kv.Value, kv => kv.Key);

        public static string GetAlignmentName(AlignmentType alignmentType)
        {
            return AlignmentTypeMap.TryGetValue(alignmentType, out var value) ? value : TableColumnsAlignmentLeft;
        }

        /// <summary>
        /// Returns AlignmentType for given AlignmentType name.
        /// </summary>
        /// <param name="alignmentType">AlignmentType name</param>
        /// <returns><see cref="AlignmentType"/>.</returns>
        public static AlignmentType GetAlignmentType(string alignmentType)
        {
            // Lookup uses the dictionary's default ordinal comparison, so a name differing only in
            // case falls back to Left; null throws.
            return StringFormatTypeMap.TryGetValue(alignmentType, out var value) ? value : AlignmentType.Left;
        }

        public static string[] GetAlignmentNames()
        {
            // Builds a new array on each call, so callers may change it without affecting the map.
            return AlignmentTypeMap.Values.ToArray();
        }
    }
}
