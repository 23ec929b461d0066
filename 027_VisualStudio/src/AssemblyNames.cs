using System;

/// <summary>
/// Assembly infos
/// </summary>
internal static class AssemblyNames
{
    /// <summary>
    /// Assembly Common Public Key Token
    /// </summary>
    public const string PublicKeyToken = "cc4967777c49a3ff";
    
    /// <summary>
    /// Blend assembly name
    /// </summary>
    public const string BlendAssemblyName = "Blend";

    /// <summary>
    /// Blend Design Assembly Public Token
    /// </summary>
    public const string BlendAssemblyPublicToken = "31bf3856ad364e35";

    /// <summary>Assembly Name Dll-Document Format OpenXml</summary>
    public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.2.0.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

    /// <summary>
    /// ViewerAssemblyInfo
    /// </summary>
    public const string ViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Win, PublicKey=" + PublicKey;

    /// <summary>
    /// DesignAssemblyInfo
    /// </summary>
    public const string DesignAssemblyInfo = "SOLDENIX.ActiveReports.Design.Win, PublicKey=" + PublicKey;

    /// <summary>
    /// WpfViewerAssemblyInfo
    /// </summary>
    public const string WpfViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Wpf, PublicKey=" + PublicKey;

    /// <summary>
    /// PdfAssemblyInfo
    /// </summary>
    public const string PdfAssemblyInfo = "SOLDENIX.ActiveReports.Export.Pdf, PublicKey=" + PublicKey;

    /// <summary>
    /// VSPackageAssemblyInfo
    /// </summary>
    public const string VSPackageAssemblyInfo = "SOLDENIX.ActiveReports.VisualStudio, PublicKey=" + PublicKey;

    /// <summary>
    /// CoreAssembly Full Name
    /// </summary>
    public const string CoreAssembly = "SOLDENIX.ActiveReports" +
                                      ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// WinCoreAssembly Full Name
    /// </summary>
    public const string WinCoreAssembly = "SOLDENIX.ActiveReports.Win" +
                                       ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// WinPdfAssembly Full Name
    /// </summary>
    public const string WinPdfAssembly = "SOLDENIX.ActiveReports.Export.Pdf.Win" +
                                      ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// WinImageAssembly Full Name
    /// </summary>
    public const string WinImageAssembly = "SOLDENIX.ActiveReports.Export.Image.Win" +
                                        ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// ViewerAssembly Full Name
    /// </summary>
    public const string ViewerAssembly = "SOLDENIX.ActiveReports.Viewer.Win" +
                                      ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// DesignAssembly Full Name
    /// </summary>
    public const string DesignAssembly = "SOLDENIX.ActiveReports.Design.Win" +
                                      ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// CodeDomAssembly Full Name
    /// </summary>
    public const string CodeDomAssembly = "SOLDENIX.ActiveReports.Serializer" +
                                       ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";    

    /// <summary>
    /// InteropAssembly Full Name
    /// </summary>
    public const string InteropAssembly = "SOLDENIX.ActiveReports.Interop" +
                                       ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// Assembly names prefix
    /// </summary>
    public const string prefix = "SOLDENIX";

    #region Viewer
    /// <summary>
    /// Web Viewer Common assembly name
    /// </summary>
    public const string WebViewerCommonAssemblyName = "SOLDENIX.ActiveReports.Web.Viewer";
 
    /// <summary>
    /// Web Forms Viewer assembly name
    /// </summary>
    public const string WebFormsViewerAssemblyName = "SOLDENIX.ActiveReports.Web";

    /// <summary>
    /// MVC5 Viewer assembly name
    /// </summary>
    public const string MVC5ViewerAssemblyName = "SOLDENIX.ActiveReports.Aspnet.Viewer";

    /// <summary>
    /// Core MVC Viewer assembly name
    /// </summary>
    public const string CoreMVCViewerAssemblyName = "SOLDENIX.ActiveReports.Aspnetcore.Viewer";

    /// <summary>
    /// MVC Designer assembly name
    /// </summary>
    public const string MVC5DesignerAssemblyName = "SOLDENIX.ActiveReports.Aspnet.Designer";

    /// <summary>
    /// Core MVC Designer assembly name
    /// </summary>
    public const string CoreMVCDesignerAssemblyName = "SOLDENIX.ActiveReports.Aspnetcore.Designer";

    /// <summary>
    /// Blazor Viewer assembly name
    /// </summary>
    public const string BlazorViewerAssemblyName = "SOLDENIX.ActiveReports.Blazor.Viewer";

    /// <summary>
    /// Blazor Designer assembly name
    /// </summary>
    public const string BlazorDesignerAssemblyName = "SOLDENIX.ActiveReports.Blazor.Designer";

