using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Converters
{
    /// <summary>
    /// Adds nothing of its own; all encoding and decoding comes from CodeDomConverter.
    /// </summary>
    public class ARControlDomConverter : CodeDomConverter
    {
        public static readonly ARControlDomConverter Default = new ARControlDomConverter();
    }
}
