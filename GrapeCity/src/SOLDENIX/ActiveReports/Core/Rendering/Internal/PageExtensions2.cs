/*
 * Answers structural questions about page definitions and report sections: whether a page holds a
 * table of contents anywhere inside its containers, and whether a section body directly contains a
 * fixed page.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class PageExtensions2
    {
        /// <summary>
        /// Descends through each Container's ReportItems and then drops the containers themselves,
        /// leaving only leaf items.
        /// </summary>
        private static IEnumerable<ReportItem> Flatten(this Page page)
            => page.ReportItems
                .Flatten(i => (i as Container)?.ReportItems ?? Enumerable.Empty<ReportItem>())
                .Where(i => !(i is Container));

        /// <summary>
        /// A null page yields false rather than throwing.
        /// </summary>
        public static bool HasToc(Page page)
            => page != null && page.Flatten().Any(i => i is TableOfContents);

        /// <summary>
        /// Only the body's top-level items are checked; a fixed page nested inside another item is
        /// not found.
        /// </summary>
        public static bool IsFixedPage(GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportSectionBase section)
            => section.Body.ReportItems.Any(i => i is GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFixedPage);

    }
}
