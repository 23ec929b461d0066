using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Converters
{
    /// <summary>
    /// All encoding and decoding comes from CodeDomConverter; a control that no designer has sited
    /// (a report loaded from RPX or built in code) is named by its own Name, as sections are.
    /// </summary>
    public class ARControlDomConverter : CodeDomConverter
    {
        public static readonly ARControlDomConverter Default = new ARControlDomConverter();

        public override string EncodeComponentName(object owner)
        {
            return base.EncodeComponentName(owner) ?? (owner as SectionReportModel.ARControl)?.Name;
        }
    }
}
