/*
 * Builds the Label coder in layers. The Control, Location and Border wrappers plus the
 * label-specific Prop entries form the core. Pipe then adds the padding as four flat keys in the
 * same JSON object through PaddingConverter. Style wraps the result to carry the Style and
 * ClassName pair.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.JsonCoders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.ReportControlCoders;
using Encoder = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coder<GrapeCity.ActiveReports.SectionReportModel.Label>;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    internal static class LabelMap
    {
        /// <summary>
        /// The getter returns the pair as (Style, ClassName), and the setter receives it as s and
        /// c, assigning ClassName before Style.
        /// </summary>
        public static readonly Encoder Instance =
                ReportControlCoders.Style(
                    Coders.Pipe(
                    ReportControlCoders.Border(ReportControlCoders.Location(ReportControlCoders.Control(Class<Label>(), "Label")))

                        .Prop("Text", c => c.Text, OptionalString)
                        .Prop("HyperLink", c => c.HyperLink, OptionalString)
                        .Prop("MultiLine", c => c.MultiLine, BoolDefTrue)
                        .Prop("RightToLeft", c => c.RightToLeft, BoolDefFalse)
                        .Prop("Angle", c => c.Angle, Coders.Default(Int32, 0))
                        .Prop("MinCondenseRate", c => c.MinCondenseRate, Coders.Default(Int32, 100))
                        .Prop("CharacterSpacing", c => c.CharacterSpacing, Coders.Default(Float, 0f))
                        .Prop("LineSpacing", c => c.LineSpacing, Coders.Default(Float, 0f))

                    .End(),
                    (b, i) => PaddingConverter.Encode(b.Padding, i),
                    (b, i) => b.Padding = PaddingConverter.Decode(i)),
                    x => (x.Style, x.ClassName),
                    (x, s, c) => { x.ClassName = c; x.Style = s; }
                );
    }
}
