/*
 * Holds plain data for the viewer: ReportDetails carries a report's name, parameters, export and
 * section lists and display settings as public fields, and ReportDescriptor wraps a report type
 * that is fixed at construction.
 */
using System;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class ReportDetails
    {
        public string Name;
        public bool GalleyModeAllowed;
        public object[] Parameters;
        public string ParametersView;
        public string[] Exports;
        public string[] Sections;
        public string DisplayType;
        public string SizeType;
        public ReportType Type;
        public ViewerType ViewerType;
    }
}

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
