/// <summary>
/// Gathers in one place, as compile-time string constants, the simple names, strong-name forms,
/// namespaces and fully qualified class names that other code uses to name an assembly or type by
/// string. It builds two suffixes once. One appends the full public key. The other appends a fixed
/// version, neutral culture and the public key token. Most constants join a simple name with one of
/// these suffixes, and the three static methods do the same for names chosen at run time.
/// </summary>
internal static class AssemblyNames
{
    /// <summary>
    /// Hex token that appears in every string built with FullNameSuffix and in the result of both
    /// GetAssemblyFullName overloads.
    /// </summary>
    public const string PublicKeyToken = "cc4967777c49a3ff";
    public const string BlendAssemblyName = "Blend";
    public const string BlendAssemblyPublicToken = "31bf3856ad364e35";
    public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.0.1.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

    /// <summary>
    /// Full public key in hex; only PublicKeySuffix reads it, so it reaches only the *AssemblyInfo
    /// constants and GetAssemblyInfo.
    /// </summary>
    public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

    /// <summary>
    /// Yields the form 'name, PublicKey=&lt;key&gt;', which is the shape
    /// InternalsVisibleToAttribute expects for a strong-named friend assembly.
    /// </summary>
    private const string PublicKeySuffix = ", PublicKey=" + PublicKey;
    private const string FullNameSuffix = ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=" + PublicKeyToken;

    /// <summary>
    /// These use names declared further down; C# constants may be referenced before their
    /// declaration and are concatenated by the compiler, so reordering the file leaves the values
    /// unchanged.
    /// </summary>
    public const string ViewerAssemblyInfo = ViewerAssemblyName + PublicKeySuffix;
    public const string DesignAssemblyInfo = DesignAssemblyName + PublicKeySuffix;
    public const string WpfViewerAssemblyInfo = WpfViewerAssemblyName + PublicKeySuffix;
    public const string PdfAssemblyInfo = PdfAssemblyName + PublicKeySuffix;
    public const string VSPackageAssemblyInfo = VSPackageAssemblyName + PublicKeySuffix;

    /// <summary>
    /// Full display names, each formed from the matching simple name plus FullNameSuffix, for
    /// places that need an exact assembly identity rather than a bare name.
    /// </summary>
    public const string CoreAssembly = CoreAssemblyName + FullNameSuffix;
    public const string WinCoreAssembly = WinCoreAssemblyName + FullNameSuffix;
    public const string WinPdfAssembly = WinPdfAssemblyName + FullNameSuffix;
    public const string WinImageAssembly = WinImageAssemblyName + FullNameSuffix;
    public const string ViewerAssembly = ViewerAssemblyName + FullNameSuffix;
    public const string DesignAssembly = DesignAssemblyName + FullNameSuffix;
    public const string CodeDomAssembly = CodeDomAssemblyName + FullNameSuffix;
    public const string InteropAssembly = InteropAssemblyName + FullNameSuffix;

    /// <summary>
    /// Holds the leading segment shared by the simple names declared below it; those names spell it
    /// out literally instead of concatenating this constant, so changing one does not change the
    /// other.
    /// </summary>
    public const string prefix = "SOLDENIX";

    /// <summary>
    /// Simple names with no version, culture or key; only some of them are combined with a suffix
    /// in this class, and the rest are used as they stand.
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

    /// <summary>
    /// Executable names get FullNameSuffix directly, so their simple names exist only inside these
    /// strings, and unlike the library names they do not start with the shared prefix.
    /// </summary>
    public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer" + FullNameSuffix;
    public const string ViewerExeAssemblyName = "ActiveReports.Viewer" + FullNameSuffix;
    public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic" + FullNameSuffix;
    public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer" + FullNameSuffix;

    /// <summary>
    /// Namespace strings differ from the assembly names above in their leading segment, so mapping
    /// one to the other by string work needs that segment swapped.
    /// </summary>
    public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";
    public const string DdrToolsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools";
    public const string DdrColorEditorsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor";
    public const string ArDesignersNs = "GrapeCity.ActiveReports.Design.ArDesigner.Designers";
    public const string ArTypeEditorsNs = "GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors";
    public const string ArReportDesignerNs = "GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner";
    public const string SectionControlsNs = "GrapeCity.ActiveReports.SectionReportModel";

    /// <summary>
    /// Fully qualified type names with no assembly part; Type.GetType searches only the calling
    /// assembly and the core library for such a name, so elsewhere it must be joined with a comma
    /// and a full assembly name such as one of the *Assembly constants.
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
    /// <summary>
    /// The Section and Page segments separate the two families of export types; every entry is a
    /// plain string, so the compiler does not catch a renamed or moved type.
    /// </summary>
    public const string TiffExportClass = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";
    public const string ExcelExportClass = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";
    public const string WordExportClass = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";
    public const string HtmlExportClass = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";
    public const string XmlExportClass = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";
    public const string PdfExportClass = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";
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

    /// <summary>
    /// Builds the PublicKey form for any simple name, so GetAssemblyInfo(PdfAssemblyName) returns
    /// the same string as PdfAssemblyInfo; a null name concatenates as empty text, which leaves
    /// only the suffix.
    /// </summary>
    public static string GetAssemblyInfo(string name)
    {
        return name + PublicKeySuffix;
    }

    /// <summary>
    /// Matches the *Assembly constants for a name known only at run time, so
    /// GetAssemblyFullName(CoreAssemblyName) equals CoreAssembly.
    /// </summary>
    public static string GetAssemblyFullName(string name)
    {
        return name + FullNameSuffix;
    }

    public static string GetAssemblyFullName(string name, string version)
    {
        return name + ", Version=" + version + ", Culture=neutral, PublicKeyToken=" + PublicKeyToken;
    }
}
