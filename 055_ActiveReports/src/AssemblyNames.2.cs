/// <summary>
/// Holds, as compile-time constants, the identity strings for the product's own assemblies,
/// namespaces and types. Simple assembly names are built by joining prefix with a dotted suffix.
/// Full display names add a fixed version, neutral culture and PublicKeyToken. The five
/// AssemblyInfo strings pair a simple name with the whole PublicKey instead of its token. Namespace
/// and type-name strings use a separate literal root that does not follow prefix. The three static
/// methods produce the same full-name and key layouts for any name passed in, covering names that
/// have no constant here.
/// </summary>
internal static class AssemblyNames
{
    #region Assembly info and keys

    /// <summary>
    /// This is the public key token for all ActiveReports assemblies.
    /// </summary>
    public const string PublicKeyToken = "cc4967777c49a3ff";

    /// <summary>
    /// A simple name only, without prefix; matching that assembly's identity takes
    /// BlendAssemblyPublicToken as well.
    /// </summary>
    public const string BlendAssemblyName = "Blend";

    /// <summary>
    /// Its value differs from PublicKeyToken, so GetAssemblyFullName cannot produce this assembly's
    /// full name, since it always inserts PublicKeyToken.
    /// </summary>
    public const string BlendAssemblyPublicToken = "31bf3856ad364e35";

    /// <summary>
    /// A complete display name with its own version and token written in; it is built from neither
    /// PublicKeyToken nor the shared version, so changing either leaves it as it is.
    /// </summary>
    public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.2.0.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

    #region AssemblyInfos

    /// <summary>
    /// Each of these five strings is a simple name followed by the full public key rather than its
    /// token, the same layout GetAssemblyInfo returns. The key text is repeated literally instead
    /// of referencing PublicKey, so a new signing key must be written into all five as well as into
    /// PublicKey.
    /// </summary>
    public const string ViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Win, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
    public const string DesignAssemblyInfo = "SOLDENIX.ActiveReports.Design.Win, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
    public const string WpfViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Wpf, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
    public const string PdfAssemblyInfo = "SOLDENIX.ActiveReports.Export.Pdf, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
    public const string VSPackageAssemblyInfo = "SOLDENIX.ActiveReports.VisualStudio, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

    /// <summary>
    /// A constant interpolated string is only allowed because every interpolated part is itself a
    /// const string (C# 10 or later); making PublicKeyToken a non-const field would stop these
    /// declarations compiling. The result equals GetAssemblyFullName(CoreAssemblyName), but only
    /// the constant form can go where the language needs a compile-time value, such as an attribute
    /// argument.
    /// </summary>
    public const string CoreAssembly = "SOLDENIX.ActiveReports, " +
            "Version=20.2.1.0, " +
        $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    public const string WinCoreAssembly = "SOLDENIX.ActiveReports.Win, " +
            "Version=20.2.1.0, " +
        $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    public const string WinPdfAssembly = "SOLDENIX.ActiveReports.Export.Pdf.Win, " +
            "Version=20.2.1.0, " +
        $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    public const string WinImageAssembly = "SOLDENIX.ActiveReports.Export.Image.Win, " +
            "Version=20.2.1.0, " +
        $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    /// <summary>
    /// Same simple name as ViewerAssemblyInfo and ViewerAssemblyName, here in full display form;
    /// the three differ only in what follows the name.
    /// </summary>
    public const string ViewerAssembly = "SOLDENIX.ActiveReports.Viewer.Win, " +
            "Version=20.2.1.0, " +
        $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    public const string DesignAssembly = "SOLDENIX.ActiveReports.Design.Win, " +
            "Version=20.2.1.0, " +
        $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    /// <summary>
    /// The simple name here is the same text as CodeDomAssemblyName, while CodeDomNs below gives
    /// the namespace under a different root.
    /// </summary>
    public const string CodeDomAssembly = "SOLDENIX.ActiveReports.Serializer, " +
            "Version=20.2.1.0, " +
        $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    public const string InteropAssembly = "SOLDENIX.ActiveReports.Interop, " +
            "Version=20.2.1.0, " +
        $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    #endregion AssemblyInfos
    #region StrongNames

    /// <summary>
    /// This is the name prefix we use by policy for all our strong names.
    /// </summary>
    public const string prefix = "SOLDENIX";

    /// <summary>
    /// Constant concatenation is folded at compile time, and const values are copied into every
    /// assembly that reads them, so a different prefix only takes effect after those assemblies are
    /// rebuilt too.
    /// </summary>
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
    /// <summary>
    /// WebFormsViewerDesignAssemblyName plus a .VS2022 segment, so the two name distinct assemblies
    /// and a lookup for one will not find the other.
    /// </summary>
    public const string WebFormsViewerDesignVS2022AssemblyName = prefix + ".ActiveReports.Web.Design.VS2022";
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
    public const string AiAssistanceAssemblyName = prefix + ".ActiveReports.Design.AI";
    public const string AiAssistanceReportingAssemblyName = prefix + ".ActiveReports.Design.AI.Reporting";
    public const string ExcelAssemblyName = prefix + ".ActiveReports.Export.Excel";
    public const string SpreadBuilderAssemblyName = prefix + ".ActiveReports.SpreadBuilder";
    public const string WordAssemblyName = prefix + ".ActiveReports.Export.Word";
    public const string HtmlAssemblyName = prefix + ".ActiveReports.Export.Html";
    public const string XmlAssemblyName = prefix + ".ActiveReports.Export.Xml";
    /// <summary>
    /// Xml, Csv, Json and Txt all hold the same text, so a comparison against any of them matches
    /// one and the same assembly.
    /// </summary>
    public const string CsvAssemblyName = prefix + ".ActiveReports.Export.Xml";
    public const string JsonAssemblyName = prefix + ".ActiveReports.Export.Xml";
    public const string TxtAssemblyName = prefix + ".ActiveReports.Export.Xml";
    public const string PdfAssemblyName = prefix + ".ActiveReports.Export.Pdf";
    public const string ImageAssemblyName = prefix + ".ActiveReports.Export.Image";
    public const string RdfAssemblyName = prefix + ".ActiveReports.Export.Rdf";

