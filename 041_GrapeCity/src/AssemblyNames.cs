/// <summary>
/// Holds, as compile-time constants, the names the product uses to refer to its own assemblies,
/// executables, namespaces and types, plus one third-party library and one design-tool assembly.
/// Most partial assembly names are built by interpolating the shared prefix, and the "Info" strings
/// append the full public key. The full names hard-code a version, culture and key token as
/// literals, and the three static methods build the same shapes at run time for names this class
/// does not list. Being const, these strings can also be used where only constants are allowed,
/// such as attribute arguments.
/// </summary>
internal static class AssemblyNames
{
    /// <summary>
    /// This token is also written out literally in every full name below and inside both
    /// GetAssemblyFullName overloads, so changing it here does not change those strings.
    /// </summary>
    public const string PublicKeyToken = "cc4967777c49a3ff";
 	
    public const string BlendAssemblyName = "Blend";
    /// <summary>
    /// Pairs with BlendAssemblyName above; both are plain literals, so neither depends on the
    /// prefix or the product key.
    /// </summary>
    public const string BlendAssemblyPublicToken = "31bf3856ad364e35";
 
    /// <summary>
    /// The version is fixed in the string, so a load or binding by this exact name only matches
    /// that version of the library.
    /// </summary>
    public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.2.0.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

    /// <summary>
    /// A const interpolated string may use constants declared further down, such as
    /// ViewerAssemblyName and PublicKey, because declaration order does not matter for constants.
    /// The result reads "SOLDENIX.ActiveReports.Viewer.Win, PublicKey=" followed by the whole key,
    /// the shape that friend-assembly attributes such as InternalsVisibleTo accept.
    /// </summary>
    public const string ViewerAssemblyInfo = $"{ViewerAssemblyName}, PublicKey={PublicKey}";
    public const string DesignAssemblyInfo = $"{DesignAssemblyName}, PublicKey={PublicKey}";
    public const string WpfViewerAssemblyInfo = $"{WpfViewerAssemblyName}, PublicKey={PublicKey}";

    /// <summary>
    /// Built the same way as the three strings above, from PdfAssemblyName and
    /// VSPackageAssemblyName.
    /// </summary>
    public const string PdfAssemblyInfo = $"{PdfAssemblyName}, PublicKey={PublicKey}";
    public const string VSPackageAssemblyInfo = $"{VSPackageAssemblyName}, PublicKey={PublicKey}";

    //assembly fullname
    public const string CoreAssembly = "SOLDENIX.ActiveReports, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    public const string WinCoreAssembly = "SOLDENIX.ActiveReports.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    public const string WinPdfAssembly = "SOLDENIX.ActiveReports.Export.Pdf.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    public const string WinImageAssembly = "SOLDENIX.ActiveReports.Export.Image.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    public const string ViewerAssembly = "SOLDENIX.ActiveReports.Viewer.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    public const string DesignAssembly = "SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    public const string CodeDomAssembly = "SOLDENIX.ActiveReports.Serializer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    public const string InteropAssembly = "SOLDENIX.ActiveReports.Interop, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    //assembly partial name
    public const string prefix = "SOLDENIX";

    #region WebAssemblies
    /// <summary>
    /// Every name in this region is prefix plus a fixed suffix, so editing prefix renames all of
    /// them at compile time.
    /// </summary>
    public const string WebViewerCommonAssemblyName = $"{prefix}.ActiveReports.Web.Viewer";
    public const string WebFormsViewerAssemblyName = $"{prefix}.ActiveReports.Web";
    public const string MVC5ViewerAssemblyName = $"{prefix}.ActiveReports.Aspnet.Viewer";
    public const string CoreMVCViewerAssemblyName = $"{prefix}.ActiveReports.Aspnetcore.Viewer";
    public const string MVC5DesignerAssemblyName = $"{prefix}.ActiveReports.Aspnet.Designer";
    public const string CoreMVCDesignerAssemblyName = $"{prefix}.ActiveReports.Aspnetcore.Designer";
    public const string BlazorViewerAssemblyName = $"{prefix}.ActiveReports.Blazor.Viewer";
    public const string BlazorDesignerAssemblyName = $"{prefix}.ActiveReports.Blazor.Designer";
    public const string VSPackageAssemblyName = $"{prefix}.ActiveReports.VisualStudio";
    public const string WebFormsViewerDesignAssemblyName = $"{prefix}.ActiveReports.Web.Design";
    #endregion
    /// <summary>
    /// These are partial names with no version, culture or token; the desktop ones match the
    /// leading part of the full names listed earlier.
    /// </summary>
    public const string DesignAssemblyName = $"{prefix}.ActiveReports.Design.Win";
    public const string WpfViewerAssemblyName = $"{prefix}.ActiveReports.Viewer.Wpf";
    public const string ViewerAssemblyName = $"{prefix}.ActiveReports.Viewer.Win";
    public const string ViewerCommonAssemblyName = $"{prefix}.ActiveReports.Viewer.Common";
    public const string ChartAssemblyName = $"{prefix}.ActiveReports.Chart";
    public const string ChartWinAssemblyName = $"{prefix}.ActiveReports.Chart.Win";

