/*
 * Builds the JSON coder for a ReportInfo control. It wraps a class coder tagged "ReportInfo" with
 * control, location, border and style coders, then adds the control's text, layout, summary and
 * culture properties. Each Prop pairs a JSON key with a getter and a coder that carries its
 * default: true for MultiLine and CanGrow, false for the other flags, and None for SummaryRunning.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    using GrapeCity.ActiveReports.SectionReportModel;

    internal static class ReportInfoBindings
    {
        public static readonly Coder<ReportInfo> Instance =
            ReportControlCoders.Style<ReportInfo>(ReportControlCoders.Border<ReportInfo>(ReportControlCoders.Location(ReportControlCoders.Control<ReportInfo>(JsonCoders.Class<ReportInfo>(), "ReportInfo")))
                .Prop<string>("FormatString", c => c.FormatString, Coders.OptionalString)
                .Prop<bool>("MultiLine", c => c.MultiLine, Coders.BoolDefTrue)
                .Prop<bool>("CanGrow", c => c.CanGrow, Coders.BoolDefTrue)
                .Prop<bool>("CanShrink", c => c.CanShrink, Coders.BoolDefFalse)
                .Prop<bool>("RightToLeft", c => c.RightToLeft, Coders.BoolDefFalse)
                .Prop<SummaryRunning>("SummaryRunning", c => c.SummaryRunning, Coders.Enum<SummaryRunning>(SummaryRunning.None))
                .Prop<string>("SummaryGroup", c => c.SummaryGroup, Coders.OptionalString)
                .Prop<System.Globalization.CultureInfo>("Culture", c => c.Culture, CultureInfoMap.Optional)
                .Prop<string>("Calendar", c => c.Calendar, Coders.OptionalString)
                .End(),
                b => (b.Style, b.ClassName),
                (b, i, j) => { b.ClassName = j; b.Style = i; }
        );
    }
}
