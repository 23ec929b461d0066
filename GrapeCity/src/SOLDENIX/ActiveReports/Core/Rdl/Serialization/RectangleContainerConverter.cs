/*
 * Converts between the design Rectangle and the page report Container. On the Rectangle side most
 * properties are nullable, and going to Container each missing value is replaced with a default. A
 * single PageBreak on the Rectangle maps to the Container's AtStart and AtEnd flags, and
 * ReportModelConverter splits or joins them. Going back, the Container values are copied across
 * directly, except for the page break and the rounding radius, which go through
 * ReportModelConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    static class RectangleContainerConverter
    {
        public static PageReportModel.Container Convert(Rectangle rectangle)
        {
            var container = new PageReportModel.Container();
            ReportModelConverter.ConvertReportItem(container, rectangle);
            // A null PageBreak uses the ChartDefaults value, so the result always has both flags
            // set.
            var pageBreak = ReportModelConverter.ConvertPageBreak(rectangle.PageBreak ?? ChartDefaults.PageBreak);
            container.PageBreakAtStart = pageBreak.AtStart;
            container.PageBreakAtEnd = pageBreak.AtEnd;
            container.NewPage = rectangle.NewPage.GetValueOrDefault();
            // Null ReportItems adds nothing, so the Container's list stays empty.
            container.ReportItems.AddRange(rectangle.ReportItems ?? Enumerable.Empty<PageReportModel.ReportItem>());
            // Defaults used when a value is missing: KeepTogether is false, CanGrow is true and
            // Overflow is Visible.
            container.RoundingRadius = rectangle.RoundingRadius ?? new PageReportModel.RoundingRadius();
            container.KeepTogether = rectangle.KeepTogether ?? false;
            container.ConsumeWhiteSpace = rectangle.ConsumeWhiteSpace ?? ChartDefaults.ConsumeWhiteSpace;
            container.LinkToChild = rectangle.LinkToChild ?? ChartDefaults.LinkToChild;
            container.PageName = rectangle.PageName ?? ExpressionInfo.EmptyString;
            container.CanGrow = rectangle.CanGrow ?? true;
            container.Overflow = rectangle.Overflow ?? PageReportModel.Overflow.Visible;

            return container;
        }

        public static Rectangle Convert(PageReportModel.Container container)
        {
            var rectangle = new Rectangle();
            ReportModelConverter.ConvertReportItem(rectangle, container);
            // ToArray copies the items, so later changes to the Container's list are not seen by
            // the Rectangle.
            rectangle.ReportItems = container.ReportItems.ToArray();
            // Joins the two flags back into one PageBreak value.
            rectangle.PageBreak = ReportModelConverter.ConvertPageBreak(container.PageBreakAtStart, container.PageBreakAtEnd);
            rectangle.NewPage = container.NewPage;
            rectangle.RoundingRadius = ReportModelConverter.NormalizeRoundingRadius(container.RoundingRadius);
            rectangle.KeepTogether = container.KeepTogether;
            rectangle.ConsumeWhiteSpace = container.ConsumeWhiteSpace;
            rectangle.LinkToChild = container.LinkToChild;
            rectangle.PageName = container.PageName;
            rectangle.CanGrow = container.CanGrow;
            rectangle.Overflow = container.Overflow;

            return rectangle;
        }
    }
}
