using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ReportLayoutExtensions
	{
		/// <summary>
		/// Walks nested containers and keeps only items that are not containers, so a table of
		/// contents anywhere inside a rectangle is still found.
		/// </summary>
		static IEnumerable<ReportItem> GetLeafReportItems(this Page page)
		{
			return page.ReportItems.Flatten(r =>
			{
				var c = r as Container;
				if (c == null)
					return Enumerable.Empty<ReportItem>();

				return c.ReportItems;
			}).Where(r => !(r is Container));
		}

		/// <summary>
		/// Determines whether the page contains a table of contents.
		/// </summary>
		public static bool HasToc(this Page page)
		{
			// A null page counts as having no table of contents.
			return page?.GetLeafReportItems().Any(i => i is TableOfContents) == true;
		}

		/// <summary>
		/// Determines whether the section body contains a fixed page.
		/// </summary>
		public static bool IsFixedPage(this ReportSectionBase section)
		{
			return section.Body.ReportItems.Any(item => item is IFixedPage);
		}
	}
}
