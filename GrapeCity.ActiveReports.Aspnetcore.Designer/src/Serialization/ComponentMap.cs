/*
 * Defines reusable JSON coders for three section-report controls: shapes, subreports and text
 * boxes. Each coder starts from JsonCoders.Class, tags the control type with Control, adds the
 * shared location and border members, then maps JSON keys to properties with Prop until End builds
 * the coder. The text box coder is then wrapped twice: once to carry padding and once to carry
 * style and class name, both outside the Prop chain.
 */
using System.Linq.Expressions;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.SectionReportModel;
using SubReport = GrapeCity.ActiveReports.SectionReportModel.SubReport;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    /// <summary>
    /// Holds the coder for Shape controls; some JSON keys differ from the property names, such as
    /// "Shape" for Style and "Radius" for RoundingRadius.
    /// </summary>
    internal static class ShapeCoder
    {
        /// <summary>
        /// Each Prop pairs a JSON key, a property accessor and a coder, and the value passed to
        /// Enum, Color or Default is the default that coder is built with. For example, LineWeight
        /// uses 1.0f and BackColor uses Transparent.
        /// </summary>
        public static readonly Coder<Shape> Instance = JsonCoders.Class<Shape>().Control(
            "Shape").Location().Border()
            .Prop("Shape", c => c.Style, Coders.Enum(ShapeType.Rectangle))
            .Prop("BackgroundStyle", c => c.BackgroundStyle,
                Coders.Enum(BackgroundStyle.Solid))
            .Prop("GradientStyle", c => c.GradientStyle, Coders.Enum(GradientStyle.Horizontal))
            .Prop("BackgroundPattern", c => c.BackgroundPattern,
                Coders.Enum(HatchStyle.DottedGrid))
            .Prop("BackColor", c => c.BackColor, Coders.Color(System.Drawing.Color.Transparent))
            .Prop("BackColor2", c => c.BackColor2, Coders.Color(System.Drawing.Color.Black))
            .Prop("LineColor", c => c.LineColor, Coders.Color(System.Drawing.Color.Black))
            .Prop("LineStyle", c => c.LineStyle, Coders.Enum(LineStyle.Solid))
            .Prop("LineWeight", c => c.LineWeight,
                Coders.Default(Coders.Float, 1.0f))
            .Prop("Radius", c => c.RoundingRadius, Coders.DefaultObject(CornersRadiusCodec.Instance)).End();
    }

    /// <summary>
    /// Holds the coder for SubReport controls.
    /// </summary>
    internal static class SubReportCoder
    {
        /// <summary>
        /// ReportName uses the plain String coder rather than OptionalString, and both CanGrow and
        /// CanShrink use the default-true boolean coder.
        /// </summary>
        public static readonly Coder<GrapeCity.ActiveReports.SectionReportModel.SubReport> Instance =
            JsonCoders.Class<GrapeCity.ActiveReports.SectionReportModel.SubReport>().Control("SubReport").Location().Border()
                .Prop("ReportName", c => c.ReportName, Coders.String)
                .Prop("CanGrow",
                    c => c.CanGrow, Coders.BoolDefTrue)
                .Prop("CanShrink", c => c.CanShrink, Coders.BoolDefTrue)
                .End();
    }

    /// <summary>
    /// Holds the coder for TextBox controls. Padding, style and class name are handled by the
    /// wrappers around the Prop chain rather than inside it.
    /// </summary>
    internal static class TextBoxCoder
    {
        /// <summary>
        /// Coders.Pipe adds padding to the inner coder: one lambda encodes b.Padding through
        /// PaddingConverter and the other decodes a value back into b.Padding.
        /// ReportControlCoders.Style wraps that result with a getter returning the (Style,
        /// ClassName) tuple and the setter below.
        /// </summary>
        public static readonly Coder<TextBox> Instance = ReportControlCoders.Style(Coders.Pipe(JsonCoders.Class<TextBox>().Control("TextBox")
                .Location().Border()
                .Prop("Culture", c => c.Culture, CultureInfoMap.Optional)
                .Prop("Text", c => c.Text, Coders.OptionalString)
                .Prop("HyperLink", c => c.HyperLink, Coders.OptionalString)
                .Prop("OutputFormat", c => c.OutputFormat, Coders.OptionalString)
                .Prop("CurrencyCulture",
                    c => c.CurrencyCulture, CultureInfoMap.Optional)
                .Prop("Calendar", c => c.Calendar, Coders.OptionalString)
                .Prop("MultiLine", c => c.MultiLine, Coders.BoolDefTrue)
                .Prop("CanGrow", c => c.CanGrow, Coders.BoolDefTrue)
                .Prop("CanShrink", c => c.CanShrink, Coders.BoolDefFalse)
                .Prop("RightToLeft", c => c.RightToLeft,
                    Coders.BoolDefFalse)
                .Prop("SummaryType", c => c.SummaryType, Coders.Enum(GrapeCity.ActiveReports.SectionReportModel.SummaryType.None))
                .Prop("SummaryFunc", c => c.SummaryFunc,
                    Coders.Enum(SummaryFunc.Sum))
                .Prop("SummaryRunning", c => c.SummaryRunning, Coders.Enum(SummaryRunning.None))
                .Prop("SummaryGroup", c => c.SummaryGroup,
                    Coders.OptionalString)
                .Prop("DistinctField", c => c.DistinctField,
                    Coders.OptionalString)
                .Prop("CountNullValues", c => c.CountNullValues, Coders.BoolDefFalse)
                .Prop("MinCondenseRate", c => c.MinCondenseRate,
                    Coders.Default(Coders.Int32, 100))
                .Prop("CharacterSpacing",
                    c => c.CharacterSpacing, Coders.FloatDefZero)
                .Prop("LineSpacing", c => c.LineSpacing, Coders.FloatDefZero)
                .End(),
                (b, value) => PaddingConverter.Encode(b.Padding, value),
                (b, value) => b.Padding = PaddingConverter.Decode(value)),
            b => (b.Style, b.ClassName),
            (b, style, className) =>
            {
                // Setter half of the style wrapper: it receives style and class name in the same
                // order the getter returns them and writes both back onto the text box.
                b.ClassName = className;
                b.Style = style;
            });
    }
}