    /// <summary>
    /// CoreAssemblyName is the bare prefix plus ".ActiveReports", which is also the leading text of
    /// every other name built from the prefix.
    /// </summary>
    public const string InteropAssemblyName = $"{prefix}.ActiveReports.Interop";
    public const string CoreAssemblyName = $"{prefix}.ActiveReports";
    public const string WinCoreAssemblyName = $"{prefix}.ActiveReports.Win";
    public const string WinPdfAssemblyName = $"{prefix}.ActiveReports.Export.Pdf.Win";
    public const string WinImageAssemblyName = $"{prefix}.ActiveReports.Export.Image.Win";
    public const string CodeDomAssemblyName = $"{prefix}.ActiveReports.Serializer";

    /// <summary>
    /// Export assembly names; the CSV, JSON and text entries below resolve to the same string as
    /// XmlAssemblyName, so code that compares or loads by these names treats the four as one
    /// assembly.
    /// </summary>
    public const string ExcelAssemblyName = $"{prefix}.ActiveReports.Export.Excel";
    public const string SpreadBuilderAssemblyName = $"{prefix}.ActiveReports.SpreadBuilder";
    public const string WordAssemblyName = $"{prefix}.ActiveReports.Export.Word";
    public const string HtmlAssemblyName = $"{prefix}.ActiveReports.Export.Html";
    public const string XmlAssemblyName = $"{prefix}.ActiveReports.Export.Xml";
    public const string CsvAssemblyName = $"{prefix}.ActiveReports.Export.Xml";
    public const string JsonAssemblyName = $"{prefix}.ActiveReports.Export.Xml";
    public const string TxtAssemblyName = $"{prefix}.ActiveReports.Export.Xml";
    public const string PdfAssemblyName = $"{prefix}.ActiveReports.Export.Pdf";
    public const string ImageAssemblyName = $"{prefix}.ActiveReports.Export.Image";
    public const string RdfAssemblyName = $"{prefix}.ActiveReports.Export.Rdf";
    public const string VQDAssemblyName = $"{prefix}.ActiveReports.QueryDesigner";

    /// <summary>
    /// The Core group adds a ".Core" segment after ".ActiveReports", which keeps these names
    /// distinct from the non-Core export names above that share the same final segments.
    /// </summary>
    public const string DataProvidersCoreAssemblyName = $"{prefix}.ActiveReports.Core.DataProviders";
    public const string DataProvidersExcelCoreAssemblyName = $"{prefix}.ActiveReports.Core.DataProviders.Excel";
    public const string RdlCoreAssemblyName = $"{prefix}.ActiveReports.Core.Rdl";
    public const string RenderingCoreAssemblyName = $"{prefix}.ActiveReports.Core.Rendering";
    public const string DrawingGdiCoreAssemblyName = $"{prefix}.ActiveReports.Core.Drawing.Gdi";
    public const string DocumentDrawingGdiAssemblyName = $"{prefix}.ActiveReports.Core.Document.Drawing.Gdi";
    public const string DrawingGcCoreAssemblyName = $"{prefix}.ActiveReports.Core.Drawing.Gc";
    public const string ExcelCoreAssemblyName = $"{prefix}.ActiveReports.Core.Export.Excel.Page";
    public const string WordCoreAssemblyName = $"{prefix}.ActiveReports.Core.Export.Word.Page";
    public const string HtmlCoreAssemblyName = $"{prefix}.ActiveReports.Core.Export.Html.Page";
    public const string TextCoreAssemblyName = $"{prefix}.ActiveReports.Core.Export.Text.Page";
    public const string PdfCoreAssemblyName = $"{prefix}.ActiveReports.Core.Export.Pdf.Page";
    public const string ImageCoreAssemblyName = $"{prefix}.ActiveReports.Core.Export.Image.Page";
    public const string SvgCoreAssemblyName = $"{prefix}.ActiveReports.Core.Export.Svg.Page";
    public const string ScriptingAssemblyName = $"{prefix}.ActiveReports.Core.Scripting";
    public const string DVChartAssemblyName = $"{prefix}.ActiveReports.Core.ReportItems.Chart";
    public const string CoreDocumentAssemblyName = $"{prefix}.ActiveReports.Core.Document";

