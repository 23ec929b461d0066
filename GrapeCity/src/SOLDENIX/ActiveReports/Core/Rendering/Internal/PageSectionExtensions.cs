/*
 * Decides whether a page section prints on a page, given whether that page is first and/or last,
 * and a missing section never prints.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class PageSectionExtensions
    {
        public static bool PrintOnPage(this IPageSection pageSection, bool firstPage, bool lastPage)
        {
            if (pageSection == null)
                return false;
            // A single page that is both first and last prints if either flag allows it, and
            // middle pages always print.
            if (firstPage)
            {
                if (!lastPage)
                    return pageSection.PrintOnFirstPage;
                return pageSection.PrintOnFirstPage || pageSection.PrintOnLastPage;
            }
            return !lastPage || pageSection.PrintOnLastPage;
        }
    }
}