    /// <summary>
    /// VSPackage assembly name
    /// </summary>
    public const string VSPackageAssemblyName = "SOLDENIX.ActiveReports.VisualStudio";

    /// <summary>
    /// Web Viewer Design assembly name
    /// </summary>
    public const string WebFormsViewerDesignAssemblyName = "SOLDENIX.ActiveReports.Web.Design";

    /// <summary>
    /// Designer assembly name
    /// </summary>
    public const string DesignAssemblyName = "SOLDENIX.ActiveReports.Design.Win";

    /// <summary>
    /// Wpf Viewer assembly name
    /// </summary>
    public const string WpfViewerAssemblyName = "SOLDENIX.ActiveReports.Viewer.Wpf";

    /// <summary>
    /// Viewer assembly name
    /// </summary>
    public const string ViewerAssemblyName = "SOLDENIX.ActiveReports.Viewer.Win";

    /// <summary>
    /// Viewer common assembly name
    /// </summary>
    public const string ViewerCommonAssemblyName = "SOLDENIX.ActiveReports.Viewer.Common";
    #endregion

    #region Win
    /// <summary>
    /// Chart for the section/page report assembly name
    /// </summary>
    public const string ChartAssemblyName = "SOLDENIX.ActiveReports.Chart";

    /// <summary>
    /// Win Chart for the section report assembly name
    /// </summary>
    public const string ChartWinAssemblyName = "SOLDENIX.ActiveReports.Chart.Win";



    /// <summary>
    /// Interop assembly name
    /// </summary>
    public const string InteropAssemblyName = "SOLDENIX.ActiveReports.Interop";

    /// <summary>
    /// Core assembly name
    /// </summary>
    public const string CoreAssemblyName = "SOLDENIX.ActiveReports";

    /// <summary>
    /// Win Core assembly name
    /// </summary>
    public const string WinCoreAssemblyName = "SOLDENIX.ActiveReports.Win";

    /// <summary>
    /// Win Pdf assembly name
    /// </summary>
    public const string WinPdfAssemblyName = "SOLDENIX.ActiveReports.Export.Pdf.Win";

    /// <summary>
    /// Win Image assembly name
    /// </summary>
    public const string WinImageAssemblyName = "SOLDENIX.ActiveReports.Export.Image.Win";
    #endregion

    #region Core

    /// <summary>
    /// CodeDom assembly name
    /// </summary>
    public const string CodeDomAssemblyName = "SOLDENIX.ActiveReports.Serializer";

    /// <summary>
    /// Export Excel assembly name for the page report
    /// </summary>
    public const string ExcelAssemblyName = "SOLDENIX.ActiveReports.Export.Excel";

    /// <summary>
    /// ExcelCombined assembly name
    /// </summary>
    public const string SpreadBuilderAssemblyName = "SOLDENIX.ActiveReports.SpreadBuilder";

    /// <summary>
    /// Export WORD assembly name for the page report
    /// </summary>
    public const string WordAssemblyName = "SOLDENIX.ActiveReports.Export.Word";

    /// <summary>
    /// Export Html assembly name for the page report
    /// </summary>
    public const string HtmlAssemblyName = "SOLDENIX.ActiveReports.Export.Html";

    /// <summary>
    /// Export Xml assembly name for the page report
    /// </summary>
    public const string XmlAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";

    /// <summary>
    /// Export Csv assembly name for the page report
    /// </summary>
    public const string CsvAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";

    /// <summary>
    /// Export Json assembly name for the page report
    /// </summary>
    public const string JsonAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";

    /// <summary>
    /// Export Txt assembly name for the page report
    /// </summary>
    public const string TxtAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";

    /// <summary>
    /// Export Pdf assembly name for the page report
    /// </summary>
    public const string PdfAssemblyName = "SOLDENIX.ActiveReports.Export.Pdf";

    /// <summary>
    /// Export GDI assembly name for the page report
    /// </summary>
    public const string ImageAssemblyName = "SOLDENIX.ActiveReports.Export.Image";

    /// <summary>
    /// Rdf assembly name
    /// </summary>
    public const string RdfAssemblyName = "SOLDENIX.ActiveReports.Export.Rdf";

    /// <summary>
    /// Query Designer assembly name
    /// </summary>
    public const string VQDAssemblyName = "SOLDENIX.ActiveReports.QueryDesigner";

    /// <summary>
    /// DataProvidersCore assembly name
    /// </summary>
    public const string DataProvidersCoreAssemblyName = "SOLDENIX.ActiveReports.Core.DataProviders";
    /// <summary>
    /// DataProvidersExcelCore assembly name
    /// </summary>
    public const string DataProvidersExcelCoreAssemblyName = "SOLDENIX.ActiveReports.Core.DataProviders.Excel";

    /// <summary>
    /// RdlCore assembly name
    /// </summary>
    public const string RdlCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Rdl";

