using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal static class PageKindWriter
	{
		/// <summary>
		/// Adds custom property
		/// </summary>
		/// <param name="customProperties">Custom property coolection</param>
		/// <param name="paperKind">Paper kind</param>
		internal static void AddCustomProperty(CustomPropertyDefinitionCollection customProperties, GrapeCity.ActiveReports.Printing.PaperKind paperKind)
		{
			if (customProperties == null) return;
			// Only the first property with this key is updated or removed, so any later duplicates
			// stay as they are.
			var paperKindProperty = customProperties.FirstOrDefault(x => x.Name == ReportDefaults.PaperKindKey);
            if (string.IsNullOrEmpty(paperKind.ToString()))
			{
				//remove from collection
				if (paperKindProperty != null) customProperties.Remove(paperKindProperty);
				return;
			}
			if (paperKindProperty == null)
			{
				//add to collection
				var prop = new CustomPropertyDefinition(ReportDefaults.PaperKindKey, paperKind.ToString());
				customProperties.Add(prop);
				return;
			}
			// The existing entry is updated in place, so it keeps its position in the collection.
			paperKindProperty.Value = paperKind.ToString();
		}

		/// <summary>
		/// Checks if paper kind property exists
		/// </summary>
		/// <param name="customProperties">Custom properties</param>
		/// <returns>bool</returns>
		internal static bool IsPaperKindPropertyExists(CustomPropertyDefinitionCollection customProperties)
		{
			// This method has no null guard, so a null collection makes FirstOrDefault throw
			// ArgumentNullException.
			return customProperties.FirstOrDefault(x => x.Name == ReportDefaults.PaperKindKey) != null;
		}

		/// <summary>
		/// Sets paper kind property
		/// </summary>
		/// <param name="paperName">Paper name</param>
		/// <param name="customProperties">Custom properties</param>
		/// <param name="currentSourcePapers">Current source papers</param>
		internal static void SetPaperKindProperty(string paperName, CustomPropertyDefinitionCollection customProperties, Designers.DesignPaperSize[] currentSourcePapers)
		{
			if (customProperties == null) return;
			var paperKind = PaperSizeCatalog.FindPaperKind(paperName, currentSourcePapers);
			// When the name matches no paper size, the nullable result falls back to the PaperKind
			// value 0, so that value's name is still written rather than leaving the property
			// unchanged.
			AddCustomProperty(customProperties, paperKind.GetValueOrDefault());
		}
    }
}
