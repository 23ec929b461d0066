/*
 * Converts a line between the JSON design model and the page report model. The JSON side describes
 * a line by start and end points plus width, style and color. The model side stores a position, a
 * size and border style values. Start and end map to Left/Top plus Width/Height as the difference
 * of the points, and the reverse adds the size back onto the position.
 */
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class LineConverter
    {
        public static GrapeCity.ActiveReports.PageReportModel.Line Convert(GrapeCity.ActiveReports.Rdl.Json.Design.Line line)
        {
            GrapeCity.ActiveReports.PageReportModel.Line romLine = new GrapeCity.ActiveReports.PageReportModel.Line();
            romLine.AccessibleDescription = line.AccessibleDescription ?? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.PageReportModel.ReportItem)romLine, (GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)line);
            // Geometry is set after ConvertReportItem, so these values win over any position or
            // size that call assigned. Example: start (1in, 2in) and end (3in, 5in) give Left 1in,
            // Top 2in, Width 2in and Height 3in.
            romLine.Left = line.StartPoint.X;
            romLine.Top = line.StartPoint.Y;
            romLine.Width = line.EndPoint.X - line.StartPoint.X;
            romLine.Height = line.EndPoint.Y - line.StartPoint.Y;
            // A border value is written only when the JSON value differs from the literal 1pt,
            // Solid or Black. On a match, the border property keeps what the new Line already
            // holds. A null that passes the check becomes the matching ChartDefaults value.
            if (line.LineWidth != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse("1pt"))
                romLine.Style.BorderWidth.Default = line.LineWidth ?? ChartDefaults.LineWidth;
            if (line.LineStyle != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse("Solid"))
                romLine.Style.BorderStyle.Default = line.LineStyle ?? ChartDefaults.LineStyle;
            if (line.LineColor != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse("Black"))
                romLine.Style.BorderColor.Default = line.LineColor ?? ChartDefaults.LineColor;
            return romLine;
        }

        public static GrapeCity.ActiveReports.Rdl.Json.Design.Line Convert(GrapeCity.ActiveReports.PageReportModel.Line romLine)
        {
            GrapeCity.ActiveReports.Rdl.Json.Design.Line line = new GrapeCity.ActiveReports.Rdl.Json.Design.Line()
            {
                AccessibleDescription = romLine.AccessibleDescription
            };
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)line, (GrapeCity.ActiveReports.PageReportModel.ReportItem)romLine);
            line.StartPoint = new GrapeCity.ActiveReports.Rdl.Json.Design.Point()
            {
                X = romLine.Left,
                Y = romLine.Top
            };
            line.EndPoint = new GrapeCity.ActiveReports.Rdl.Json.Design.Point()
            {
                X = romLine.Left + romLine.Width,
                Y = romLine.Top + romLine.Height
            };
            // A border value that IsInheritedValue reports as inherited is replaced by its
            // ChartDefaults value. This way the JSON line always carries a concrete width, style
            // and color.
            line.LineWidth = GrapeCity.ActiveReports.PageReportModel.StyleExpressionExtensions.IsInheritedValue(romLine.Style.Border.Width) ? ChartDefaults.LineWidth : romLine.Style.Border.Width;
            line.LineStyle = GrapeCity.ActiveReports.PageReportModel.StyleExpressionExtensions.IsInheritedValue(romLine.Style.Border.Style) ? ChartDefaults.LineStyle : romLine.Style.Border.Style;
            line.LineColor = GrapeCity.ActiveReports.PageReportModel.StyleExpressionExtensions.IsInheritedValue(romLine.Style.Border.Color) ? ChartDefaults.LineColor : romLine.Style.Border.Color;
            return line;
        }
    }
}
