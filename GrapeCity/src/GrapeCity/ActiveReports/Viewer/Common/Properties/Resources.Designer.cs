using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace GrapeCity.ActiveReports.Viewer.Common.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("GrapeCity.ActiveReports.Viewer.Common.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static Bitmap CmdIcon_firstpage
        {
            get { return (Bitmap)ResourceManager.GetObject("CmdIcon_firstpage", resourceCulture); }
        }

        internal static Bitmap CmdIcon_lastpage
        {
            get { return (Bitmap)ResourceManager.GetObject("CmdIcon_lastpage", resourceCulture); }
        }

        internal static Bitmap CmdIcon_nextpage
        {
            get { return (Bitmap)ResourceManager.GetObject("CmdIcon_nextpage", resourceCulture); }
        }

        internal static Bitmap CmdIcon_previouspage
        {
            get { return (Bitmap)ResourceManager.GetObject("CmdIcon_previouspage", resourceCulture); }
        }

        internal static string CustomPaperName
        {
            get { return ResourceManager.GetString("CustomPaperName", resourceCulture); }
        }

        internal static string CustomPrintDialog_AdvancedButtonText
        {
            get { return ResourceManager.GetString("CustomPrintDialog_AdvancedButtonText", resourceCulture); }
        }

        internal static string DrillthroughReportNotFoundOrFailed
        {
            get { return ResourceManager.GetString("DrillthroughReportNotFoundOrFailed", resourceCulture); }
        }

        internal static string DrillthroughReportParametersFailed
        {
            get { return ResourceManager.GetString("DrillthroughReportParametersFailed", resourceCulture); }
        }

        internal static string Error_BookmarkNotFound
        {
            get { return ResourceManager.GetString("Error_BookmarkNotFound", resourceCulture); }
        }

        internal static string ExportType_Csv
        {
            get { return ResourceManager.GetString("ExportType_Csv", resourceCulture); }
        }

        internal static string ExportType_Docx
        {
            get { return ResourceManager.GetString("ExportType_Docx", resourceCulture); }
        }

        internal static string ExportType_Excel
        {
            get { return ResourceManager.GetString("ExportType_Excel", resourceCulture); }
        }

        internal static string ExportType_Html
        {
            get { return ResourceManager.GetString("ExportType_Html", resourceCulture); }
        }

        internal static string ExportType_Pdf
        {
            get { return ResourceManager.GetString("ExportType_Pdf", resourceCulture); }
        }

        internal static string ExportType_RichText
        {
            get { return ResourceManager.GetString("ExportType_RichText", resourceCulture); }
        }

        internal static string ExportType_Text
        {
            get { return ResourceManager.GetString("ExportType_Text", resourceCulture); }
        }

        internal static string ExportType_Word
        {
            get { return ResourceManager.GetString("ExportType_Word", resourceCulture); }
        }

        internal static string ExportType_Xml
        {
            get { return ResourceManager.GetString("ExportType_Xml", resourceCulture); }
        }

        internal static string InvalidParameter
        {
            get { return ResourceManager.GetString("InvalidParameter", resourceCulture); }
        }

        internal static string MarginError_Bottom
        {
            get { return ResourceManager.GetString("MarginError_Bottom", resourceCulture); }
        }

        internal static string MarginError_Left
        {
            get { return ResourceManager.GetString("MarginError_Left", resourceCulture); }
        }

        internal static string MarginError_LeftAndRight
        {
            get { return ResourceManager.GetString("MarginError_LeftAndRight", resourceCulture); }
        }

        internal static string MarginError_Right
        {
            get { return ResourceManager.GetString("MarginError_Right", resourceCulture); }
        }

        internal static string MarginError_Top
        {
            get { return ResourceManager.GetString("MarginError_Top", resourceCulture); }
        }

        internal static string MarginError_TopAndBottom
        {
            get { return ResourceManager.GetString("MarginError_TopAndBottom", resourceCulture); }
        }

        internal static string MeasureUnit_Cantimeter
        {
            get { return ResourceManager.GetString("MeasureUnit_Cantimeter", resourceCulture); }
        }

        internal static string MeasureUnit_Inch
        {
            get { return ResourceManager.GetString("MeasureUnit_Inch", resourceCulture); }
        }

        internal static string MultivalueParameter_SelectAll
        {
            get { return ResourceManager.GetString("MultivalueParameter_SelectAll", resourceCulture); }
        }

        internal static Bitmap Options
        {
            get { return (Bitmap)ResourceManager.GetObject("Options", resourceCulture); }
        }

        internal static string PagesPerSheet_ValidValues
        {
            get { return ResourceManager.GetString("PagesPerSheet_ValidValues", resourceCulture); }
        }

        internal static string ParameterNotFoundError
        {
            get { return ResourceManager.GetString("ParameterNotFoundError", resourceCulture); }
        }

        internal static string RdlDashboardModeLimitationsDatails
        {
            get { return ResourceManager.GetString("RdlDashboardModeLimitationsDatails", resourceCulture); }
        }

        internal static string RdlDashboardModeLimitationsHeader
        {
            get { return ResourceManager.GetString("RdlDashboardModeLimitationsHeader", resourceCulture); }
        }

        internal static Bitmap Remove
        {
            get { return (Bitmap)ResourceManager.GetObject("Remove", resourceCulture); }
        }

        internal static string SearchResult_BeforeBegin
        {
            get { return ResourceManager.GetString("SearchResult_BeforeBegin", resourceCulture); }
        }

        internal static string SearchResult_PastEnd
        {
            get { return ResourceManager.GetString("SearchResult_PastEnd", resourceCulture); }
        }

        internal static string Toggle_parameter_format_error
        {
            get { return ResourceManager.GetString("Toggle_parameter_format_error", resourceCulture); }
        }

        internal static string ValidationError_InvalidDataType
        {
            get { return ResourceManager.GetString("ValidationError_InvalidDataType", resourceCulture); }
        }

        internal static string ValidationError_NotValidated
        {
            get { return ResourceManager.GetString("ValidationError_NotValidated", resourceCulture); }
        }

        internal static string ValidationError_ValueRequired
        {
            get { return ResourceManager.GetString("ValidationError_ValueRequired", resourceCulture); }
        }
    }
}
