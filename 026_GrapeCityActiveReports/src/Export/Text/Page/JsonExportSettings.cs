/*
 * Options read by JsonExport: indented output, quoted property names, and the target device used
 * to gather data, which defaults to Export.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
    public class JsonExportSettings
    {
        public bool Formatted { get; set; }
        public bool QuotePropertyNames { get; set; }
        public TargetDeviceKind Target { get; set; } = TargetDeviceKind.Export;
    }
}
