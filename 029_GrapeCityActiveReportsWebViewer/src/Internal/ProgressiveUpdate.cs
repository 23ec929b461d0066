/*
 * Declares two plain data holders used by the viewer. ReportInfoModel gathers descriptive data
 * about one report in public mutable fields. ExportFormatInfo is an immutable pair of MIME type
 * and file extension.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    using ReportType = GrapeCity.ActiveReports.Web.Viewer.Services.ReportType;
    using ViewerType = GrapeCity.ActiveReports.Web.Viewer.Services.ViewerType;
    using System;
    using GrapeCity.ActiveReports.Web.Viewer.Services;
    using GrapeCity.ActiveReports.Web.Viewer.Implementation;

    internal class ReportInfoModel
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

    /// <summary>
    /// Both values are fixed by the constructor and cannot be reassigned afterwards.
    /// </summary>
    internal class ExportFormatInfo
    {
        public readonly string MimeType;
        public readonly string FileExtension;

        public ExportFormatInfo(string mimeType, string fileExtension)
        {
            MimeType = mimeType;
            FileExtension = fileExtension;
        }
    }

}
