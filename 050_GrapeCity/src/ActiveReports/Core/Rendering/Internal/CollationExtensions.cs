/*
 * Expands a page sequence into one copy per theme, sorts the copies by the chosen collation mode,
 * and rebuilds each copy through a caller-supplied factory. The LayoutPage overload reads page
 * number and group index from each page and builds its results with WithTheme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class CollationExtensions
	{
		/// <summary>
		/// Falls back to the default CollateBy when the report is not a RenderedReport.
		/// </summary>
		public static CollateBy GetCollation(this IReport report) => (report as RenderedReport)?.Definition.CollateBy ?? default (CollateBy);
		public static IEnumerable<LayoutPage> Collate(this IEnumerable<LayoutPage> pages, CollateBy collateBy, int themeCount) => pages.Collate(collateBy, themeCount, a => new PageInfo(a.PageNumber, a.GroupIndex), (a, b, c) => a.WithTheme(b, c));

		public struct PageInfo
		{
			public readonly int PageNumber;
			public readonly int GroupIndex;

			public PageInfo(int pageNumber, int groupIndex)
			{
				PageNumber = pageNumber;
				GroupIndex = groupIndex;
			}
		}

		public static IEnumerable<TR> Collate<T, TR>(this IEnumerable<T> pages, CollateBy collateBy, int themeCount, Func<T, PageInfo> pageInfo, Func<T, int, int, TR> makePage)
		{
			// set up the page collation
			var collatedPages = EnumerateImages(pages, themeCount, pageInfo);
			switch (collateBy)
			{
				case CollateBy.ValueIndex:
					// Within each group, all themes of a page stay together: pages 1 and 2 with
					// two themes give p1t0, p1t1, p2t0, p2t1. The Select index is the zero-based
					// output position.
					return collatedPages.OrderBy(a => a.GroupIndex).ThenBy(a => a.PageNumber).ThenBy(a => a.ThemeIndex)
						.Select((a, b) => makePage(a.Page, b, a.ThemeIndex));
				case CollateBy.Value:
					// Within each group, each theme runs over all pages: p1t0, p2t0, p1t1, p2t1.
					return collatedPages.OrderBy(a => a.GroupIndex).ThenBy(a => a.ThemeIndex).ThenBy(a => a.PageNumber)
						.Select((a, b) => makePage(a.Page, b, a.ThemeIndex));
				default:
					// Groups are ignored, so all pages for theme 0 come before any page for theme
					// 1.
					return collatedPages.OrderBy(a => a.ThemeIndex).ThenBy(a => a.PageNumber)
						.Select((a, b) => makePage(a.Page, b, a.ThemeIndex));
			}
		}

		private static IEnumerable<CollatedPage<T>> EnumerateImages<T>(IEnumerable<T> pages, int themeCount, Func<T, PageInfo> pageInfo)
		{
			foreach (var p in pages)
			{
				// A themeCount of zero or less yields no pages at all.
				for (var i = 0; i < themeCount; i++)
					yield return new CollatedPage<T>(p, i, pageInfo(p));
			}
		}

		private struct CollatedPage<T>
		{
			public readonly int ThemeIndex;
			public readonly T Page;
			public readonly int PageNumber;
			public readonly int GroupIndex;

			public CollatedPage(T page, int themeIndex, PageInfo info)
			{
				Page = page;
				ThemeIndex = themeIndex;
				PageNumber = info.PageNumber;
				GroupIndex = info.GroupIndex;
			}
		}
	}
}
