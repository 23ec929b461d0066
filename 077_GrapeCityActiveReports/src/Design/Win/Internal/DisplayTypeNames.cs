/*
 * Translates between display enum values and their localized strings in both directions. A reverse
 * table is derived from the forward one, and any value or name not in the tables maps to Default.
 * TablixValueGroup uses it for its DisplayType text property.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DisplayTypeNames
	{
		private static readonly Dictionary<DisplayType, string> DisplayTypeMap = new Dictionary<DisplayType, string>()
		{
			{ DisplayType.Default, DataBindingWizardResources.DisplayTypeDefault },
			{ DisplayType.GrandTotal, DataBindingWizardResources.DisplayTypeGrandTotal },
			{ DisplayType.RowTotal, DataBindingWizardResources.DisplayTypeRowTotal },
			{ DisplayType.ParentRowTotal, DataBindingWizardResources.DisplayTypeParentRowTotal },
			{ DisplayType.ColumnTotal, DataBindingWizardResources.DisplayTypeColumnTotal },
			{ DisplayType.ParentColumnTotal, DataBindingWizardResources.DisplayTypeParentColumnTotal }
		};

		/// <summary>
		/// Inverting with ToDictionary throws during type initialization if two display resource
		/// strings are equal, so each must be distinct.
		/// </summary>
		private static readonly Dictionary<string, DisplayType> StringFormatTypeMap =
			DisplayTypeMap.ToDictionary(x => x.Value, x => x.Key);

		public static string GetDisplayName(DisplayType type)
		{
			// In case next version have new display types
			if (DisplayTypeMap.TryGetValue(type, out var actualName))
			{
				return actualName;
			}

			return DataBindingWizardResources.DisplayTypeDefault;
		}

		public static DisplayType GetDisplayType(string name)
		{
			// Lookup is an exact, case-sensitive match against the resource text, so any other
			// text, such as a name from another language, yields Default.
			if (!StringFormatTypeMap.TryGetValue(name, out var type))
			{
				return DisplayType.Default;
			}

			return type;
		}

		public static string[] GetDisplayNames()
		{
			return DisplayTypeMap.Values.ToArray();
		}
	}
}
