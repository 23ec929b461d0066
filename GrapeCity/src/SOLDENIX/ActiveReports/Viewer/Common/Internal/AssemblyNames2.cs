/*
 * Holds the identities used for the product's assemblies, types and namespaces as compile-time
 * text. These are full display names with version, culture and public key token, plain simple
 * names, friend strings carrying the full public key, and namespace-qualified type names. The
 * three static methods build the same forms for any simple name, so new entries can be derived
 * instead of typed out. Nothing here loads or checks an assembly. Every value is a literal or a
 * join of literals, so a mistyped name fails only where it is later resolved.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  /// <summary>
  /// Static and internal, so only this assembly and its friend assemblies can read the constants.
  /// Because they are const, each value is copied into calling code at compile time, and a change
  /// reaches callers only after they are rebuilt.
  /// </summary>
  internal static class AssemblyNames2{
	/// <summary>
	/// Sixteen hex digits, the eight-byte token form of a strong-name key. The full names below
	/// repeat this literal instead of reading it, so changing it here alone leaves them with the
	/// old token.
	/// </summary>
	public const string PublicKeyToken = "cc4967777c49a3ff";

        #region Assembly Names

        /// <summary>
        /// Simple name only, paired with the separate token on the next line. GetAssemblyFullName
        /// would attach the product token, not this one, so a full name for it must be joined by
        /// hand.
        /// </summary>
        public const string BlendAssemblyName = "Blend";

        public const string BlendAssemblyPublicToken = "31bf3856ad364e35";

        /// <summary>
        /// A complete display name in the Name, Version, Culture, PublicKeyToken order that
        /// AssemblyName parses, with its own version and token rather than the product's.
        /// </summary>
        public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.0.1.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

        /// <summary>
        /// Name plus the full public key in hex rather than the token, the Name, PublicKey=...
        /// shape that InternalsVisibleTo takes for a strong-named friend. The key text is identical
        /// to PublicKey and to what GetAssemblyInfo appends, so ViewerAssemblyInfo equals
        /// GetAssemblyInfo(ViewerAssemblyName).
        /// </summary>
        public const string ViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Win" + ", PublicKey=0024000004800000" +
            "940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56" +
            "ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E1" +
            "78CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDE" +
            "D7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        /// <summary>
        /// Same key text and shape as the viewer entry; only the assembly name differs. The entries
        /// through VSPackageAssemblyInfo follow this pattern, so a key change must be made in each
        /// of them, in GetAssemblyInfo and in PublicKey.
        /// </summary>
        public const string DesignAssemblyInfo = "SOLDENIX.ActiveReports.Design.Win" + ", PublicKey=0024000004800000" +
            "940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56" +
            "ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E1" +
            "78CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDE" +
            "D7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        public const string WpfViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Wpf" + ", PublicKey=0024000004800000" +
            "940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56" +
            "ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E1" +
            "78CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDE" +
            "D7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        public const string PdfAssemblyInfo = "SOLDENIX.ActiveReports.Export.Pdf" + ", PublicKey=0024000004800000" +
            "940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56" +
            "ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E1" +
            "78CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDE" +
            "D7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        public const string VSPackageAssemblyInfo = "SOLDENIX.ActiveReports.VisualStudio" + ", PublicKey=0024000004800000" +
            "940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56" +
            "ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E1" +
            "78CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDE" +
            "D7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

        /// <summary>
        /// Full display names fixed at one version and the PublicKeyToken value.
        /// GetAssemblyFullName(CoreAssemblyName) yields exactly CoreAssembly. The same holds for
        /// each full name here and its short-name partner, for example WinCoreAssemblyName and
        /// WinCoreAssembly.
        /// </summary>
        public const string CoreAssembly = "SOLDENIX.ActiveReports, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        public const string WinCoreAssembly = "SOLDENIX.ActiveReports.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";



        /// <summary>
        /// Like the two above, these are written out by hand rather than built with
        /// GetAssemblyFullName. A version change means editing each literal, both methods and the
        /// executable names.
        /// </summary>
        public const string WinPdfAssembly = "SOLDENIX.ActiveReports.Export.Pdf.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        public const string WinImageAssembly = "SOLDENIX.ActiveReports.Export.Image.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

        public const string ViewerAssembly = "SOLDENIX.ActiveReports.Viewer.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        public const string DesignAssembly = "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

        public const string CodeDomAssembly = "SOLDENIX.ActiveReports.Serializer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        public const string InteropAssembly = "SOLDENIX.ActiveReports.Interop, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

        /// <summary>
        /// Equals the first dot-separated segment of every short name in the next region.
        /// ProductInfo.CompanyName takes the same kind of segment from the executing assembly's
        /// full name at run time.
        /// </summary>
        public const string prefix = "SOLDENIX";

        #endregion Assembly Names

        #region Assembly Names (Short name)
        /// <summary>
        /// Simple names with no version, culture or token. They match AssemblyName.Name for any
        /// version of the assembly. Passing one to GetAssemblyFullName or GetAssemblyInfo turns it
        /// into the full or the friend form.
        /// </summary>
        public const string WebViewerCommonAssemblyName = "SOLDENIX.ActiveReports.Web.Viewer";
        public const string WebFormsViewerAssemblyName = "SOLDENIX.ActiveReports.Web";
        public const string MVC5ViewerAssemblyName = "SOLDENIX.ActiveReports.Aspnet.Viewer";
        public const string CoreMVCViewerAssemblyName = "SOLDENIX.ActiveReports.Aspnetcore.Viewer";
        public const string MVC5DesignerAssemblyName = "SOLDENIX.ActiveReports.Aspnet.Designer";
        public const string CoreMVCDesignerAssemblyName = "SOLDENIX.ActiveReports.Aspnetcore.Designer";
        public const string BlazorViewerAssemblyName = "SOLDENIX.ActiveReports.Blazor.Viewer";
        public const string BlazorDesignerAssemblyName = "SOLDENIX.ActiveReports.Blazor.Designer";
        public const string VSPackageAssemblyName = "SOLDENIX.ActiveReports.VisualStudio";
        public const string WebFormsViewerDesignAssemblyName = "SOLDENIX.ActiveReports.Web.Design";
        public const string DesignAssemblyName = "SOLDENIX.ActiveReports.Design.Win";
        public const string WpfViewerAssemblyName = "SOLDENIX.ActiveReports.Viewer.Wpf";
        public const string ViewerAssemblyName = "SOLDENIX.ActiveReports.Viewer.Win";
        public const string ViewerCommonAssemblyName = "SOLDENIX.ActiveReports.Viewer.Common";
        public const string ChartAssemblyName = "SOLDENIX.ActiveReports.Chart";
        public const string ChartWinAssemblyName = "SOLDENIX.ActiveReports.Chart.Win";
        public const string InteropAssemblyName = "SOLDENIX.ActiveReports.Interop";
        public const string CoreAssemblyName = "SOLDENIX.ActiveReports";
        public const string WinCoreAssemblyName = "SOLDENIX.ActiveReports.Win";
        public const string WinPdfAssemblyName = "SOLDENIX.ActiveReports.Export.Pdf.Win";
        public const string WinImageAssemblyName = "SOLDENIX.ActiveReports.Export.Image.Win";
        public const string CodeDomAssemblyName = "SOLDENIX.ActiveReports.Serializer";
        public const string ExcelAssemblyName = "SOLDENIX.ActiveReports.Export.Excel";
        public const string SpreadBuilderAssemblyName = "SOLDENIX.ActiveReports.SpreadBuilder";
        public const string WordAssemblyName = "SOLDENIX.ActiveReports.Export.Word";
        public const string HtmlAssemblyName = "SOLDENIX.ActiveReports.Export.Html";
        public const string XmlAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
        public const string CsvAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
        public const string JsonAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
        public const string TxtAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
        public const string PdfAssemblyName = "SOLDENIX.ActiveReports.Export.Pdf";
        public const string ImageAssemblyName = "SOLDENIX.ActiveReports.Export.Image";
        public const string RdfAssemblyName = "SOLDENIX.ActiveReports.Export.Rdf";
        public const string VQDAssemblyName = "SOLDENIX.ActiveReports.QueryDesigner";
        public const string DataProvidersCoreAssemblyName = "SOLDENIX.ActiveReports.Core.DataProviders";
        public const string DataProvidersExcelCoreAssemblyName = "SOLDENIX.ActiveReports.Core.DataProviders.Excel";
        public const string RdlCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Rdl";
        public const string RenderingCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Rendering";
        public const string DrawingGdiCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Drawing.Gdi";
        public const string DocumentDrawingGdiAssemblyName = "SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi";
        public const string DrawingGcCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Drawing.Gc";
        public const string ExcelCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Excel.Page";
        public const string WordCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Word.Page";
        public const string HtmlCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Html.Page";
        public const string TextCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Text.Page";
        public const string PdfCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Pdf.Page";
        public const string ImageCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Image.Page";
        public const string SvgCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Svg.Page";
        public const string ScriptingAssemblyName = "SOLDENIX.ActiveReports.Core.Scripting";
        public const string CoreDocumentAssemblyName = "SOLDENIX.ActiveReports.Core.Document";

        #endregion Assembly Names (Short name)

        #region Executable Names
        /// <summary>
        /// Unlike the library names, these simple names don't start with prefix. Otherwise they
        /// carry the same version and token as the full names above.
        /// </summary>
        public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        public const string ViewerExeAssemblyName = "ActiveReports.Viewer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

        /// <summary>
        /// Appends the shared public key to any name without checking it. A null name yields text
        /// beginning at the comma, and a name that already has parts gets a second set.
        /// </summary>
        public static string GetAssemblyInfo(string name)
        {
            return name + ", PublicKey=0024000004800000" +
   "940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56" +
   "ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E1" +
   "78CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDE" +
   "D7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
        }

        public static string GetAssemblyFullName(string name)
        {
            return name + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        }

        public static string GetAssemblyFullName(string name, string version)
        {
            return name + ", Version=" + version + ", Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        }

        #endregion Executable Names

        #region Namespace

        /// <summary>
        /// Namespace prefixes held as text; joining one with a type name, as ArDesignersNs + "." +
        /// name, gives a qualified name like the class constants below. They begin with a different
        /// first segment than prefix, so neither can be derived from the other.
        /// </summary>
        public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";

        public const string DdrToolsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools";

        public const string DdrColorEditorsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor";

        public const string ArDesignersNs =
            "GrapeCity.ActiveReports.Design.ArDesigner.Designers";

        public const string ArTypeEditorsNs =
            "GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors";

        public const string ArReportDesignerNs =
            "GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner";

        public const string SectionControlsNs =
            "GrapeCity.ActiveReports.SectionReportModel";

        #endregion Namespace

        #region Class

        /// <summary>
        /// Namespace-qualified type names without an assembly. Type.GetType with such a name
        /// searches only the calling assembly and the core library, so resolving one elsewhere
        /// needs the assembly-qualified form, for example a class constant + ", " + one of the full
        /// names above.
        /// </summary>
        public const string ActiveReportClass = "GrapeCity.ActiveReports.SectionReport";
        public const string PageReportClass = "GrapeCity.ActiveReports.PageReport";
        public const string DesignSiteClass = "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";
        public const string UOleObjectClass = "GrapeCity.ActiveReports.Interop.UOleObject";
        public const string ARControlClass = "GrapeCity.ActiveReports.SectionReportModel.ARControl";
        public const string DdrControlClass = "GrapeCity.ActiveReports.PageReportModel.ReportComponent";
        public const string WinViewerClass = "GrapeCity.ActiveReports.Viewer.Win.Viewer";
        public const string WinDesignerClass = "GrapeCity.ActiveReports.Design.Designer";
        public const string WebViewerControlClass = "GrapeCity.ActiveReports.Web.WebViewer";
        public const string WebViewerClass = "GrapeCity.ActiveReports.Aspnet.WebViewer";
        public const string WebDesignerClass = "GrapeCity.ActiveReports.Aspnet.WebDesigner";
        public const string WpfViewerClass = "GrapeCity.ActiveReports.Viewer.Wpf.Viewer";

        public const string TiffExportClass = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";
        public const string ExcelExportClass = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";
        public const string WordExportClass = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";
        public const string HtmlExportClass = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";
        public const string XmlExportClass = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";
        public const string PdfExportClass = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";

        /// <summary>
        /// Rendering extensions and one transformation device, all under .Page namespaces except
        /// RdfREClass, whose namespace has no .Page segment.
        /// </summary>
        public const string ExcelTDClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelTransformationDevice";
        public const string ExcelREClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelRenderingExtension";
        public const string WordREClass = "GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension";
        public const string HtmlREClass = "GrapeCity.ActiveReports.Export.Html.Page.HtmlRenderingExtension";
        public const string XmlREClass = "GrapeCity.ActiveReports.Export.Xml.Page.XmlRenderingExtension";
        public const string CsvREClass = "GrapeCity.ActiveReports.Export.Text.Page.CsvRenderingExtension";
        public const string JsonREClass = "GrapeCity.ActiveReports.Export.Text.Page.JsonRenderingExtension";
        public const string TxtREClass = "GrapeCity.ActiveReports.Export.Text.Page.TxtRenderingExtension";
        public const string PdfREClass = "GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension";
        public const string ImageREClass = "GrapeCity.ActiveReports.Export.Image.Page.ImageRenderingExtension";
        public const string RdfREClass = "GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension";

        #endregion Class

        /// <summary>
        /// The full public key as hex, the same text that the *AssemblyInfo constants and
        /// GetAssemblyInfo append after ", PublicKey=". PublicKeyToken is a separate literal and
        /// isn't computed from it here.
        /// </summary>
        public const string PublicKey = "0024000004800000" +
            "940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56" +
            "ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E1" +
            "78CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDE" +
            "D7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
  }
}
