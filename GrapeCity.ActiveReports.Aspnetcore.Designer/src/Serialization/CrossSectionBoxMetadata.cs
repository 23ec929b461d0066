/*
 * Builds one static coder that maps cross-section box controls to JSON by chaining keyed entries
 * onto the common control coder for "CrossSectionBox". Each entry pairs a getter with a value
 * coder and a fallback: zero for the four edges, false for CloseBorder, transparent background, a
 * black solid line of weight 1 and a uniform zero corner radius.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    using System;
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.SectionReportModel;
    using GrapeCity.ActiveReports.Controls;
    using System.Drawing;

    internal static class CrossSectionBoxMetadata {

        /// <summary>
        /// The static readonly initializer runs once, when the class is first used, so every caller
        /// shares this single instance.
        /// </summary>
        public static readonly Coder<CrossSectionBox> Instance = ReportControlCoders.Control<CrossSectionBox>(JsonCoders.Class<CrossSectionBox>(), "CrossSectionBox")
            .Prop<float>("Top", x => x.Top, InchToTwipsConversion.InchToTwipsDefZero)
            .Prop<float>("Left", x => x.Left, InchToTwipsConversion.InchToTwipsDefZero)
            .Prop<float>("Right", x => x.Right, InchToTwipsConversion.InchToTwipsDefZero)
            .Prop<float>("Bottom", x => x.Bottom, InchToTwipsConversion.InchToTwipsDefZero)
            .Prop<bool>("CloseBorder", c => c.CloseBorder, Coders.BoolDefFalse)
            .Prop<Color>("BackColor", c => c.BackColor, Coders.Color(Color.Transparent))
            .Prop<Color>("LineColor", c => c.LineColor, Coders.Color(Color.Black))
            .Prop<LineStyle>("LineStyle", c => c.LineStyle, Coders.Enum(LineStyle.Solid))
            .Prop<float>("LineWeight", c => c.LineWeight, Coders.Default(Coders.Float, 1F))
            .Prop<CornersRadius>("Radius", c => c.Radius, Coders.Default(CornersRadiusCodec.Instance, new CornersRadius(0.0F)))
            .End();
    }
}
