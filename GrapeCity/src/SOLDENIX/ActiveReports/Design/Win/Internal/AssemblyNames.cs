/*
 * Builds strong-name strings (simple names, full display names and public-key forms) plus
 * namespace and type names as constants, and turns HTML with attached binary files into files on
 * disk. Most full names are composed at compile time from the private CommonAssemblyInfo, which in
 * turn uses PublicKeyToken. GetAssemblyInfo and the two GetAssemblyFullName overloads apply the
 * same patterns to any simple name at run time. RtfConverter passes RTF text through
 * XamlPackageConverter to a XAML package stream, then through XamlToHtmlConverter to an
 * HtmlDocument, whose WriteToFile saves the HTML and each attached content file beside it.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Holds only compile-time constants and string-building helpers, so it has no state and no order
  /// of calls matters.
  /// </summary>
  internal static class AssemblyNames
  {
    /// <summary>
      /// ActiveReports Assemblies Public Key
      /// </summary>
    public const string PublicKeyToken = "cc4967777c49a3ff";
    /// <summary>
    /// This name and token are kept apart because the token differs from PublicKeyToken, so
    /// CommonAssemblyInfo cannot be used to build its full name.
    /// </summary>
    public const string BlendAssemblyName = "Blend";
    public const string BlendAssemblyPublicToken = "31bf3856ad364e35";

    /// <summary>
    /// This display name is a complete literal with its own version and token, so it does not
    /// change when the helpers or CommonAssemblyInfo change.
    /// </summary>
    public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.0.1.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

    /// <summary>
    /// These forms carry the full public key, not the token, which is the format InternalsVisibleTo
    /// accepts. For example, ViewerAssemblyInfo equals GetAssemblyInfo(ViewerAssemblyName).
    /// </summary>
    public const string ViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Win, PublicKey=" + PublicKey;
    public const string DesignAssemblyInfo = "SOLDENIX.ActiveReports.Design.Win, PublicKey=" + PublicKey;
    public const string WpfViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Wpf, PublicKey=" + PublicKey;
    public const string PdfAssemblyInfo = "SOLDENIX.ActiveReports.Export.Pdf, PublicKey=" + PublicKey;
    public const string VSPackageAssemblyInfo = "SOLDENIX.ActiveReports.VisualStudio, PublicKey=" + PublicKey;

    /// <summary>
      /// Assembly names
      /// </summary>
    public const string CoreAssembly = "SOLDENIX.ActiveReports, Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string WinCoreAssembly = "SOLDENIX.ActiveReports.Win, Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string WinPdfAssembly = "SOLDENIX.ActiveReports.Export.Pdf.Win, Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string WinImageAssembly = "SOLDENIX.ActiveReports.Export.Image.Win, Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string ViewerAssembly = "SOLDENIX.ActiveReports.Viewer.Win, Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string DesignAssembly = "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string CodeDomAssembly = "SOLDENIX.ActiveReports.Serializer, Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string InteropAssembly = "SOLDENIX.ActiveReports.Interop, Version=18.3.0.0, " + CommonAssemblyInfo;

    /// <summary>
    /// Simple names without version, culture or token. They are the inputs the helper methods below
    /// expect.
    /// </summary>
    public const string prefix = "SOLDENIX";
    public const string WebViewerCommonAssemblyName = prefix + ".ActiveReports.Web.Viewer";
    public const string WebFormsViewerAssemblyName = prefix + ".ActiveReports.Web";
    public const string MVC5ViewerAssemblyName = prefix + ".ActiveReports.Aspnet.Viewer";
    public const string CoreMVCViewerAssemblyName = prefix + ".ActiveReports.Aspnetcore.Viewer";
    public const string MVC5DesignerAssemblyName = prefix + ".ActiveReports.Aspnet.Designer";
    public const string CoreMVCDesignerAssemblyName = prefix + ".ActiveReports.Aspnetcore.Designer";
    public const string BlazorViewerAssemblyName = prefix + ".ActiveReports.Blazor.Viewer";
    public const string BlazorDesignerAssemblyName = prefix + ".ActiveReports.Blazor.Designer";
    public const string VSPackageAssemblyName = prefix + ".ActiveReports.VisualStudio";
    public const string WebFormsViewerDesignAssemblyName = prefix + ".ActiveReports.Web.Design";
    public const string DesignAssemblyName = prefix + ".ActiveReports.Design.Win";
    public const string WpfViewerAssemblyName = prefix + ".ActiveReports.Viewer.Wpf";
    public const string ViewerAssemblyName = prefix + ".ActiveReports.Viewer.Win";
    public const string ViewerCommonAssemblyName = prefix + ".ActiveReports.Viewer.Common";
    public const string ChartAssemblyName = prefix + ".ActiveReports.Chart";
    public const string ChartWinAssemblyName = prefix + ".ActiveReports.Chart.Win";
    public const string InteropAssemblyName = prefix + ".ActiveReports.Interop";
    public const string CoreAssemblyName = prefix + ".ActiveReports";
    public const string WinCoreAssemblyName = prefix + ".ActiveReports.Win";
    public const string WinPdfAssemblyName = prefix + ".ActiveReports.Export.Pdf.Win";
    public const string WinImageAssemblyName = prefix + ".ActiveReports.Export.Image.Win";
    public const string CodeDomAssemblyName = prefix + ".ActiveReports.Serializer";
    public const string ExcelAssemblyName = prefix + ".ActiveReports.Export.Excel";
    public const string SpreadBuilderAssemblyName = prefix + ".ActiveReports.SpreadBuilder";
    public const string WordAssemblyName = prefix + ".ActiveReports.Export.Word";
    public const string HtmlAssemblyName = prefix + ".ActiveReports.Export.Html";
    public const string XmlAssemblyName = prefix + ".ActiveReports.Export.Xml";
    public const string CsvAssemblyName = prefix + ".ActiveReports.Export.Xml";
    public const string JsonAssemblyName = prefix + ".ActiveReports.Export.Xml";
    public const string TxtAssemblyName = prefix + ".ActiveReports.Export.Xml";
    public const string PdfAssemblyName = prefix + ".ActiveReports.Export.Pdf";
    public const string ImageAssemblyName = prefix + ".ActiveReports.Export.Image";
    public const string RdfAssemblyName = prefix + ".ActiveReports.Export.Rdf";
    public const string VQDAssemblyName = prefix + ".ActiveReports.QueryDesigner";
    public const string DataProvidersCoreAssemblyName = prefix + ".ActiveReports.Core.DataProviders";
    public const string DataProvidersExcelCoreAssemblyName = prefix + ".ActiveReports.Core.DataProviders.Excel";
    public const string RdlCoreAssemblyName = prefix + ".ActiveReports.Core.Rdl";
    public const string RenderingCoreAssemblyName = prefix + ".ActiveReports.Core.Rendering";
    public const string DrawingGdiCoreAssemblyName = prefix + ".ActiveReports.Core.Drawing.Gdi";
    public const string DocumentDrawingGdiAssemblyName = prefix + ".ActiveReports.Core.Document.Drawing.Gdi";
    public const string DrawingGcCoreAssemblyName = prefix + ".ActiveReports.Core.Drawing.Gc";
    public const string ExcelCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Excel.Page";
    public const string WordCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Word.Page";
    public const string HtmlCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Html.Page";
    public const string TextCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Text.Page";
    public const string PdfCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Pdf.Page";
    public const string ImageCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Image.Page";
    public const string SvgCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Svg.Page";
    public const string ScriptingAssemblyName = prefix + ".ActiveReports.Core.Scripting";
    public const string CoreDocumentAssemblyName = prefix + ".ActiveReports.Core.Document";

    /// <summary>
    /// Unlike the simple names above, these executable names do not start with prefix, yet they are
    /// still given the shared version and token.
    /// </summary>
    public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer" + ", Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string ViewerExeAssemblyName = "ActiveReports.Viewer" + ", Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic" + ", Version=18.3.0.0, " + CommonAssemblyInfo;
    public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer" + ", Version=18.3.0.0, " + CommonAssemblyInfo;

    /// <summary>
      /// Namespaces
      /// </summary>
    public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";

    /// <summary>
    /// These are namespace names only; they say nothing about which assembly contains them.
    /// </summary>
    public const string DdrToolsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools";
    public const string DdrColorEditorsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor";
    public const string ArDesignersNs = "GrapeCity.ActiveReports.Design.ArDesigner.Designers";
    public const string ArTypeEditorsNs = "GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors";
    public const string ArReportDesignerNs = "GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner";
    public const string SectionControlsNs = "GrapeCity.ActiveReports.SectionReportModel";

    /// <summary>
      /// Class names
      /// </summary>
    public const string ActiveReportClass = "GrapeCity.ActiveReports.SectionReport";
    /// <summary>
    /// These are namespace-qualified type names without an assembly part. Type.GetType given only
    /// such a name searches just the calling assembly and the core library, so resolving one
    /// elsewhere needs an assembly name appended.
    /// </summary>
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
    /// Both names sit in the Page namespace of the Excel export, beside the Section-based XlsExport
    /// above.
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
    /// The full hex public key that every "PublicKey=" string in this class uses, both the
    /// constants and GetAssemblyInfo.
    /// </summary>
    public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

    /// <summary>
    /// Appends the full key and adds no version or culture; for example "X" becomes "X, PublicKey="
    /// followed by the key.
    /// </summary>
    public static string GetAssemblyInfo(string assemblyName)
    {
      return assemblyName + ", PublicKey=" + PublicKey;
    }

    /// <summary>
    /// Uses the same fixed version as the literal full names above. For example,
    /// GetAssemblyFullName(CoreAssemblyName) gives the same string as CoreAssembly.
    /// </summary>
    public static string GetAssemblyFullName(string assemblyName)
    {
      return assemblyName + ", Version=18.3.0.0, " + CommonAssemblyInfo;
    }

    public static string GetAssemblyFullName(string assemblyName, string version)
    {
      return assemblyName + ", Version=" + version + ", " + CommonAssemblyInfo;
    }

    /// <summary>
    /// Declared last but usable above, because C# resolves constant references regardless of their
    /// order. Changing PublicKeyToken changes every full name built from this constant.
    /// </summary>
    private const string CommonAssemblyInfo = "Culture=neutral, PublicKeyToken=" + AssemblyNames.PublicKeyToken;

  }

  /// <summary>
  /// Pairs HTML text with the binary files it refers to. Content keys are file paths relative to
  /// the folder the HTML is written to.
  /// </summary>
  internal class HtmlDocument
  {
    public string Html { get; set; }

    /// <summary>
    /// The property has only a getter, so callers fill the existing dictionary. Its default
    /// comparer is case-sensitive, so "a.png" and "A.png" are two entries; on a case-insensitive
    /// file system the later write replaces the earlier file.
    /// </summary>
    public Dictionary<string, byte[]> Content { get; }

    public HtmlDocument()
    {
      // Starting with an empty string means a document that was never filled still writes an empty
      // HTML file.
      Html = string.Empty;
      Content = new Dictionary<string, byte[]>();
    }

    /// <summary>
    /// Writes the HTML first, then each content entry in dictionary order, and existing files are
    /// overwritten. An IO exception stops the loop and leaves any files already written in place.
    /// </summary>
    public void WriteToFile(string fileName)
    {
      System.IO.File.WriteAllText(fileName, Html);

      // FileInfo is used only for DirectoryName, so a relative fileName is resolved against the
      // current directory.
      var destFile = new System.IO.FileInfo(fileName);
      foreach (var file in Content)
      {
        // GetFullPath collapses "." and ".." parts. For example, with fileName "out/report.html"
        // and key "images/a.png", the file goes to "<current dir>/out/images/a.png".
        string destFilePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(destFile.DirectoryName, file.Key));
        string directory = System.IO.Path.GetDirectoryName(destFilePath);
        // A key containing subfolders needs its folder to exist before WriteAllBytes.
        // CreateDirectory also creates every missing parent folder.
        if (!System.IO.Directory.Exists(directory))
        {
          System.IO.Directory.CreateDirectory(directory);
        }
        System.IO.File.WriteAllBytes(destFilePath, file.Value);
      }
    }
  }

  internal static class RtfConverter
  {
    /// <summary>
    /// By default this produces a full document with no content URI prefix. Both settings are
    /// handed to the converter unchanged.
    /// </summary>
    public static HtmlDocument RtfToHtml(string rtfContent, string contentUriPrefix = null, bool asFullDocument = true)
    {
      System.IO.MemoryStream xaml = XamlPackageConverter.RtfToXamlPackage(rtfContent);
        // The options are set in the object initializer, so they are already in place when
        // ConvertXamlToHtml reads the stream.
        var converter = new XamlToHtmlConverter { AsFullDocument = asFullDocument, ContentUriPrefix = contentUriPrefix };
      return converter.ConvertXamlToHtml(xaml);
    }
  }
}