    //executables
    public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    /// <summary>
    /// Executable names carry no prefix and write their version and token out literally, so they
    /// stay fixed when prefix changes.
    /// </summary>
    public const string ViewerExeAssemblyName = "ActiveReports.Viewer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

    //namespaces
    public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";
    /// <summary>
    /// Namespace and type names below use their own root, not the prefix constant, and are full
    /// type names without any assembly part.
    /// </summary>
    public const string DdrToolsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools";
    public const string DdrColorEditorsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor";
    public const string ArDesignersNs = "GrapeCity.ActiveReports.Design.ArDesigner.Designers";
    public const string ArTypeEditorsNs = "GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors";
    public const string ArReportDesignerNs = "GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner";
    public const string SectionControlsNs = "GrapeCity.ActiveReports.SectionReportModel";
    public const string ActiveReportClass = "GrapeCity.ActiveReports.SectionReport";
    public const string PageReportClass = "GrapeCity.ActiveReports.PageReport";
    public const string DesignSiteClass = "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";
    public const string UOleObjectClass = "GrapeCity.ActiveReports.Interop.UOleObject";
    public const string ARControlClass = "GrapeCity.ActiveReports.SectionReportModel.ARControl";
    public const string DdrControlClass = "GrapeCity.ActiveReports.PageReportModel.ReportComponent";
    //Viewer classes
    public const string WinViewerClass = "GrapeCity.ActiveReports.Viewer.Win.Viewer";
    //Designer Classes
    public const string WinDesignerClass = "GrapeCity.ActiveReports.Design.Designer";
    //Web Viewer/Designer Classes
    public const string WebViewerControlClass = "GrapeCity.ActiveReports.Web.WebViewer";
    /// <summary>
    /// The web control class lives under ".Web" while these two live under ".Aspnet", matching the
    /// Web and Aspnet assembly names defined above.
    /// </summary>
    public const string WebViewerClass = "GrapeCity.ActiveReports.Aspnet.WebViewer";
    public const string WebDesignerClass = "GrapeCity.ActiveReports.Aspnet.WebDesigner";
    public const string WpfViewerClass = "GrapeCity.ActiveReports.Viewer.Wpf.Viewer";
    // ExportFilter classes
    public const string TiffExportClass = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";
    /// <summary>
    /// Export filter classes here sit in ".Section" namespaces, while the rendering extension
    /// classes below sit in ".Page" namespaces.
    /// </summary>
    public const string ExcelExportClass = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";
    public const string WordExportClass = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";
    public const string HtmlExportClass = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";
    public const string XmlExportClass = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";
    public const string PdfExportClass = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";
    // RenderingExtension/RenderingDevice classes
    public const string ExcelTDClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelTransformationDevice";
    /// <summary>
    /// The Excel entry is the only format with both a transformation device and a rendering
    /// extension class; the CSV, JSON and text extensions sit under ".Export.Text.Page".
    /// </summary>
    public const string ExcelREClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelRenderingExtension";
    public const string WordREClass = "GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension";
    public const string HtmlREClass = "GrapeCity.ActiveReports.Export.Html.Page.HtmlRenderingExtension";
    public const string XmlREClass = "GrapeCity.ActiveReports.Export.Xml.Page.XmlRenderingExtension";
    public const string CsvREClass = "GrapeCity.ActiveReports.Export.Text.Page.CsvRenderingExtension";
    public const string JsonREClass = "GrapeCity.ActiveReports.Export.Text.Page.JsonRenderingExtension";
    public const string TxtREClass = "GrapeCity.ActiveReports.Export.Text.Page.TxtRenderingExtension";
    public const string PdfREClass = "GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension";
    public const string ImageREClass = "GrapeCity.ActiveReports.Export.Image.Page.ImageRenderingExtension";
    /// <summary>
    /// Unlike the other extension classes, the RDF one has no ".Page" segment in its namespace.
    /// </summary>
    public const string RdfREClass = "GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension";

    /// <summary>
    /// Full public key as a hex string; it is interpolated into the "Info" constants above and into
    /// GetAssemblyInfo.
    /// </summary>
    public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

    /// <summary>
    /// Run-time form of the "Info" constants: GetAssemblyInfo(ChartAssemblyName) returns the chart
    /// assembly name followed by ", PublicKey=" and the key. A null name is interpolated as an
    /// empty string, giving a result that starts with ", PublicKey=".
    /// </summary>
    public static string GetAssemblyInfo(string name)
    {
        return $"{name}, PublicKey={PublicKey}";
    }

    public static string GetAssemblyFullName(string name)
    {
        return $"{name}, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    }

    public static string GetAssemblyFullName(string name, string version)
    {
        return $"{name}, Version={version}, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
    }
}
