/*
 * Immutable holder of a report's type, returned by report providers when a report is described by
 * id.
 */
using GrapeCity.ActiveReports.Web.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer
{
    public class ReportDescriptor
    {
        public ReportType Type { get; }

        public ReportDescriptor(ReportType type)
        {
            Type = type;
        }
    }
}
