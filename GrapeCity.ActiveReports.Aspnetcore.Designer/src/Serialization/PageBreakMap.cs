/*
 * Declares the page break coder: the Control base plus a vertical position converted between
 * inches and twips, and an enabled flag defaulting to true.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.JsonCoders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.ReportControlCoders;
using Encoder = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coder<GrapeCity.ActiveReports.SectionReportModel.PageBreak>;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    internal static class PageBreakMap
    {
        /// <summary>
        /// A Top of 2 is written as 2880. Only the top offset is stored, and no Location wrapper is
        /// applied.
        /// </summary>
        public static readonly Encoder Instance =
                ReportControlCoders.Control(Class<PageBreak>(), "PageBreak")

                    .Prop("Top", x => x.Top, InchToTwipsConversion.InchToTwipsDefZero)
                    .Prop("Enabled", c => c.Enabled, BoolDefTrue)

                    .End();
    }
}
