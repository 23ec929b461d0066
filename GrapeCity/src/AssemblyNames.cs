/// <summary>
/// Central table of assembly identity strings: simple names of the product's libraries, strong-name
/// strings built from them, namespace and type names, and helpers that build the same strings for
/// any name. Every value except the methods is a compile-time constant, so the compiler folds the
/// concatenations and copies the results into each assembly that references them. A change here
/// therefore reaches callers only after they are rebuilt. Two shapes recur. One is a simple name
/// followed by the full public key. The other is a simple name followed by version, culture and
/// public key token.
/// </summary>
internal static class AssemblyNames
{
  /// <summary>
  /// Short token form of the strong-name key that the full-name strings in this class end with; it
  /// is written out literally in each of those strings and in the helper methods rather than
  /// referenced, so a key change means editing every occurrence.
  /// </summary>
  public const string PublicKeyToken = "cc4967777c49a3ff";
  public const string BlendAssemblyName = "Blend";
  public const string BlendAssemblyPublicToken = "31bf3856ad364e35";
  /// <summary>
  /// Full display name of the Open XML SDK assembly; it carries its own version and token, unlike
  /// the names built from this class's key.
  /// </summary>
  public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.0.1.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

  /// <summary>
  /// These constants refer to names declared further down and to PublicKey at the very end;
  /// references between constants resolve regardless of textual order, so reordering declarations
  /// changes nothing. Each result is the simple name, a comma, and the whole hex public key.
  /// </summary>
  public const string ViewerAssemblyInfo = AssemblyNames.ViewerAssemblyName + ", PublicKey=" + AssemblyNames.PublicKey;
  public const string DesignAssemblyInfo = AssemblyNames.DesignAssemblyName + ", PublicKey=" + AssemblyNames.PublicKey;
  public const string WpfViewerAssemblyInfo = AssemblyNames.WpfViewerAssemblyName + ", PublicKey=" + AssemblyNames.PublicKey;
  public const string PdfAssemblyInfo = AssemblyNames.PdfAssemblyName + ", PublicKey=" + AssemblyNames.PublicKey;
  public const string VSPackageAssemblyInfo = AssemblyNames.VSPackageAssemblyName + ", PublicKey=" + AssemblyNames.PublicKey;
  /// <summary>
  /// The version literal is repeated on each of these lines and again in the one-argument
  /// GetAssemblyFullName, so a version change must touch all of them for the strings to stay
  /// consistent with one another.
  /// </summary>
  public const string CoreAssembly = AssemblyNames.CoreAssemblyName + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string WinCoreAssembly = AssemblyNames.WinCoreAssemblyName + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string WinPdfAssembly = AssemblyNames.WinPdfAssemblyName + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string WinImageAssembly = AssemblyNames.WinImageAssemblyName + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string ViewerAssembly = AssemblyNames.ViewerAssemblyName + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string DesignAssembly = AssemblyNames.DesignAssemblyName + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string CodeDomAssembly = AssemblyNames.CodeDomAssemblyName + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string InteropAssembly = AssemblyNames.InteropAssemblyName + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  /// <summary>
  /// Leading segment shared by the assembly names below; those names spell it out in full instead
  /// of concatenating this constant, so changing it alone renames nothing.
  /// </summary>
  public const string prefix = "SOLDENIX";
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
  /// <summary>
  /// The CSV, JSON and text names hold the same string as XmlAssemblyName, so a lookup by any of
  /// these four resolves to one assembly.
  /// </summary>
  public const string CsvAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
  public const string JsonAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
  public const string TxtAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";
  public const string PdfAssemblyName = "SOLDENIX.ActiveReports.Export.Pdf";
  public const string ImageAssemblyName = "SOLDENIX.ActiveReports.Export.Image";
  public const string RdfAssemblyName = "SOLDENIX.ActiveReports.Export.Rdf";
  public const string VQDAssemblyName = "SOLDENIX.ActiveReports.QueryDesigner";

  /// <summary>
  /// None of these names has a matching full-name or public-key constant in this class, so callers
  /// that need those forms must build them through GetAssemblyFullName or GetAssemblyInfo.
  /// </summary>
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
  /// Unlike the other AssemblyName constants, these already hold full display names with version,
  /// culture and token, so passing one to GetAssemblyFullName would append a second set of those
  /// fields.
  /// </summary>
  public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string ViewerExeAssemblyName = "ActiveReports.Viewer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  /// <summary>
  /// From here on the strings are namespaces and namespace-qualified type names with no assembly
  /// part. Their root segment differs from the assembly-name prefix, so a type name cannot be
  /// derived from an assembly name by string rules. Resolving one of these types by name outside
  /// its own assembly needs the defining assembly's name added.
  /// </summary>
  public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";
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
  /// CsvREClass, JsonREClass and TxtREClass sit in a Text namespace while their assembly-name
  /// constants hold the Xml export name, so a namespace segment is no guide to which assembly
  /// defines a type.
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
  /// <summary>
  /// Complete hex public key that GetAssemblyInfo and the PublicKey-style constants append verbatim
  /// after "PublicKey="; it must stay one unbroken string.
  /// </summary>
  public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

  /// <summary>
  /// Runtime counterpart of the PublicKey-style constants for any simple name. A null name
  /// concatenates as empty, giving a result that starts with ", PublicKey=".
  /// </summary>
  public static string GetAssemblyInfo(string name) => name + ", PublicKey=" + AssemblyNames.PublicKey;
  public static string GetAssemblyFullName(string name) => name + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
  /// <summary>
  /// Same as the overload above but with a caller-chosen version inserted unchecked: version "1.0"
  /// yields "Foo, Version=1.0, Culture=neutral, PublicKeyToken=..." with the token unchanged.
  /// </summary>
  public static string GetAssemblyFullName(string name, string version) => name + ", Version=" + version + ", Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
}
