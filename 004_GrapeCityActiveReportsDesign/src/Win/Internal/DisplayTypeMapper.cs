/*
 * Converts between DisplayType values and their localized names in both directions and lists all
 * six names. A missed lookup resolves to Default or its name, so an unrecognized string silently
 * becomes the plain display.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class DisplayTypeMapper
    {
        private static readonly Dictionary<DisplayType, string> DisplayTypeMap = new Dictionary<DisplayType, string>
        {
            { DisplayType.Default, DisplayTypeDefault },
            { DisplayType.GrandTotal, DisplayTypeGrandTotal },
            { DisplayType.RowTotal, DisplayTypeRowTotal },
            { DisplayType.ParentRowTotal, DisplayTypeParentRowTotal },
            { DisplayType.ColumnTotal, DisplayTypeColumnTotal },
            { DisplayType.ParentColumnTotal, DisplayTypeParentColumnTotal },
        };

        /// <summary>
        /// Inverse of DisplayTypeMap; the six resource strings must differ, since ToDictionary
        /// throws on a duplicate key during static initialization.
        /// </summary>
        private static readonly Dictionary<string, DisplayType> StringFormatTypeMap = DisplayTypeMap.ToDictionary(kv => kv.Value, kv => kv.Key);

        public static string GetDisplayName(DisplayType displayType)
        {
            return DisplayTypeMap.TryGetValue(displayType, out var value) ? value : DisplayTypeDefault;
        }

        public static DisplayType GetDisplayType(string displayType)
        {
            // Exact, case-sensitive match; anything else, such as text from another language,
            // gives Default, and null throws.
            return StringFormatTypeMap.TryGetValue(displayType, out var value) ? value : DisplayType.Default;
        }

        public static string[] GetDisplayNames()
        {
            return DisplayTypeMap.Values.ToArray();
        }
    }
}
