/*
 * Translates between DisplayType values and their localized names for the tablix value settings.
 * Six modes are mapped: Default plus five modes named after grand, row and column totals. The
 * reverse map is derived from the forward one, and a miss in either direction falls back to
 * Default. TablixValueViewModel uses the name round trip to learn which mode the user picked
 * before checking for percentage modes.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers
{
    internal static class DisplayTypeMapper
    {
        private static readonly Dictionary<DisplayType, string> DisplayTypeMap
            = new Dictionary<DisplayType, string>
            {
                {DisplayType.Default, DataBindingWizardResources.DisplayTypeDefault},
                {DisplayType.GrandTotal, DataBindingWizardResources.DisplayTypeGrandTotal},

                {DisplayType.RowTotal, DataBindingWizardResources.DisplayTypeRowTotal},
                {DisplayType.ParentRowTotal, DataBindingWizardResources.DisplayTypeParentRowTotal},

                {DisplayType.ColumnTotal, DataBindingWizardResources.DisplayTypeColumnTotal},
                {DisplayType.ParentColumnTotal, DataBindingWizardResources.DisplayTypeParentColumnTotal},
            };

        /// <summary>
        /// The inverse of DisplayTypeMap. ToDictionary throws when the class is first used if two
        /// display resource strings are equal.
        /// </summary>
        private static readonly Dictionary<string, DisplayType> StringFormatTypeMap =
            DisplayTypeMap.ToDictionary(kv => kv.Value, kv => kv.Key);

        public static string GetDisplayName(DisplayType displayType)
        {
            if (!DisplayTypeMap.TryGetValue(displayType, out string mapValue))
            {
                // An unmapped enum value is shown as Default, which is not a percentage mode.
                return DataBindingWizardResources.DisplayTypeDefault;
            }

            return mapValue;
        }

        public static DisplayType GetDisplayType(string displayType)
        {
            if (!StringFormatTypeMap.TryGetValue(displayType, out DisplayType mapValue))
            {
                // An unknown name becomes Default, so no format change follows in
                // TablixValueViewModel. A null name throws ArgumentNullException.
                return DisplayType.Default;
            }

            return mapValue;
        }

        public static string[] GetDisplayNames()
        {
            // Returns a new array of all six names on each call.
            return DisplayTypeMap.Values.ToArray();
        }
    }
}
