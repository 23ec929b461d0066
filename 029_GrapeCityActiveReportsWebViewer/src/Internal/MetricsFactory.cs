using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.SpreadBuilder;
using IImageConverterService = GrapeCity.ActiveReports.Rendering.Image.IImageConverterService;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	using ViewerType = GrapeCity.ActiveReports.Web.Viewer.Services.ViewerType;

	/// <summary>
	/// The viewer's factory of rendering services: the rendering service over the page and section report renderers, and
	/// the text metrics, renderers, image converter and Excel exports that the page report's exports take (written from
	/// its callers, declared nowhere in the tree; built as the page HTML and Excel rendering extensions build them).
	/// </summary>
	internal static class MetricsFactory
	{
		private static readonly string[] PageReportExports =
			{ "Pdf", "Doc", "Docx", "Mht", "Xls", "Xlsx", "Csv", "Json", "Xml", "Tiff", "TextPrint", "XlsxData", "CsvData" };

		public static ViewerDocumentService GetRenderingService(ReportHooks pageReports, RenderContext sectionReports)
		{
			return new ViewerDocumentService(pageReports, sectionReports);
		}

		public static IImageConverterService GetImageConverter()
		{
			return ImageConverterService.InstanceExport;
		}

		/// <summary>
		/// Encrypts a rendered .docx in place with the security settings' password, as the page Word export does.
		/// </summary>
		public static void EncryptDocx(System.IO.Stream stream, GrapeCity.ActiveReports.Export.Word.WordSecurity security)
		{
			GrapeCity.ActiveReports.Export.Word.Page.WordRenderingExtension.Encrypt(stream, security);
		}

		/// <summary>
		/// The custom context of a page report's expressions: its custom code ("Code"), built as PageDocument builds it;
		/// the holder's DisposeDomain releases the assembly loader the code is compiled with.
		/// </summary>
		public static CustomContextHolder GetRdlCustomContext(GrapeCity.ActiveReports.Configuration.IConfigurationManager config)
		{
			var loader = new GrapeCity.ActiveReports.Core.Scripting.AssemblyLoader();
			var context = new System.Collections.Generic.Dictionary<string, System.Func<CustomContextArgs, object>>
			{
				{ "Code", args => GrapeCity.ActiveReports.Core.Scripting.ReportCustomCodeBuilder.Build(args.Report, null, loader, () => args.Parameters) }
			};
			return new CustomContextHolder(context, loader.Dispose);
		}

		public static ITextMetricsProvider GetTextMetricsProvider(IFontsFactory fonts, LineBreakingAlgorithm lineBreaking)
		{
			return new TextMetricsProvider(fonts, new TextMetricsProvider.TextSettings { LineBreaking = lineBreaking });
		}

		/// <summary>The renderers of the report items (interactive or not: the same renderers draw both).</summary>
		public static IRenderersFactory GetRenderersFactory(IFontsFactory fonts, LineBreakingAlgorithm lineBreaking, bool interactive)
		{
			return new DocRenderersFactory(fonts);
		}

		public static ExcelExport GetExcelExport(IFontsFactory fonts, LineBreakingAlgorithm lineBreaking)
		{
			return new ExcelExport(GetTextMetricsProvider(fonts, lineBreaking), GetRenderersFactory(fonts, lineBreaking, false), EncryptedOpenXmlTools.Export);
		}

		public static DataExcelExport GetDataExcelExport(IFontsFactory fonts, LineBreakingAlgorithm lineBreaking)
		{
			return new DataExcelExport(GetTextMetricsProvider(fonts, lineBreaking), GetRenderersFactory(fonts, lineBreaking, false), EncryptedOpenXmlTools.Export);
		}

		/// <summary>The exports ReportService.Export writes for a page report (the same for both viewer types).</summary>
		public static string[] GetAvailableExports(ViewerType viewerType)
		{
			return PageReportExports;
		}
	}
}
