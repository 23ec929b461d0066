using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Extension methods to simplify (and encapsulate) working with the report's DocumentMap.
	/// </summary>
	internal static class ReportExtensions2
	{
		/// <summary>
		/// Returns a DocumentMap for the provided report, guaranteeing that it will never be null! Either the IReportDefinition.DocumentMap item will be returned (if found), or a new, empty DocumentMap instance will be returned.
		/// </summary>
		/// <param name="report">Report instance for which document map instance is to be retrieved.</param>
		/// <returns>Active DocumentMap or a new, empty DocumentMap instance.</returns>
		public static DocumentMap GetDocumentMap(this IReport report)
		{
			if (report == null)
			{
				return new DocumentMap();
			}

			// Falls back to an empty map when the report exposes no DocumentMap service, so
			// callers never need a null check.
			var documentMap = report.GetService(typeof(DocumentMap)) as DocumentMap;
			return documentMap ?? new DocumentMap();
		}

		/// <summary>
		/// Returns a numbering style for the specified level.
		/// </summary>
		/// <param name="report">Report instance for which level numbering style is to be retrieved.</param>
		/// <param name="level">A level for which a numbering style is to be retrieved. Note that zero-based level is expected.</param>
		/// <returns>NumberingStyle value specific to the requested Level, or the document map's numbering style, or the default value.</returns>
		public static NumberingStyle GetLevelNumberingStyle(this IReport report, int level)
		{
			// Level zero and negative levels always use the default style without consulting the
			// style sheet or the document map.
			if (level <= 0)
			{
				return NumberingStyle.Default;
			}

			var styleProvider = report?.GetService(typeof(IStyleSheetService)) as IStyleSheetService;
			if (styleProvider != null)
			{
				var style = styleProvider.GetStyle(level);
				// The style sheet value is mapped to NumberingStyle by name, ignoring case; a name
				// with no matching member makes Enum.Parse throw.
				var levelStyle = (NumberingStyle)Enum.Parse(typeof(NumberingStyle), style.NumberingStyle.ToString(), true);
				// Default from the style sheet means "not set", so lookup continues with the
				// document map.
				if (levelStyle != NumberingStyle.Default)
				{
					return levelStyle;
				}
			}

			var docMap = report.GetDocumentMap();
			// Document map levels are indexed from level 1, so level 3 reads Levels[2]; levels
			// beyond the list use the map-wide style.
			if (level - 1 >= docMap.Levels.Count)
			{
				return docMap.NumberingStyle;
			}

			return docMap.Levels[level - 1].NumberingStyle;
		}
	}
}
