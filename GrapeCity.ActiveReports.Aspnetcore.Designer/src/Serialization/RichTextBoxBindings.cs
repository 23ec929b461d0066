/*
 * Builds the JSON coder for a RichTextBox. It wraps a class coder tagged "RichTextBox" with
 * control, location and border coders, then adds content and layout properties, each with its own
 * default. Unlike ReportInfo, no style coder wraps the result.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    using GrapeCity.ActiveReports.SectionReportModel;

    internal static class RichTextBoxBindings
    {
        public static readonly Coder<RichTextBox> Instance =
            ReportControlCoders.Border<RichTextBox>(ReportControlCoders.Location(ReportControlCoders.Control<RichTextBox>(JsonCoders.Class<RichTextBox>(), "RichTextBox")))
                .Prop<string>("Data", c => c.Html, Coders.OptionalString)
                .Prop<bool>("AutoReplaceFields", c => c.AutoReplaceFields, Coders.BoolDefFalse)
                .Prop<bool>("CanGrow", c => c.CanGrow, Coders.BoolDefTrue)
                .Prop<bool>("CanShrink", c => c.CanShrink, Coders.BoolDefFalse)
                .Prop<System.Drawing.Color>("BackColor", rtb => rtb.BackColor, Coders.Color(System.Drawing.Color.Transparent))
                .Prop<int>("MaxLength", rtb => rtb.MaxLength, Coders.Default(Coders.Int32, 0))
                .Prop<RichTextRenderingType>("RtfRenderingType", rtb => rtb.RtfRenderingType, Coders.Enum(default(RichTextRenderingType)))
                .Prop<bool>("MultiLine", rtb => rtb.Multiline, Coders.BoolDefTrue)
                .End();
    }
}
