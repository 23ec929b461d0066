/*
 * Builds the static coder that maps cross-section line controls to JSON, chaining keyed entries
 * onto the common control coder for "CrossSectionLine". It has the box coder's edge and line
 * entries but no CloseBorder, BackColor or Radius; edges fall back to zero, line color to black,
 * style to solid and weight to 1.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    using System;
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.SectionReportModel;
    using System.Drawing;

    internal static class CrossSectionLineMetadata {

        public static readonly Coder<CrossSectionLine> Instance = ReportControlCoders.Control<CrossSectionLine>(JsonCoders.Class<CrossSectionLine>(), "CrossSectionLine")
            .Prop<float>("Top", x => x.Top, InchToTwipsConversion.InchToTwipsDefZero)
            .Prop<float>("Left", x => x.Left, InchToTwipsConversion.InchToTwipsDefZero)
            .Prop<float>("Right", x => x.Right, InchToTwipsConversion.InchToTwipsDefZero)
            .Prop<float>("Bottom", x => x.Bottom, InchToTwipsConversion.InchToTwipsDefZero)
            .Prop<Color>("LineColor", c => c.LineColor, Coders.Color(Color.Black))
            .Prop<LineStyle>("LineStyle", c => c.LineStyle, Coders.Enum(LineStyle.Solid))
            .Prop<float>("LineWeight", c => c.LineWeight, Coders.Default(Coders.Float, 1F))
            .End();
    }
}
