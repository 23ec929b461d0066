/*
 * Decides whether a page section prints: a null section never prints, middle pages always print,
 * and the first or last page follows the section's flags.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class PageSectionExtensions
    {
        public static bool PrintOnPage(this IPageSection section, bool isFirstPage, bool isLastPage)
        {
            if (section == null)
                return false;

            if (isFirstPage)
            {
                if (!isLastPage)
                    return section.PrintOnFirstPage;

                return section.PrintOnFirstPage || section.PrintOnLastPage;
            }

            return !isLastPage || section.PrintOnLastPage;
        }
    }
}
