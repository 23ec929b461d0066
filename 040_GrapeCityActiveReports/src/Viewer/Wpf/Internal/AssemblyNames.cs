namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// Compile-time constants for locating the product's assemblies and types by name. Every
    /// versioned full name here repeats the same version and the PublicKeyToken, so a version bump
    /// has to touch each literal as well as GetAssemblyFullName(string).
    /// </summary>
    internal static class AssemblyNames
    {
        /// <summary>
        /// Token that every versioned product full name in this class ends with. The two-argument
        /// GetAssemblyFullName appends it to whatever version it is given.
        /// </summary>
        public const string PublicKeyToken = "cc4967777c49a3ff";
        // names that are the same irrespective od Product Version
        public const string BlendAssemblyName = "Blend";
        /// <summary>
        /// This token belongs to the Blend assembly, not to the product, so it must not be replaced
        /// along with the product token.
        /// </summary>
        public const string BlendAssemblyPublicToken = "31bf3856ad364e35";
        /// <summary>
        /// This names an external library at its own fixed version. It does not follow the product
        /// version used by the other full names.
        /// </summary>
        public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.2.0.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

        /// <summary>
        /// Form "&lt;name&gt;, PublicKey=&lt;full key&gt;" is the same string that GetAssemblyInfo
        /// builds. The key text must stay identical to PublicKey below, or the two ways of naming
        /// an assembly stop matching.
        /// </summary>
        public const string ViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Win, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
        public const string DesignAssemblyInfo = "SOLDENIX.ActiveReports.Design.Win, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
        public const string WpfViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Wpf, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
        public const string PdfAssemblyInfo = "SOLDENIX.ActiveReports.Export.Pdf, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
        public const string VSPackageAssemblyInfo = "SOLDENIX.ActiveReports.VisualStudio, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
        /// <summary>
        /// Full assembly name of Core.dll
        /// </summary>
        public const string CoreAssembly = "SOLDENIX.ActiveReports, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        /// <summary>
        /// Full assembly name of Win.Core.dll
        /// </summary>
        public const string WinCoreAssembly = "SOLDENIX.ActiveReports.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        /// <summary>
        /// Full assembly name of Win.Export.Pdf.dll
        /// </summary>
        public const string WinPdfAssembly = "SOLDENIX.ActiveReports.Export.Pdf.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        /// <summary>
        /// Full assembly name of Win.Export.Image.dll
        /// </summary>
        public const string WinImageAssembly = "SOLDENIX.ActiveReports.Export.Image.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        /// <summary>
        /// Full assembly name of Viewer.Win.dll
        /// </summary>
        public const string ViewerAssembly = "SOLDENIX.ActiveReports.Viewer.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

        /// <summary>
        /// Full assembly name of Design.Win.dll
        /// </summary>
        public const string DesignAssembly = "SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        /// <summary>
        /// Full assembly name of Serializer.dll
        /// </summary>
        public const string CodeDomAssembly = "SOLDENIX.ActiveReports.Serializer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        /// <summary>
        /// Full assembly name of Interop.dll
        /// </summary>
        public const string InteropAssembly = "SOLDENIX.ActiveReports.Interop, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

        /// <summary>
        /// Company prefix
        /// </summary>
        public const string prefix = "SOLDENIX";
        // assembly names (choice depends on product version)
        /// <summary>
        /// Web Viewer core assembly name
        /// </summary>
        public const string WebViewerCommonAssemblyName = prefix + ".ActiveReports.Web.Viewer";
        /// <summary>
        /// WebForms Viewer assembly name
        /// </summary>
        public const string WebFormsViewerAssemblyName = prefix + ".ActiveReports.Web";
        /// <summary>
        /// MVC5 Viewer assembly name
        /// </summary>
        public const string MVC5ViewerAssemblyName = prefix + ".ActiveReports.Aspnet.Viewer";
        /// <summary>
        /// CoreMVC Viewer assembly name
        /// </summary>
        public const string CoreMVCViewerAssemblyName = prefix + ".ActiveReports.Aspnetcore.Viewer";
        /// <summary>
        /// MVC5 Designer assembly name
        /// </summary>
        public const string MVC5DesignerAssemblyName = prefix + ".ActiveReports.Aspnet.Designer";
        /// <summary>
        /// CoreMVC Designer assembly name
        /// </summary>
        public const string CoreMVCDesignerAssemblyName = prefix + ".ActiveReports.Aspnetcore.Designer";
        /// <summary>
        /// Blazor Viewer assembly name
        /// </summary>
        public const string BlazorViewerAssemblyName = prefix + ".ActiveReports.Blazor.Viewer";
        /// <summary>
        /// Blazor Designer assembly name
        /// </summary>
        public const string BlazorDesignerAssemblyName = prefix + ".ActiveReports.Blazor.Designer";
        /// <summary>
        /// Visual Studio Package assembly name
        /// </summary>
        public const string VSPackageAssemblyName = prefix + ".ActiveReports.VisualStudio";
        /// <summary>
        /// WebForms Report Designer assembly name
        /// </summary>
        public const string WebFormsViewerDesignAssemblyName = prefix + ".ActiveReports.Web.Design";
        /// <summary>
        /// Report Desinger assembly name
        /// </summary>
        public const string DesignAssemblyName = prefix + ".ActiveReports.Design.Win";
        /// <summary>
        /// WPF Viewer assembly name
        /// </summary>
        public const string WpfViewerAssemblyName = prefix + ".ActiveReports.Viewer.Wpf";
        /// <summary>
        /// WinForms Viewer assembly name
        /// </summary>
        public const string ViewerAssemblyName = prefix + ".ActiveReports.Viewer.Win";
        /// <summary>
        /// Viewer.Common assembly name
        /// </summary>
        public const string ViewerCommonAssemblyName = prefix + ".ActiveReports.Viewer.Common";
        /// <summary>
        /// Chart assembly name
        /// </summary>
        public const string ChartAssemblyName = prefix + ".ActiveReports.Chart";
        /// <summary>
        /// WinForms Chart assembly name
        /// </summary>
        public const string ChartWinAssemblyName = prefix + ".ActiveReports.Chart.Win";
        /// <summary>
        /// Interop assembly name
        /// </summary>
        public const string InteropAssemblyName = prefix + ".ActiveReports.Interop";
        /// <summary>
        /// Core assembly name
        /// </summary>
        public const string CoreAssemblyName = prefix + ".ActiveReports";
        /// <summary>
        /// WinCore assembly name
        /// </summary>
        public const string WinCoreAssemblyName = prefix + ".ActiveReports.Win";
        /// <summary>
        /// WinPdf assembly name
        /// </summary>
        public const string WinPdfAssemblyName = prefix + ".ActiveReports.Export.Pdf.Win";
        /// <summary>
        /// WinImage assembly name
        /// </summary>
        public const string WinImageAssemblyName = prefix + ".ActiveReports.Export.Image.Win";
        /// <summary>
        /// CodeDom assembly name
        /// </summary>
        public const string CodeDomAssemblyName = prefix + ".ActiveReports.Serializer";
        /// <summary>
        /// Excel assembly name
        /// </summary>
        public const string ExcelAssemblyName = prefix + ".ActiveReports.Export.Excel";
        /// <summary>
        /// XlsBuilder assembly name
        /// </summary>
        public const string SpreadBuilderAssemblyName = prefix + ".ActiveReports.SpreadBuilder";
        /// <summary>
        /// Word assembly name
        /// </summary>
        public const string WordAssemblyName = prefix + ".ActiveReports.Export.Word";
        /// <summary>
        /// Html assembly name
        /// </summary>
        public const string HtmlAssemblyName = prefix + ".ActiveReports.Export.Html";
        /// <summary>
        /// XML assembly name
        /// </summary>
        public const string XmlAssemblyName = prefix + ".ActiveReports.Export.Xml";
        /// <summary>
        /// Csv assembly name
        /// </summary>
        public const string CsvAssemblyName = prefix + ".ActiveReports.Export.Xml";
        /// <summary>
        /// Json assembly name
        /// </summary>
        public const string JsonAssemblyName = prefix + ".ActiveReports.Export.Xml";
        /// <summary>
        /// Txt assembly name
        /// </summary>
        public const string TxtAssemblyName = prefix + ".ActiveReports.Export.Xml";
        /// <summary>
        /// PDF assembly name
        /// </summary>
        public const string PdfAssemblyName = prefix + ".ActiveReports.Export.Pdf";
        /// <summary>
        /// Image assembly name
        /// </summary>
        public const string ImageAssemblyName = prefix + ".ActiveReports.Export.Image";
       /// <summary>
       /// Rdf assembly name
       /// </summary>
        public const string RdfAssemblyName = prefix + ".ActiveReports.Export.Rdf";
        /// <summary>
        /// VQD assembly name
        /// </summary>
        public const string VQDAssemblyName = prefix + ".ActiveReports.QueryDesigner";
        /// <summary>
        /// Core.DataProviders assembly name
        /// </summary>
        public const string DataProvidersCoreAssemblyName = prefix + ".ActiveReports.Core.DataProviders";
        /// <summary>
        /// Core.DataProviders.Excel assembly name
        /// </summary>
        public const string DataProvidersExcelCoreAssemblyName = prefix + ".ActiveReports.Core.DataProviders.Excel";
        /// <summary>
        /// Core.Rdl assembly name
        /// </summary>
        public const string RdlCoreAssemblyName = prefix + ".ActiveReports.Core.Rdl";
        /// <summary>
        /// Core.Rendering assembly name
        /// </summary>
        public const string RenderingCoreAssemblyName = prefix + ".ActiveReports.Core.Rendering";
        /// <summary>
        /// Core.Drawing.Gdi assembly name
        /// </summary>
        public const string DrawingGdiCoreAssemblyName = prefix + ".ActiveReports.Core.Drawing.Gdi";
        /// <summary>
        /// Core.Document.Drawing.Gdi assembly name(ARD Framework)
        /// </summary>
        public const string DocumentDrawingGdiAssemblyName = prefix + ".ActiveReports.Core.Document.Drawing.Gdi";
        /// <summary>
        /// Core.Drawing.Gc assembly name
        /// </summary>
        public const string DrawingGcCoreAssemblyName = prefix + ".ActiveReports.Core.Drawing.Gc";
        /// <summary>
        /// Core.Export.Excel.Page assembly name
        /// </summary>
        public const string ExcelCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Excel.Page";
        /// <summary>
        /// Core.Export.Word.Page assembly name
        /// </summary>
        public const string WordCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Word.Page";
        /// <summary>
        /// Core.Export.Html.Page assembly name
        /// </summary>
        public const string HtmlCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Html.Page";
        /// <summary>
        /// Core.Export.Text.Page assembly name
        /// </summary>
        public const string TextCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Text.Page";
        /// <summary>
        /// Core.Export.Pdf.Page assembly name
        /// </summary>
        public const string PdfCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Pdf.Page";
        /// <summary>
        /// Core.Export.Image.Page assembly name
        /// </summary>
        public const string ImageCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Image.Page";
        /// <summary>
        /// Core.Export.Svg.Page assembly name
        /// </summary>
        public const string SvgCoreAssemblyName = prefix + ".ActiveReports.Core.Export.Svg.Page";
        /// <summary>
        /// Core.Scripting assembly name
        /// </summary>
        public const string ScriptingAssemblyName = prefix + ".ActiveReports.Core.Scripting";
        /// <summary>
        /// Core.DVChart assembly name
        /// </summary>
        public const string DVChartAssemblyName = prefix + ".ActiveReports.Core.ReportItems.Chart";
        /// <summary>
        /// Core.Document assembly name
        /// </summary>
        public const string CoreDocumentAssemblyName = prefix + ".ActiveReports.Core.Document";
        // exe name (choice depends on product version)
        /// <summary>
        /// WPF Viewer product name
        /// </summary>
        public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        /// <summary>
        /// WinForms Viewer product name
        /// </summary>
        public const string ViewerExeAssemblyName = "ActiveReports.Viewer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        /// <summary>
        /// Report Designer (classic) product name
        /// </summary>
        public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        /// <summary>
        /// Report Designer (advanced) product name
        /// </summary>
        public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

        /// <summary>
        /// CodeDom namespace
        /// </summary>
        public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";
        /// <summary>
        /// DDR Control Tools namespace
        /// </summary>
        public const string DdrToolsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools";
        /// <summary>
        /// DDR editors from editor.color namespace
        /// </summary>
        public const string DdrColorEditorsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor";
        /// <summary>
        /// AR Designers namespace
        /// </summary>
        public const string ArDesignersNs = "GrapeCity.ActiveReports.Design.ArDesigner.Designers";
        /// <summary>
        /// AR Type Editors namespace
        /// </summary>
        public const string ArTypeEditorsNs = "GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors";
        /// <summary>
        /// AR ReportDesigner namespace
        /// </summary>
        public const string ArReportDesignerNs = "GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner";

        /// <summary>
        /// Core.SectionControls namespace
        /// </summary>
        public const string SectionControlsNs = "GrapeCity.ActiveReports.SectionReportModel";
        // class name (choice depends on product version)
        /// <summary>
        /// ActiveReport class
        /// </summary>
        public const string ActiveReportClass = "GrapeCity.ActiveReports.SectionReport";
        /// <summary>
        /// PageReport class
        /// </summary>
        public const string PageReportClass = "GrapeCity.ActiveReports.PageReport";
        /// <summary>
        /// Design.DesignSite class
        /// </summary>
        public const string DesignSiteClass = "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";

        /// <summary>
        /// Interop.UOleObject class
        /// </summary>
        public const string UOleObjectClass = "GrapeCity.ActiveReports.Interop.UOleObject";
        /// <summary>
        /// ARControl class
        /// </summary>
        public const string ARControlClass = "GrapeCity.ActiveReports.SectionReportModel.ARControl";
        /// <summary>
        /// DdrContol class
        /// </summary>
        public const string DdrControlClass = "GrapeCity.ActiveReports.PageReportModel.ReportComponent";
        /// <summary>
        /// WinViewerClass class
        /// </summary>
        public const string WinViewerClass = "GrapeCity.ActiveReports.Viewer.Win.Viewer";
        /// <summary>
        /// WinDesignerClass class
        /// </summary>
        public const string WinDesignerClass = "GrapeCity.ActiveReports.Design.Designer";
        /// <summary>
        /// WebViewerControlClass class
        /// </summary>
        public const string WebViewerControlClass = "GrapeCity.ActiveReports.Web.WebViewer";
        /// <summary>
        /// WebViewerClass class
        /// </summary>
        public const string WebViewerClass = "GrapeCity.ActiveReports.Aspnet.WebViewer";
        /// <summary>
        /// WebDesignerClass class
        /// </summary>
        public const string WebDesignerClass = "GrapeCity.ActiveReports.Aspnet.WebDesigner";
        /// <summary>
        /// WpfViewerClass class
        /// </summary>
        public const string WpfViewerClass = "GrapeCity.ActiveReports.Viewer.Wpf.Viewer";
        /// <summary>
        /// TiffExportClass class
        /// </summary>
        public const string TiffExportClass = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";
        /// <summary>
        /// ExcelExportClass class
        /// </summary>
        public const string ExcelExportClass = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";
        /// <summary>
        /// WordExportClass class
        /// </summary>
        public const string WordExportClass = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";
        /// <summary>
        /// HtmlExportClass class
        /// </summary>
        public const string HtmlExportClass = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";
        /// <summary>
        /// XMLExportClass class
        /// </summary>
        public const string XmlExportClass = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";
        /// <summary>
        /// PdfExportClass class
        /// </summary>
        public const string PdfExportClass = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";
        /// <summary>
        /// ExcelTDClass class
        /// </summary>
        public const string ExcelTDClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelTransformationDevice";
        /// <summary>
        /// ExcelREClass class
        /// </summary>
        public const string ExcelREClass = "GrapeCity.ActiveReports.Export.Excel.Page.ExcelRenderingExtension";
        /// <summary>
        /// WordREClass class
        /// </summary>
        public const string WordREClass = "GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension";
        /// <summary>
        /// HtmlREClass class
        /// </summary>
        public const string HtmlREClass = "GrapeCity.ActiveReports.Export.Html.Page.HtmlRenderingExtension";
        /// <summary>
        /// XmlREClass class
        /// </summary>
        public const string XmlREClass = "GrapeCity.ActiveReports.Export.Xml.Page.XmlRenderingExtension";
        /// <summary>
        /// CsvREClass class
        /// </summary>
        public const string CsvREClass = "GrapeCity.ActiveReports.Export.Text.Page.CsvRenderingExtension";
        /// <summary>
        /// JsonREClass class
        /// </summary>
        public const string JsonREClass = "GrapeCity.ActiveReports.Export.Text.Page.JsonRenderingExtension";
        /// <summary>
        /// TxtREClass class
        /// </summary>
        public const string TxtREClass = "GrapeCity.ActiveReports.Export.Text.Page.TxtRenderingExtension";

        /// <summary>
        /// PdfREClass class
        /// </summary>
        public const string PdfREClass = "GrapeCity.ActiveReports.Export.Pdf.Page.PdfRenderingExtension";
        /// <summary>
        /// ImageREClass class
        /// </summary>
        public const string ImageREClass = "GrapeCity.ActiveReports.Export.Image.Page.ImageRenderingExtension";

        /// <summary>
        /// RDF ReClass
        /// </summary>
        public const string RdfREClass = "GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension";

        /// <summary>
        /// Product public key
        /// </summary>
        public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";


        /// <summary>
        /// Creates product full assembly name
        /// </summary>
        /// <param name="name">Assembly name</param>
        /// <returns>Product full assembly name</returns>
        public static string GetAssemblyInfo(string name)
        {
            // Builds the same "<name>, PublicKey=<key>" form as the literal *AssemblyInfo
            // constants. For example, passing WpfViewerAssemblyName gives exactly
            // WpfViewerAssemblyInfo. No version or culture is included.
            return name + ", PublicKey="+
PublicKey + "";
        }

        /// <summary>
        /// Create assembly full name
        /// </summary>
        /// <param name="name">Assembly name</param>
        /// <returns>Product version assembly full name</returns>
        public static string GetAssemblyFullName(string name)
        {
            // The version and token are hard-coded here and not taken from PublicKeyToken. For
            // example, passing CoreAssemblyName returns exactly the CoreAssembly constant.
            return name + ", Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        }

        /// <summary>
        /// Create assembly full name
        /// </summary>
        /// <param name="name">Assembly name</param>
        /// <param name="version">Version</param>
        /// <returns>Assembly full name</returns>
        public static string GetAssemblyFullName(string name, string version)
        {
            return name + ", Version=" + version + ", Culture=neutral, PublicKeyToken=" +
PublicKeyToken + "";
        }
    }
}
