/*
 * String constants naming assemblies, namespaces and types of the product and two outside
 * libraries, in three forms: simple names, full display names with version, culture and public key
 * token, and names followed by the full public key. Every literal is written out in full rather
 * than built from another constant. The token, key and version repeated across the constants and
 * the three helper methods therefore have to be changed together. The helpers append the same
 * suffixes to any simple name passed in.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal static class AssemblyNames2
	{
		/// <summary>
		/// The token that ends every full display name below except DocumentFormatOpenXml;
		/// GetAssemblyFullName appends the same literal.
		/// </summary>
		public const string PublicKeyToken = "cc4967777c49a3ff";

		/// <summary>
		/// Blend appears only by simple name, and its token is kept apart from the product token in
		/// BlendAssemblyPublicToken.
		/// </summary>
		public const string BlendAssemblyName = "Blend";

		public const string BlendAssemblyPublicToken = "31bf3856ad364e35";

		/// <summary>
		/// A complete display name of the OpenXml library, with a version and token of its own
		/// rather than the product's; loading by this exact string asks for exactly that version.
		/// </summary>
		public const string DocumentFormatOpenXml = "DocumentFormat.OpenXml, Version=3.0.1.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17";

		/// <summary>
		/// This Name, PublicKey=... form carries the full public key rather than its token, which
		/// is the form InternalsVisibleToAttribute accepts for a strong-named friend assembly.
		/// GetAssemblyInfo builds the same string from a simple name.
		/// </summary>
		public const string ViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Win, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

		public const string DesignAssemblyInfo = "SOLDENIX.ActiveReports.Design.Win, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

		public const string WpfViewerAssemblyInfo = "SOLDENIX.ActiveReports.Viewer.Wpf, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

		public const string PdfAssemblyInfo = "SOLDENIX.ActiveReports.Export.Pdf, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

		public const string VSPackageAssemblyInfo = "SOLDENIX.ActiveReports.VisualStudio, PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

		/// <summary>
		/// Full display names of product assemblies. Each one equals GetAssemblyFullName applied to
		/// the matching simple name below, for example CoreAssembly and CoreAssemblyName.
		/// </summary>
		public const string CoreAssembly = "SOLDENIX.ActiveReports, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		public const string WinCoreAssembly = "SOLDENIX.ActiveReports.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		public const string WinPdfAssembly = "SOLDENIX.ActiveReports.Export.Pdf.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		public const string WinImageAssembly = "SOLDENIX.ActiveReports.Export.Image.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		public const string ViewerAssembly = "SOLDENIX.ActiveReports.Viewer.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		public const string DesignAssembly = "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		/// <summary>
		/// Matches CodeDomAssemblyName below, while CodeDomNs holds a namespace with a different
		/// root for the same area.
		/// </summary>
		public const string CodeDomAssembly = "SOLDENIX.ActiveReports.Serializer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		public const string InteropAssembly = "SOLDENIX.ActiveReports.Interop, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		/// <summary>
		/// The leading segment of the simple assembly names; the executable names, namespaces and
		/// type names below don't start with it.
		/// </summary>
		public const string prefix = "SOLDENIX";

		/// <summary>
		/// Simple names with no version or key. They can be passed to GetAssemblyFullName or
		/// GetAssemblyInfo, or compared with an assembly's simple name.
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

		/// <summary>
		/// CsvAssemblyName, JsonAssemblyName and TxtAssemblyName hold the same value as
		/// XmlAssemblyName, so all four name one assembly.
		/// </summary>
		public const string CsvAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";

		public const string JsonAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";

		public const string TxtAssemblyName = "SOLDENIX.ActiveReports.Export.Xml";

		public const string PdfAssemblyName = "SOLDENIX.ActiveReports.Export.Pdf";

		public const string ImageAssemblyName = "SOLDENIX.ActiveReports.Export.Image";

		public const string RdfAssemblyName = "SOLDENIX.ActiveReports.Export.Rdf";

		public const string VQDAssemblyName = "SOLDENIX.ActiveReports.QueryDesigner";

		/// <summary>
		/// The Core names share the same prefix-and-dotted-path pattern, so GetAssemblyFullName on
		/// any of them yields a full name with the product version and token.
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
		/// Executable display names. Their simple part lacks the prefix, yet version, culture and
		/// token are the product's. GetAssemblyFullName applied to the text before the first comma
		/// reproduces each one.
		/// </summary>
		public const string WpfViewerExeAssemblyName = "ActiveReports.WpfViewer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		public const string ViewerExeAssemblyName = "ActiveReports.Viewer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		public const string DesignerExeAssemblyName = "ActiveReports.DesignerClassic, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		public const string AdvancedDesignerExeAssemblyName = "ActiveReports.Designer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";

		/// <summary>
		/// Namespace names, not assembly names; their root differs from the assembly prefix, so a
		/// namespace here can't be derived from an assembly name.
		/// </summary>
		public const string CodeDomNs = "GrapeCity.ActiveReports.Serializer";

		public const string DdrToolsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools";

		public const string DdrColorEditorsNs = "GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor";

		public const string ArDesignersNs = "GrapeCity.ActiveReports.Design.ArDesigner.Designers";

		public const string ArTypeEditorsNs = "GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors";

		public const string ArReportDesignerNs = "GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner";

		public const string SectionControlsNs = "GrapeCity.ActiveReports.SectionReportModel";

		/// <summary>
		/// Namespace-qualified type names with no assembly part. Type.GetType resolves such a name
		/// only in the calling assembly or the core library, so a type elsewhere needs the name
		/// joined with a display name as "TypeName, AssemblyDisplayName".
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
		/// Section-report export classes; XmlExportClass names a type called TextExport, so the
		/// constant's name and the type's name differ.
		/// </summary>
		public const string TiffExportClass = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";

		public const string ExcelExportClass = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";

		public const string WordExportClass = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";

		public const string HtmlExportClass = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";

		public const string XmlExportClass = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";

		public const string PdfExportClass = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";

		/// <summary>
		/// Page-report rendering extensions plus the Excel transformation device; the Csv, Json and
		/// Txt classes sit under a Text.Page namespace, while Xml sits under Xml.Page.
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
		/// The full public key in hex. The same literal is repeated inside each AssemblyInfo
		/// constant and in GetAssemblyInfo rather than referenced from here, so all copies must
		/// match.
		/// </summary>
		public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";

		/// <summary>
		/// Appends the full public key to any simple name, so GetAssemblyInfo(DesignAssemblyName)
		/// equals DesignAssemblyInfo. A null name concatenates as empty, leaving a string that
		/// starts with the comma.
		/// </summary>
		public static string GetAssemblyInfo(string assemblyName)
		{
			return assemblyName + ", PublicKey=0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
		}

		/// <summary>
		/// Appends the fixed version, neutral culture and product token, so
		/// GetAssemblyFullName(ViewerAssemblyName) equals ViewerAssembly. The name is not checked,
		/// so a name that already carries a version gets a second one.
		/// </summary>
		public static string GetAssemblyFullName(string assemblyName)
		{
			return assemblyName + ", Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
		}

		public static string GetAssemblyFullName(string assemblyName, string assemblyVersion)
		{
			return assemblyName + ", Version=" + assemblyVersion + ", Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
		}
	}
}
