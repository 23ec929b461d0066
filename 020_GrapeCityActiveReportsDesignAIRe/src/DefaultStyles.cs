/*
 * Builds fresh padding styles for chart axis titles, legends, headers and footers. Each call
 * returns a new Style, so callers can change one without touching another.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class DefaultStyles
    {
        private const string DefaultPadding = "2pt";

        internal static Style CreateDefaultAxisTitleStyle()
        {
            return new Style
            {
                PaddingBottom = DefaultPadding,
                PaddingTop = DefaultPadding,
                PaddingRight = DefaultPadding,
                PaddingLeft = DefaultPadding,
            };
        }

        internal static Style CreateDefaultLegendStyle()
        {
            // Legends get 4pt on top, 10pt on the right and 2pt below; left padding is not set.
            return new Style
            {
                PaddingBottom = DefaultPadding,
                PaddingTop = "4pt",
                PaddingRight = "10pt",
            };
        }

        internal static Style CreateDefaultHeaderStyle()
        {
            // Headers and footers are padded only vertically, 2pt above and below.
            return new Style
            {
                PaddingBottom = DefaultPadding,
                PaddingTop = DefaultPadding,
            };
        }

        internal static Style CreateDefaultFooterStyle()
        {
            return new Style
            {
                PaddingBottom = DefaultPadding,
                PaddingTop = DefaultPadding,
            };
        }
    }
}