    public const string VQDAssemblyName = prefix + ".ActiveReports.QueryDesigner";

    /// <summary>
    /// These share no constant with the names above; ExcelAssemblyName and ExcelCoreAssemblyName,
    /// for instance, differ by the .Core segment and a trailing .Page, so each side is edited on
    /// its own.
    /// </summary>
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
    public const string DVChartAssemblyName = prefix + ".ActiveReports.Core.ReportItems.Chart";

    public const string CoreDocumentAssemblyName = prefix + ".ActiveReports.Core.Document";

    public const string CoreExpressionInfoAssemblyName = prefix + ".ActiveReports.Core.Data.ExpressionInfo";

    /// <summary>
    /// The executable names do not start with prefix, yet they still carry PublicKeyToken and the
    /// shared version; apart from these constants, GetAssemblyFullName with the bare name is the
    /// way to form them.
    /// </summary>
    public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer, " +
                                                   "Version=20.2.1.0, " +
                                                   $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    public const string ViewerExeAssemblyName = "ActiveReports.Viewer, " +
                                                "Version=20.2.1.0, " +
                                                $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic, " +
                                                  "Version=20.2.1.0, " +
                                                  $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer, " +
                                                  "Version=20.2.1.0, " +
                                                  $"Culture=neutral, PublicKeyToken={PublicKeyToken}";
    #endregion
    #region Namespaces

    /// <summary>
    /// Namespaces use their own literal root, unrelated to prefix. Renaming assemblies through
    /// prefix therefore leaves every namespace and type name in this class unchanged.
    /// </summary>
    public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";
    public const string DdrToolsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools";
    public const string DdrColorEditorsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor";
    public const string ArDesignersNs = "GrapeCity.ActiveReports.Design.ArDesigner.Designers";
    public const string ArTypeEditorsNs = "GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors";
    public const string ArReportDesignerNs = "GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner";
    public const string SectionControlsNs = "GrapeCity.ActiveReports.SectionReportModel";

    #endregion

    #region References to DOM Types

    /// <summary>
    /// Fully qualified type names held as plain strings; nothing here checks that such a type
    /// exists, so renaming a type must be mirrored here by hand.
    /// </summary>
    public const string ActiveReportClass = "GrapeCity.ActiveReports.SectionReport";

    public const string PageReportClass = "GrapeCity.ActiveReports.PageReport";

    public const string DesignSiteClass = "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";

    public const string UOleObjectClass = "GrapeCity.ActiveReports.Interop.UOleObject";

    /// <summary>
    /// Built from SectionControlsNs, so this type name follows any change to that namespace
    /// constant, unlike its neighbours, which repeat their namespaces literally.
    /// </summary>
    public const string ARControlClass = SectionControlsNs + ".ARControl";

    public const string DdrControlClass = "GrapeCity.ActiveReports.PageReportModel.ReportComponent";

    #region SDK properties, events and methods

    public const string WinViewerClass = "GrapeCity.ActiveReports.Viewer.Win.Viewer";

    public const string WinDesignerClass = "GrapeCity.ActiveReports.Design.Designer";

    public const string WebViewerControlClass = "GrapeCity.ActiveReports.Web.WebViewer";

    public const string WebViewerClass = "GrapeCity.ActiveReports.Aspnet.WebViewer";

    public const string WebDesignerClass = "GrapeCity.ActiveReports.Aspnet.WebDesigner";

    public const string WpfViewerClass = "GrapeCity.ActiveReports.Viewer.Wpf.Viewer";

    #region Export Interop
    /// <summary>
    /// Section-model exporter types, each given as namespace plus class name with no assembly part,
    /// so resolving one also needs the matching assembly name from above.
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
    /// <summary>
    /// Unlike the other page-model names, this namespace has no .Page segment.
    /// </summary>
    public const string RdfREClass = "GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension";
    #endregion
    #endregion

    #endregion

    /// <summary>
    /// Joins the name, a comma and space, and PublicKey=; GetAssemblyInfo("Foo") gives "Foo,
    /// PublicKey=" followed by the whole key text. A null name formats as an empty string, so the
    /// result then starts with the comma. PublicKey is declared further down, which is fine for
    /// constants.
    /// </summary>
    public static string GetAssemblyInfo(string name)
        => $"{name}, " +
         $"PublicKey={PublicKey}";

    public static string GetAssemblyFullName(string name)
        => $"{name}, " +
            "Version=20.2.1.0, " +
           $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    /// <summary>
    /// The version text goes in unchanged, without parsing: GetAssemblyFullName("Foo", "1.0")
    /// yields "Foo, Version=1.0, Culture=neutral, PublicKeyToken=" plus the token, and a null
    /// version leaves "Version=" empty.
    /// </summary>
    public static string GetAssemblyFullName(string name, string version) => $"{name}, " +
            $"Version={version}, " +
           $"Culture=neutral, PublicKeyToken={PublicKeyToken}";

    /// <summary>
    /// This is the public key of the assembly we sign all ActiveReports assemblies with.
    /// </summary>
    public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

    #endregion
}
