using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ReportExtensions2
	{
		/// <summary>
		/// Gets the document map of the report.
		/// </summary>
		/// <param name="report">The instance of the report.</param>
		/// <returns>The document map.</returns>
		public static DocumentMap GetDocumentMap(this IReport report)
		{
			if (report == null)
			{
				return new DocumentMap();
			}
			return report.GetService(typeof(DocumentMap)) as DocumentMap ?? new DocumentMap();
		}

		/// <summary>
		/// Tries to get the numbering style of a document map level specified by the nesting level.
		/// </summary>
		/// <param name="report">The instance of the report.</param>
		/// <param name="documentMapLevelIndex">The nesting level of the document map level.</param>
		/// <returns>If the style sheet defines a numbering style for the level, returns that style, otherwise, returns the style retrieved from the level of the document map.</returns>
		public static NumberingStyle GetLevelNumberingStyle(this IReport report, int documentMapLevelIndex)
		{
			// Levels are 1-based, and 0 or a negative value means no numbering. Level n reads
			// documentMap.Levels[n - 1]. A level past the defined list falls back to the map-wide
			// style.
			if (documentMapLevelIndex <= 0)
			{
				return NumberingStyle.None;
			}
			IStyleSheetService styleSheetService = ((report != null) ? (report.GetService(typeof(IStyleSheetService)) as IStyleSheetService) : null);
			if (styleSheetService != null)
			{
				Style style = styleSheetService.GetStyle(documentMapLevelIndex);
				// Converts between two enum types by member name, ignoring case. It throws if the
				// stylesheet value has no matching name in NumberingStyle.
				NumberingStyle numberingStyle = (NumberingStyle)Enum.Parse(typeof(NumberingStyle), style.NumberingStyle.ToString(), true);
				// A stylesheet style of None does not win; it defers to the document map setting.
				if (numberingStyle != NumberingStyle.None)
				{
					return numberingStyle;
				}
			}
			// Safe to call on a null report, since GetDocumentMap then returns an empty map.
			DocumentMap documentMap = report.GetDocumentMap();
			if (documentMapLevelIndex - 1 >= documentMap.Levels.Count)
			{
				return documentMap.NumberingStyle;
			}
			return documentMap.Levels[documentMapLevelIndex - 1].NumberingStyle;
		}
	}
}
