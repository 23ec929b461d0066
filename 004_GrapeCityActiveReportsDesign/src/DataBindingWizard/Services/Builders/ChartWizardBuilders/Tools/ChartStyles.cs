/*
 * Creates padding-only styles for chart parts. Each call returns a new Style, so callers can
 * change one without touching another.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Tools
{
    internal static class ChartStyles
    {
        private const string DefaultPadding = "2pt";
        /// <summary>
        /// Axis titles get 2pt on all four sides.
        /// </summary>
        internal static Style CreateDefaultAxisTitleStyle()
        {
            return new Style()
            {
                PaddingBottom = DefaultPadding,
                PaddingTop = DefaultPadding,
                PaddingRight = DefaultPadding,
                PaddingLeft = DefaultPadding,
            };
        }

        /// <summary>
        /// Legend padding is uneven: 4pt top, 10pt right and 2pt bottom, with no left padding set.
        /// </summary>
        internal static Style CreateDefaultLegendStyle()
        {
            return new Style()
            {
                PaddingBottom = DefaultPadding,
                PaddingTop = "4pt",
                PaddingRight = "10pt",
            };
        }

        /// <summary>
        /// Header and footer get only vertical padding, leaving left and right unset.
        /// </summary>
        internal static Style CreateDefaultHeaderStyle()
        {
            return new Style()
            {
                PaddingBottom = DefaultPadding,
                PaddingTop = DefaultPadding,
            };
        }

        internal static Style CreateDefaultFooterStyle()
        {
            return new Style()
            {
                PaddingBottom = DefaultPadding,
                PaddingTop = DefaultPadding,
            };
        }
    }
}