    /// <summary>
    /// RenderingCore assembly name
    /// </summary>
    public const string RenderingCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Rendering";

    /// <summary>
    /// DrawingGdiCore assembly name
    /// </summary>
    public const string DrawingGdiCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Drawing.Gdi";

    /// <summary>
    /// DocumentDrawingGdi assembly name
    /// </summary>
    public const string DocumentDrawingGdiAssemblyName = "SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi";

    /// <summary>
    /// DrawingGcCore assembly name
    /// </summary>
    public const string DrawingGcCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Drawing.Gc";

    /// <summary>
    /// ExcelCore assembly name
    /// </summary>
    public const string ExcelCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Excel.Page";

    /// <summary>
    /// WordCore assembly name
    /// </summary>
    public const string WordCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Word.Page";

    /// <summary>
    /// HtmlCore assembly name
    /// </summary>
    public const string HtmlCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Html.Page";

    /// <summary>
    /// TextCore assembly name
    /// </summary>
    public const string TextCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Text.Page";

    /// <summary>
    /// PdfCore assembly name
    /// </summary>
    public const string PdfCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Pdf.Page";

    /// <summary>
    /// ImageCore assembly name
    /// </summary>
    public const string ImageCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Image.Page";

    /// <summary>
    /// SvgCore assembly name
    /// </summary>
    public const string SvgCoreAssemblyName = "SOLDENIX.ActiveReports.Core.Export.Svg.Page";

    /// <summary>
    /// Scripting assembly name
    /// </summary>
    public const string ScriptingAssemblyName = "SOLDENIX.ActiveReports.Core.Scripting";

    /// <summary>
    /// DVChart
    /// </summary>
    public const string DVChartAssemblyName = "SOLDENIX.ActiveReports.Core.ReportItems.Chart";

    /// <summary>
    /// CoreDocument assembly name
    /// </summary>
    public const string CoreDocumentAssemblyName = "SOLDENIX.ActiveReports.Core.Document";
    #endregion

    #region Exes
    /// <summary>
    /// WpfViewer executable assembly name
    /// </summary>
    public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer" +
                                                ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// Viewer executable assembly name
    /// </summary>
    public const string ViewerExeAssemblyName = "ActiveReports.Viewer" +
                                              ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// Classic designer executable assembly name
    /// </summary>
    public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic" +
                                               ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    /// <summary>
    /// Designer executable assembly name
    /// </summary>
    public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer" +
                                               ", Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    #endregion

    #region Namespaces
    /// <summary>CodeDom for section/page reports namespace</summary>
    public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";

    /// <summary>
    /// Page report Tools namespace
    /// </summary>
    public const string DdrToolsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools";
    /// <summary>
    /// Page report Editors namespace
    /// </summary>
    public const string DdrColorEditorsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor";
    /// <summary>
    /// Section report designer namespace
    /// </summary>
    public const string ArDesignersNs = "GrapeCity.ActiveReports.Design.ArDesigner.Designers";

    /// <summary>
    /// Section report type editors namespace
    /// </summary>
    public const string ArTypeEditorsNs = "GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors";

    /// <summary>
    /// Section report namespace
    /// </summary>
    public const string ArReportDesignerNs = "GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner";

    /// <summary>
    /// Section report section controls namespace
    /// </summary>
    public const string SectionControlsNs = "GrapeCity.ActiveReports.SectionReportModel";
    #endregion

    #region Classes
    /// <summary>
    /// Class SectionReport
    /// </summary>
    public const string ActiveReportClass = "GrapeCity.ActiveReports.SectionReport";

    /// <summary>
    /// Class PageReport
    /// </summary>
    public const string PageReportClass = "GrapeCity.ActiveReports.PageReport";

    /// <summary>
    /// Class DesignSite
    /// </summary>
    public const string DesignSiteClass = "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";

    /// <summary>
    /// Class UOleObject
    /// </summary>
    public const string UOleObjectClass = "GrapeCity.ActiveReports.Interop.UOleObject";

    /// <summary>
    /// Class ARControlClass
    /// </summary>
    public const string ARControlClass = "GrapeCity.ActiveReports.SectionReportModel.ARControl";

    /// <summary>
    /// Class DdrControlClass
    /// </summary>
    public const string DdrControlClass = "GrapeCity.ActiveReports.PageReportModel.ReportComponent";

    /// <summary>
    /// Win Viewer control class
    /// </summary>
    public const string WinViewerClass = "GrapeCity.ActiveReports.Viewer.Win.Viewer";

    /// <summary>
    /// Win Designer control class
    /// </summary>
    public const string WinDesignerClass = "GrapeCity.ActiveReports.Design.Designer";

