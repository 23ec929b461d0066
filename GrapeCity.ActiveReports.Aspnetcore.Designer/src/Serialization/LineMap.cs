/*
 * Declares the Line coder: the Control base plus endpoint coordinates, line color, style, weight
 * and bottom anchoring. It applies no Location wrapper; the line's position is carried entirely by
 * its four endpoint values.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.JsonCoders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.ReportControlCoders;
using Encoder = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coder<GrapeCity.ActiveReports.SectionReportModel.Line>;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    internal class LineMap
    {
        /// <summary>
        /// Endpoints are multiplied by 1440 on write, so an X2 of 1.5 is stored as 2160 and divided
        /// back to 1.5 on read. A missing value takes the default of 0.
        /// </summary>
        public static readonly Encoder Instance =
                ReportControlCoders.Control(Class<Line>(), "Line")

                    .Prop("X1", c => c.X1, InchToTwipsConversion.InchToTwipsDefZero)
                    .Prop("Y1", c => c.Y1, InchToTwipsConversion.InchToTwipsDefZero)
                    .Prop("X2", c => c.X2, InchToTwipsConversion.InchToTwipsDefZero)
                    .Prop("Y2", c => c.Y2, InchToTwipsConversion.InchToTwipsDefZero)
                    .Prop("LineColor", c => c.LineColor, Color(System.Drawing.Color.Black))
                    .Prop("LineStyle", c => c.LineStyle, Enum(LineStyle.Solid))
                    .Prop("LineWeight", c => c.LineWeight, Coders.Default(Float, 1f))
                    .Prop("AnchorBottom", c => c.AnchorBottom, BoolDefFalse)

                .End();
    }
}
