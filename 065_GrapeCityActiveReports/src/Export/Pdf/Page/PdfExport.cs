/*
 * Exports a page report to a PDF stream by pairing a PdfGenerator with a DocumentRenderer and
 * handing the renderer settings derived from PdfSettings. The constructor looks for a loaded
 * export assembly whose public key matches a fixed value and takes a localized title for an
 * evaluation watermark from it. At export time that watermark is added only when the report's
 * license level is not Professional and the settings use one of the features the settings IsPro
 * check flags. Those features are signing, versions above PDF 1.5, non-default viewer preferences,
 * metadata and attachments.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using GrapeCity.ActiveReports.Core.Export.Pdf.Page.Generation;
using GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Export.Pdf.Settings;

namespace GrapeCity.ActiveReports.Export.Pdf.Page
{
	/// <summary> Provides functionality to export PageReport. </summary>
	public sealed class PdfExport
	{
		/// <summary> Settings for PdfExport constructor </summary>
		public struct ExportSettings
		{
			/// <summary> Converts images </summary>
			public IImageConverterService ConverterService;

			/// <summary> Line breaking algorithm </summary>
			public LineBreakingAlgorithm LineBreaking;
		}

		/// <summary>
		/// Falls back to RenderersFactory.Instance when the constructor receives null.
		/// </summary>
		private readonly IRenderersFactory _renderers;
		private readonly IFontsFactory _fonts;
		private readonly IImageConverterService _converterService;
		private readonly LineBreakingAlgorithm _lineBreaking;

		/// <summary>
		/// Compared with each loaded assembly's public key written as uppercase hexadecimal, two
		/// digits per byte.
		/// </summary>
		const string ArPublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
		/// <summary>
		/// Default watermark text, replaced in the constructor when a localized resource string is
		/// found.
		/// </summary>
		private string _evalWaterMarkTitle =
		"PDF/A and PDF/UA conformance, PDF digital signature\n and related APIs are only applicable with\n Professional Edition of ActiveReports Developer.";

		/// <summary> Current instance constructor. </summary>
		public PdfExport(IFontsFactory fonts, IRenderersFactory renderers, ExportSettings settings)
		{
			_fonts = fonts;
			_renderers = renderers ?? RenderersFactory.Instance;
			_converterService = settings.ConverterService;
			_lineBreaking = settings.LineBreaking;

			// Runs once per instance, so the title follows the culture current at construction,
			// not at export.
			UpdateEvalWaterMarkTitle();
		}

		/// <summary> Exports the report. </summary>
		public void Export(IReport report, Stream outStream, PdfSettings settings = null) => Export(report, outStream, null, settings, CancellationToken.None);

		/// <summary> Exports the report. </summary>
		public void Export(IReport report, Stream outStream, PdfSettings settings = null, CancellationToken cancel = default(CancellationToken)) => Export(report, outStream, null, settings, cancel);

		/// <summary> Exports the report and provides progress information. </summary>
		public void Export(IReport report, Stream outStream, IProgress<ProgressInfo> progress, PdfSettings settings = null, CancellationToken cancel = default(CancellationToken))
		{
			if (report == null) throw new ArgumentNullException(nameof(report));
			if (outStream == null) throw new ArgumentNullException(nameof(outStream));

			// Null settings are replaced with a fresh PdfSettings.
			var s = settings ?? new PdfSettings();
			// A report below Professional that is exported with a signing certificate gets a 45
			// degree watermark with this title. A Professional report gets none, whatever the
			// settings.
			var wm = !IsPro(report) && IsPro(s)
				? GetProWatermark(_evalWaterMarkTitle)
				: null;
			// The generator receives both the evaluation watermark, which may be null, and the
			// user's own watermark; the using block disposes it once rendering returns or throws.
			using (var builder = new PdfGenerator(outStream, _renderers, s, _fonts, wm, s.Watermark, _converterService, _lineBreaking))
			{
				var rendering = new DocumentRenderer(report, builder, cancel, s.ForceLayoutInBackground);

				// Print-on-open forces the Print target. Delayed content is turned off when
				// large-document optimization is on or a signing certificate is set.
				var rs = new PageGeneratorSettings
				{
					TargetDeviceKind =  s.RenderingInfo.PrintOnOpen ? TargetDeviceKind.Print : s.Target,
					IncludePageMargins = true,
					PageSettings = s.PageSettings,
					EvalPosition = report.EvaluationPosition,
					ProfessionalEdition = s.ProfessionalEdition,
					IsDelayedContentSupported = !s.RenderingInfo.OptimizeLargeDocument && s.SigningInfo.Certificate == null,
					InteractivitySupport = InteractivityType.BuiltinHyperlinks,
					Watermark = s.Watermark
				};

				rendering.Render(rs, progress);
			}
		}

		private void UpdateEvalWaterMarkTitle()
		{
			// Only assemblies whose public key matches ArPublicKey are considered.
			var referenced = AppDomain.CurrentDomain.GetAssemblies().Where(x =>
					string.Join("", x.GetName().GetPublicKey().Select(b => $"{b:X2}")) == ArPublicKey)
				.ToArray();

			// The first dotted segment of the executing assembly's name is the prefix: for
			// Brand.Export.Pdf it is Brand, and the lookup wants Brand followed by the fixed
			// export suffix.
			var currentBrand = Assembly.GetExecutingAssembly().GetName().Name.Split('.').First();
			var asm = referenced.FirstOrDefault(x => x.GetName().Name == currentBrand + ".ActiveReports.Export.Pdf");
			if (asm != null)
			{
				var culture = System.Globalization.CultureInfo.CurrentCulture;

				var resName = "GrapeCity.ActiveReports.Export.Pdf.Resources";
				var allResources = asm.GetManifestResourceNames().Where(s => s.Contains(".resources")).ToArray();
				// Both names are wrapped in dots to match whole segments of manifest resource
				// names. For de-DE the parent gives .de. and the full name gives .de-DE., and the
				// parent is tried first.
				var twoLetterName = "." + culture.Parent.Name + ".";
				var fullName = "." + culture.Name + ".";

				// Substring drops the trailing dot, so a match on .de. appends .de to the base
				// name; with no match the neutral base name is kept.
				if (allResources.Any(s => s.Contains(twoLetterName)))
					resName += twoLetterName.Substring(0, twoLetterName.Length - 1);
				else if (allResources.Any(s => s.Contains(fullName)))
					resName += fullName.Substring(0, fullName.Length - 1);

				var rm = new ResourceManager(resName, asm);
				var title = rm.GetString("PdfProEvaluation", culture);
				// A null or empty string keeps the default title.
				if (!string.IsNullOrEmpty(title))
					_evalWaterMarkTitle = title;
			}
		}

		private static bool IsPro(IReport report) => report.LicenseLevel == LicenseLevel.Professional;

		// some settings will change the structure of document so it can't be trial
		private static bool IsPro(PdfSettings pdfSettings)
		{
			// Any single one of these features makes the settings count as needing Professional.
			if (pdfSettings.SigningInfo.Certificate != null)
				return true;
			if (pdfSettings.RenderingInfo.Version > GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion.Pdf15)
				return true;
			if (!IsDefault(pdfSettings.ViewerPreferences, pdfSettings.RenderingInfo.Version))
				return true;
			if (pdfSettings.AdditionalMetadata.Any())
				return true;
			if (pdfSettings.Attachments.Any())
				return true;
			return false;
		}

		/// <summary>
		/// PDF 1.2 to 1.5 and PDF/A-1a and 1b count any preferences as default, and PDF 1.6 checks
		/// only page scaling. Every other version also needs undefined duplex, no paper source by
		/// page size, no print range and exactly one copy.
		/// </summary>
		private static bool IsDefault(ViewerPreferences viewerPreferences, GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion version)
		{
			switch (version)
			{
				case GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion.Pdf12:
				case GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion.Pdf13:
				case GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion.Pdf14:
				case GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion.Pdf15:
				case GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion.PdfA1b:
				case GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion.PdfA1a:
					return true;
				case GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion.Pdf16:
					return viewerPreferences.PageScaling == PageScaling.Default;
				default:
					// Setting NumberOfCopies to 2 under a version in this branch makes the
					// preferences non-default.
					return viewerPreferences.PageScaling == PageScaling.Default
						&& viewerPreferences.DuplexMode == DuplexMode.Undefined
						&& !viewerPreferences.PaperSourceByPageSize
						&& string.IsNullOrEmpty(viewerPreferences.PrintPageRange)
						&& viewerPreferences.NumberOfCopies == 1;
			}
		}

		/// <summary>
		/// Drawn at 45 degrees; the other WatermarkSettings members keep their defaults.
		/// </summary>
		private static WatermarkSettings GetProWatermark(string title) => new WatermarkSettings
		{
			Angle = 45,
			Title = title
		};
	}
}