    /// <summary>
    /// WebViewerControlClass
    /// </summary>
    public const string WebViewerControlClass = "GrapeCity.ActiveReports.Web.WebViewer";

    /// <summary>
    /// WebViewerClass
    /// </summary>
    public const string WebViewerClass = "GrapeCity.ActiveReports.Aspnet.WebViewer";

    /// <summary>
    /// WebDesignerClass
    /// </summary>
    public const string WebDesignerClass = "GrapeCity.ActiveReports.Aspnet.WebDesigner";

    /// <summary>
    /// WpfViewer control class
    /// </summary>
    public const string WpfViewerClass = "GrapeCity.ActiveReports.Viewer.Wpf.Viewer";

    /// <summary>
    /// Class TiffExport
    /// </summary>
    public const string TiffExportClass = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";

    /// <summary>
    /// Class ExcelExport
    /// </summary>
    public const string ExcelExportClass = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";

    /// <summary>
    /// Class WordExport
    /// </summary>
    public const string WordExportClass = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";

    /// <summary>
    /// Class HtmlExport
    /// </summary>
    public const string HtmlExportClass = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";

    /// <summary>
    /// Class XmlExport
    /// </summary>
    public const string XmlExportClass = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";

    /// <summary>
    /// Class PdfExport
    /// </summary>
    public const string PdfExportClass = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";

    /// <summary>
    /// Class ExcelTDClass
    /// </summary>
    public const string ExcelTDClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelTransformationDevice";

    /// <summary>
    /// Class ExcelREClass
    /// </summary>
    public const string ExcelREClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelRenderingExtension";

    /// <summary>
    /// Class WordREClass
    /// </summary>
    public const string WordREClass = "GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension";

    /// <summary>
    /// Class HtmlREClass
    /// </summary>
    public const string HtmlREClass = "GrapeCity.ActiveReports.Export.Html.Page.HtmlRenderingExtension";

    /// <summary>
    /// Class XmlREClass
    /// </summary>
    public const string XmlREClass = "GrapeCity.ActiveReports.Export.Xml.Page.XmlRenderingExtension";
    /// <summary>
    /// Class CsvREClass
    /// </summary>
    public const string CsvREClass = "GrapeCity.ActiveReports.Export.Text.Page.CsvRenderingExtension";
    /// <summary>
    /// Class JsonREClass
    /// </summary>
    public const string JsonREClass = "GrapeCity.ActiveReports.Export.Text.Page.JsonRenderingExtension";
    /// <summary>
    /// Class TxtREClass
    /// </summary>
    public const string TxtREClass = "GrapeCity.ActiveReports.Export.Text.Page.TxtRenderingExtension";

    /// <summary>
    /// Class PdfREClass
    /// </summary>
    public const string PdfREClass = "GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension";

    /// <summary>
    /// Class ImageREClass
    /// </summary>
    public const string ImageREClass = "GrapeCity.ActiveReports.Export.Image.Page.ImageRenderingExtension";

    /// <summary>
    /// Class RdfREClass
    /// </summary>
    public const string RdfREClass = "GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension";
    #endregion

    /// <summary>
    /// Assembly public key
    /// </summary>
    public const string PublicKey="0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
    
    /// <summary>
    /// Returns assembly full name with public key
    /// </summary>
    /// <param name="name">Assemlby name.</param>
    public static string GetAssemblyInfo(string name) {
        // The result has the form "Name, PublicKey=<key>", the same form as the ViewerAssemblyInfo
        // and DesignAssemblyInfo constants, so it can be used wherever those constants are
        // expected. It adds no version, culture or token. For example,
        // GetAssemblyInfo(ViewerAssemblyName) yields the same text as ViewerAssemblyInfo. The name
        // is inserted as given, so a name that already carries a comma-separated part ends up with
        // two of them.
        return $"{name}, PublicKey={PublicKey}";
    }

    /// <summary>
    /// Returns assembly full name
    /// </summary>
    /// <param name="name">Assemlby name.</param>
    public static string GetAssemblyFullName(string name) {
        // The version, culture and token here repeat the text in the full-name constants above,
        // such as CoreAssembly and ViewerAssembly. If the version changes, update this line and
        // those constants together, or the names built here will stop matching them. For example,
        // GetAssemblyFullName(CoreAssemblyName) equals CoreAssembly.
        return $"{name}, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    }

    /// <summary>
    /// Returns assembly full name with version
    /// </summary>
    /// <param name="name">Assemlby name.</param>
    /// <param name="version">Assemlby version.</param>
    public static string GetAssemblyFullName(string name, string version) {
        // The version is inserted as given, with no parsing or checks. A null or empty version
        // leaves "Version=," in the output. The culture and token stay fixed, so only the version
        // differs from the one-argument overload.
        return $"{name}, Version={version}, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    }
}
