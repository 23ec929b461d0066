/*
 * Reorders a sequence of pages after expanding each one into count theme copies, with the sort
 * keys chosen by a CollateBy mode. GetCollation picks the mode from a report, and the generic
 * Collate does the work. ExpandPages lazily pairs every page with each theme index and with its
 * page number and group. One of three orderings is then applied, and each result is rebuilt
 * through makePage with its new position and theme. The PageInfo2 overload supplies these
 * callbacks through WithTheme.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class PageCollation
    {
        /// <summary>
        /// Reports that are not RenderedReport instances get Simple collation.
        /// </summary>
        public static CollateBy GetCollation(this IReport report)
        {
            RenderedReport rendered = report as RenderedReport;
            if (rendered == null)
            {
                return CollateBy.Simple;
            }
            return rendered.Definition.CollateBy;
        }

        public static IEnumerable<PageInfo2> Collate(this IEnumerable<PageInfo2> pages, CollateBy collateBy, int count)
        {
            return Collate(pages, collateBy, count, (PageInfo2 p) => new PageInfo(p.PageNumber, p.GroupIndex), (PageInfo2 p, int index, int theme) => p.WithTheme(index, theme));
        }

        /// <summary>
        /// Position i is counted after sorting. Take pages 1 and 2 in one group with count 2,
        /// written as page/theme. ValueIndex gives 1/0, 1/1, 2/0, 2/1, while Value and the default
        /// ordering both give 1/0, 2/0, 1/1, 2/1. The default ordering ignores group. OrderBy is
        /// stable, so ties keep input order.
        /// </summary>
        public static IEnumerable<TR> Collate<T, TR>(this IEnumerable<T> pages, CollateBy collateBy, int count, Func<T, PageInfo> getPageInfo, Func<T, int, int, TR> makePage)
        {
            IEnumerable<CollatedPage<T>> cb = ExpandPages<T>(pages, count, getPageInfo);
            if (collateBy == CollateBy.ValueIndex)
            {
                return cb.OrderBy((CollatedPage<T> p) => p.GroupIndex).ThenBy((CollatedPage<T> p) => p.PageNumber).ThenBy((CollatedPage<T> p) => p.ThemeIndex).Select((CollatedPage<T> p, int i) => makePage(p.Page, i, p.ThemeIndex));
            }
            if (collateBy == CollateBy.Value)
            {
                return cb.OrderBy((CollatedPage<T> p) => p.GroupIndex).ThenBy((CollatedPage<T> p) => p.ThemeIndex).ThenBy((CollatedPage<T> p) => p.PageNumber).Select((CollatedPage<T> p, int i) => makePage(p.Page, i, p.ThemeIndex));
            }
            return cb.OrderBy((CollatedPage<T> p) => p.ThemeIndex).ThenBy((CollatedPage<T> p) => p.PageNumber).Select((CollatedPage<T> p, int i) => makePage(p.Page, i, p.ThemeIndex));
        }

        /// <summary>
        /// Deferred iterator that calls getPageInfo once per copy. A count of zero or less yields
        /// no pages.
        /// </summary>
        private static IEnumerable<CollatedPage<T>> ExpandPages<T>(IEnumerable<T> pages, int count, Func<T, PageInfo> getPageInfo)
        {
            foreach (T page in pages)
            {
                for (int theme = 0; theme < count; theme++)
                {
                    yield return new CollatedPage<T>(page, theme, getPageInfo(page));
                }
            }
        }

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

        private struct CollatedPage<T>
        {
            public readonly int ThemeIndex;

            public readonly T Page;

            public readonly int PageNumber;

            public readonly int GroupIndex;

            public CollatedPage(T page, int themeIndex, PageInfo info)
            {
                this = default(CollatedPage<T>);
                Page = page;
                ThemeIndex = themeIndex;
                PageNumber = info.PageNumber;
                GroupIndex = info.GroupIndex;
            }
        }
    }
}
