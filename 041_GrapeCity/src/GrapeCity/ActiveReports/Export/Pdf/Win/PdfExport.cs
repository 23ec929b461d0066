/*
 * Turns a paged section document into PDF bytes. Export first renders every page into an in-memory
 * buffer through ExportImpl, which sets up a PdfRender engine, registers the document's fonts, and
 * feeds each page's canvas items through RenderCanvasItems. RenderCanvasItems is a state machine:
 * style items update a shared ExportContext, and drawing items read that context to paint lines,
 * shapes, images, text and links onto a PsPage. After rendering, the buffer is signed,
 * post-processed by GcPdfDocument for metadata, compression, encryption and attachments, or copied
 * to the caller's stream unchanged. The licence flags read in the constructor decide whether
 * evaluation text, a watermark and IVS stripping are applied.
 */
namespace GrapeCity.ActiveReports.Export.Pdf.Win
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Configuration;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using CalroRenamics.ActiveReports.Export.InternalC;
	using CalroRenamics.JaldaFen.PdfEngine;
	using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using GrapeCity.ActiveReports.Document;
	using GrapeCity.ActiveReports.Document.Section;
	using GrapeCity.ActiveReports.Document.Section.Document.Filters;
	using GrapeCity.ActiveReports.Export.Pdf.AR;
	using GrapeCity.ActiveReports.Export.Pdf.AR.Implementation;
	using GrapeCity.ActiveReports.Export.Pdf.AR.PDFRender;
	using GrapeCity.ActiveReports.Export.Pdf.Section.Internal;
	using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;
	using GrapeCity.ActiveReports.Export.Pdf.Settings;
	using GrapeCity.ActiveReports.Export.Pdf.Win.AR;
	using GrapeCity.ActiveReports.Export.Pdf.Win.AR.Config;
	using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
	using GrapeCity.ActiveReports.Export.Pdf.Win.Signing;
	using GrapeCity.ActiveReports.Export.Pdf.Win.Tools;
	using GrapeCity.ActiveReports.Export.Pdf.Section;
	using GrapeCity.ActiveReports.Rdl.Tools;
	using GrapeCity.Documents.Imaging;
	using GrapeCity.Documents.Pdf;
	using GrapeCity.Documents.Pdf.Security;
	using GrapeCity.Documents.Svg;
	using BorderLineStyle = GrapeCity.ActiveReports.BorderLineStyle;
	using FontInfo = GrapeCity.ActiveReports.Drawing.FontInfo;
	using Page = GrapeCity.ActiveReports.Document.Section.Page;
	using PdfVersion = GrapeCity.ActiveReports.Export.Pdf.Section.PdfVersion;
	using TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify;
	using WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode;

	/// <summary>
	/// The main class of the PDF exporting.
	/// </summary>
	/// <example>
	/// This is a code example. A brief description of this code follows:
	/// <code source="Source/Examples/UICS/WindowsForm/PdfProSample/Rdf_FirstSample.cs">
	/// private void button1_Click(object sender, System.EventArgs e)
	///  { 
	///
	///      activeReport.LoadLayout(fileDlg.FileName);
	///      activeReport.Document.Print(false, false);
	///
	///      PdfExport pdfExport = new PdfExport();
	///      pdfExport.Export(activeReport.Document, @"D:\Export1.pdf");
	///      
	///  }
	/// </code>
	/// </example>
	/// <seealso cref="PdfExportInfo"></seealso>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed partial class PdfExport : IGdiPdfExportService
	{
		/// <summary>
		/// URI prefix that marks an internal table-of-contents link. GetPageIndex tests for it
		/// case-insensitively and strips its six characters to get the bookmark label.
		/// </summary>
		private const string TocScheme = "toc://";

		/// <summary>
		/// Passed to the GcPdfDocument constructor in AddMeta and to GcBitmap.ApplyLicenseKey when
		/// an SVG item is rasterized.
		/// </summary>
		private const string LicenceKey = "<license-key>";

		/// <summary>
		/// Set once by SetLicenceInfo. It controls the watermark decision in Export, the font
		/// factory choice, the engine's pro mode, and whether DrawPDFText strips IVS characters.
		/// </summary>
		private bool _isProFeaturePermitted;

		/// <summary>
		/// Static, so one lock is shared by every PdfExport instance and by the static
		/// RenderCanvasItems overloads. Image drawing from concurrent exports therefore runs one
		/// item at a time.
		/// </summary>
		private static readonly object __gdiStockObjectsMonitor = new object();

	    /// <summary>
	    /// Indexed by the integer value of a BorderLineStyle in DrawPDFBorder to choose the dash
	    /// pattern of a border side. The plain, thick and extra-thick groups repeat the same
	    /// pattern sequence.
	    /// </summary>
	    private static readonly DashStyle[] __dashMap =
	        {
	            DashStyle.Solid, DashStyle.Solid, DashStyle.Dash, DashStyle.Dot, DashStyle.DashDot, DashStyle.DashDotDot,
                DashStyle.Solid, DashStyle.Solid, DashStyle.Dash, DashStyle.Dot, DashStyle.DashDot, DashStyle.DashDotDot,
                DashStyle.Solid, DashStyle.Solid, DashStyle.Solid,
	        };

		/// <summary>
		/// Default line widths per border style, used only when a border side arrives with a
		/// thickness of zero or less. The thick values are exactly twice the plain ones
		/// (0.013888889 = 2 × 0.0069444445), and the extra-thick solid value is three times the
		/// plain one.
		/// </summary>
		const float BTNONE           = 0.0f;
		const float BTSOLID          = 0.0069444445f;
		const float BTDASH           = 0.0069444445f;
		const float BTDOT            = 0.0069444445f;
		const float BTDASHDOT        = 0.0069444445f;
		const float BTDASHDOTDOT     = 0.0069444445f;
		const float BTDOUBLE         = 0.0069444445f;
		const float BTTHICKSOLID     = 0.013888889f;
		const float BTTHICKDASH      = 0.013888889f;
		const float BTTHICKDOT       = 0.013888889f;
		const float BTTHICKDASHDOT   = 0.013888889f;
		const float BTTHICKDASHDOTDOT = 0.013888889f;
		const float BTTHICKDOUBLE    = 0.013888889f;
		const float BTEXTRATHICKSOLID = 0.020833334f;
		/// <summary>
		/// Lookup in BorderLineStyle order, read by DrawPDFBorder both for the thickness fallback
		/// and for the outward offset of double-line and shadow edges.
		/// </summary>
		private static readonly float[] __thicknessMap =
			{
				BTNONE, BTSOLID, BTDASH, BTDOT, BTDASHDOT, BTDASHDOTDOT,
				BTDOUBLE, BTTHICKSOLID, BTTHICKDASH, BTTHICKDOT, BTTHICKDASHDOT, BTTHICKDASHDOTDOT,
				BTTHICKDOUBLE, BTEXTRATHICKSOLID
			};

		static PdfExport()
		{
			// Reads the assembly-qualified name of the text layout service type and discards it.
			// This makes the runtime resolve that type's assembly the first time PdfExport is
			// touched.
			_ = typeof(Core.Document.Drawing.Gdi.GdiTextLayoutService).AssemblyQualifiedName;
		}

		/// <summary>
		/// Creates PdfExport instance.
		/// </summary>
		public PdfExport()
		{
			// Licence flags must be known before any export, because Export and ExportImpl read
			// them on every call.
			SetLicenceInfo();
		}

        /// <summary>
        /// Starts as true and is overwritten by SetLicenceInfo. When true, every exported page gets
        /// the evaluation message drawn over its content.
        /// </summary>
        private bool _isTrial = true;

		private void SetLicenceInfo()
		{
			// A separate section-level exporter is created only to read its licence state. The two
			// booleans are copied into this instance and the helper object is not kept.
			var exportLicence = new Section.PdfExport();
			_isProFeaturePermitted = exportLicence.IsProFeaturePermitted;
			_isTrial = exportLicence.IsTrialLicense;
		}

		#region IGdiPdfExportService implementation
		/// <summary>
		/// Exports section document to PDF file.
		/// </summary>
		/// <param name="document">The document to export.</param>
		/// <param name="exportSettings">Settings of rendering.</param>
		/// <param name="stream">The stream for exporting the document into.</param>
		/// <exclude/>
        public void Export(SectionDocument document, RenderingSettings exportSettings, Stream stream)
        {
			IPdfDocumentOptions options;

			// Rendering always goes to this intermediate buffer first. Signing and GcPdfDocument
			// post-processing both need to re-read a complete PDF before writing to the caller's
			// stream.
			var tempStream = new MemoryTributary();

			// A watermark is needed only when a pro-only feature is requested without pro
			// permission. Pro-only features here are PDF/A or PDF/UA output, non-default print
			// presets, a signing certificate, extra XMP metadata, or attachments. For example,
			// asking for PdfA2b with no pro licence sets this to true.
			bool withWatermark = (IsPdfA(exportSettings.Version) || IsPdfUA(exportSettings.Version) || !exportSettings.PrintPresets.IsDefault(exportSettings.Version) ||
								  exportSettings.Signature.Certificate != null || HasAddMetadata(exportSettings.Options) ||
								  HasAttachments(exportSettings.Options)) && !_isProFeaturePermitted;

			// Title and font are always overwritten on the caller's settings object, so any
			// watermark drawn by AddWatermark shows the evaluation text in the evaluation font at
			// size 20.
			exportSettings.WatermarkSettings.Title = Resources.PdfProEvaluation;
			exportSettings.WatermarkSettings.Font = new FontInfo(Resources.EvalMessageFontFamily, 20);

			// Renders using exportSettings.PageRange. options stays null when the document has no
			// pages, because ExportImpl returns early in that case.
			ExportImpl(document, exportSettings, tempStream, exportSettings.PageRange, withWatermark, out options);

			// Null unless Security.Encrypt is set. Both branches below treat null as "no
			// encryption".
			var standardSecurityHandler = CreateEncryptHandler(exportSettings.Security);

			// ExportImpl leaves the buffer positioned at its end, so it is rewound before being
			// read back.
			tempStream.Position = 0;
			// Signing takes priority: when a certificate is present, the signer also receives the
			// metadata options and the security handler, and AddMeta is not called.
			if (exportSettings.Signature.Certificate != null)
			{
				exportSettings.Signature.SignDigitally(tempStream, stream, options, exportSettings.Version, standardSecurityHandler);
			}
			else
			{
				// Post-processing runs whenever rendering produced options or encryption is
				// requested. Only an empty document with no encryption reaches the plain copy.
				if (options != null || standardSecurityHandler != null)
				{
					AddMeta(tempStream, exportSettings, stream, options, standardSecurityHandler);
				}
				else
				{
					StreamHelper.Copy(tempStream, stream);
				}
			}
		}

		/// <summary>
		/// Builds an AES encryption handler from the user's PdfSecurity, or returns null when
		/// securityInfo is null or Encrypt is false. Example: Permissions = AllowCopy |
		/// AllowFormFilling gives printing allowed, editing FillInExistingFormFields, CopyContent
		/// true and CopyContentAccessibility false.
		/// </summary>
		internal static StandardSecurityHandlerRev6 CreateEncryptHandler(PdfSecurity securityInfo)
		{
			PrintingPermissions GetPrintingPermissions(PdfPermissions permissions)
			{
				// Printing is an opt-out: it is allowed unless the DisablePrint bit is set.
				return (permissions & PdfPermissions.DisablePrint) == 0
					? PrintingPermissions.Print
					: PrintingPermissions.NotAllowed;
			}

			EditingPermissions GetEditingPermissions(PdfPermissions permissions)
			{
				// Editing rights are opt-in: each Allow* bit adds one EditingPermissions flag, and
				// with none set the result stays NotAllowed.
				var result = EditingPermissions.NotAllowed;

				if ((permissions & PdfPermissions.AllowFullEditing) != 0)
				{
					result |= EditingPermissions.AllFieldChangesAndDocumentAssembly;
				}

				if ((permissions & PdfPermissions.AllowEditAnnotations) != 0)
				{
					result |= EditingPermissions.AllAnnotationAndFormFieldChanges;
				}

				if ((permissions & PdfPermissions.AllowFormFilling) != 0)
				{
					result |= EditingPermissions.FillInExistingFormFields;
				}

				if ((permissions & PdfPermissions.AllowModifyControls) != 0)
				{
					result |= EditingPermissions.AllPageChangesExceptPageExtraction;
				}

				return result;
			}

			if (securityInfo != null && securityInfo.Encrypt)
			{
				// Encrypt is known to be true here, so metadata, streams and strings are all
				// encrypted. The algorithm is fixed, and the two passwords are passed through as
				// given.
				var standardSecurityHandler = new StandardSecurityHandlerRev6
				{
					EncryptMetadata = securityInfo.Encrypt,
					EncryptStreams = securityInfo.Encrypt,
					EncryptStrings = securityInfo.Encrypt,
					EncryptionAlgorithm = EncryptionAlgorithm.AESv2x128Bit,
					OwnerPassword = securityInfo.OwnerPassword,
					UserPassword = securityInfo.UserPassword,
					PrintingPermissions = GetPrintingPermissions(securityInfo.Permissions),
					EditingPermissions = GetEditingPermissions(securityInfo.Permissions),
					CopyContent = (securityInfo.Permissions & PdfPermissions.AllowCopy) != 0,
					CopyContentAccessibility = (securityInfo.Permissions & PdfPermissions.AllowContentExtraction) != 0
				};

				return standardSecurityHandler;
			}

			return null;
		}

		internal static Metadata CreateMetadata(IPdfDocumentOptions options, PdfVersion version)
		{
			// PDF/UA needs a title, so an empty Title falls back to Producer, and if Producer is
			// empty too, to the resource product name. Other versions keep Title as is, even when
			// empty. The single CreationDate fills the create, modify and metadata dates.
			var metadata = new Metadata
			{
				Title = (string.IsNullOrEmpty(options.Title) && version == PdfVersion.PdfUA)
					? (string.IsNullOrEmpty(options.Producer) ? Resources.ProductName : options.Producer)
					: options.Title,
				Producer = options.Producer,
				CreateDate = options.CreationDate,
				ModifyDate = options.CreationDate,
				MetadataDate = options.CreationDate,
				Description = options.Subject,
				CreatorTool = options.Producer,
			};
			// Author is added as the only creator entry. Keywords are split into separate entries
			// by ParseKeywords.
			metadata.Creators.Add(options.Author);
			metadata.Keywords.AddRange(MetadataKeywordsExtensions.ParseKeywords(options.Keywords));
			// PDF/UA documents get the PdfUa part number 1 and no PdfA level. All other versions
			// get the level from GetPdfWriterLevel, which is None for non-PDF/A versions.
			if (version == PdfVersion.PdfUA)
			{
				metadata.Identifier = "1";
				metadata.PdfUa = 1;
			}
			else
			{
				metadata.PdfA = GetPdfWriterLevel(version);
			}

			return metadata;
		}

		/// <summary>
		/// One-to-one mapping from the export's PDF/A versions to the library's conformance levels.
		/// </summary>
		private static PdfAConformanceLevel GetPdfWriterLevel(PdfVersion pdfVersion)
		{
			switch (pdfVersion)
			{
				case PdfVersion.PdfA1a:
					return PdfAConformanceLevel.PdfA1a;
				case PdfVersion.PdfA1b:
					return PdfAConformanceLevel.PdfA1b;
				case PdfVersion.PdfA2a:
					return PdfAConformanceLevel.PdfA2a;
				case PdfVersion.PdfA2u:
					return PdfAConformanceLevel.PdfA2u;
				case PdfVersion.PdfA2b:
					return PdfAConformanceLevel.PdfA2b;
				case PdfVersion.PdfA3a:
					return PdfAConformanceLevel.PdfA3a;
				case PdfVersion.PdfA3u:
					return PdfAConformanceLevel.PdfA3u;
				case PdfVersion.PdfA3b:
					return PdfAConformanceLevel.PdfA3b;
				// PdfUA and plain PDF versions land here, meaning no PDF/A conformance is claimed.
				default:
					return PdfAConformanceLevel.None;
			}
		}

		/// <summary>
		/// In case of presence of approriate fields inside <see cref="IPdfDocumentOptions"/> and <see cref="StandardSecurityHandlerRev6"/> - add 
		/// meta and encryption data to document stream.
		/// </summary>
		private void AddMeta(Stream input, RenderingSettings settings, Stream output, IPdfDocumentOptions options,
			StandardSecurityHandlerRev6 sh)
		{
			try
			{
				// Re-opens the rendered PDF with GcPdfDocument so that metadata, compression,
				// encryption, extra XMP and attachments can be applied in one save to the output
				// stream.
				var document = new GcPdfDocument(LicenceKey);
				document.Load(input, null);

				if (options != null)
				{
					document.Metadata = CreateMetadata(options, settings.Version);
				}

				// Keeps the library's default compression level when Compress is on, and switches
				// it off otherwise.
				document.CompressionLevel = settings.Compress ? document.CompressionLevel : CompressionLevel.NoCompression;
				if (sh != null)
				{
					document.Security.EncryptHandler = sh;
				}

				if (options.AdditionalMetadata != null)
				{
					document.SetAdditionalMetadata(options.AdditionalMetadata);
				}

				if (options.Attachments != null)
				{
					document.SetAttachments(options.Attachments);
				}

				document.Save(output);
			}
			catch (Exception exception)
			{
				// Any failure while loading, modifying or saving is wrapped, with the original
				// exception kept as the inner exception.
				throw new PdfException("Add meta data failed", exception);
			}
		}

		/// <summary>
		/// Does the actual rendering: it validates the arguments, configures a PdfRender engine
		/// from the settings, registers fonts, renders each page in the requested range, and saves
		/// the engine output to the stream. The engine's DocumentOptions are returned through
		/// options for Export's post-processing.
		/// </summary>
		private void ExportImpl(SectionDocument document, RenderingSettings exportSettings, Stream stream,
		    string pageRange, bool withWatermark, out IPdfDocumentOptions options)
        {
			// Assigned first so the out parameter is set even on the early return for an empty
			// document.
			options = null;

			if (document == null)
            {
				throw new ArgumentNullException("document");
			}

			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			// With no pages nothing is written, so the stream stays empty and options stays null.
			if (document.Pages == null || document.Pages.Count == 0)
				return;

			// The factory is chosen from application configuration. Its fallback list is rebuilt
			// below from the settings.
			FontFactory fontFactory = CreateAndInitializeFontFactory(_isProFeaturePermitted) ?? new GdiFontFactory();

			// Fallback fonts come only from the comma-separated FontFallback setting, with empty
			// segments dropped. For example, "A,,B" registers A and B.
			fontFactory.FallbackFonts.Clear();
			foreach (var fallbackfont in exportSettings.FontFallback.Split(new[] { ',' },StringSplitOptions.RemoveEmptyEntries))
				fontFactory.FallbackFonts.Add(fallbackfont);
			
			// PDF/A and PDF/UA get an empty NeverEmbedFonts list, so the user's list of fonts not
			// to embed does not apply to those versions.
			using (var engine = new PdfRender(fontFactory,_isProFeaturePermitted)
			{
				Compress = exportSettings.Compress,
				ConvertMetaToPng = exportSettings.ConvertMetaToPng,
                NeverEmbedFonts = IsPdfA(exportSettings.Version) || IsPdfUA(exportSettings.Version) ? string.Empty : exportSettings.NeverEmbedFonts
            })
			{
				// Maps the requested version to the engine's base file version: PDF/A-1 uses 1.4,
				// PDF/A-2, PDF/A-3 and PDF/UA use 1.7, and any other value is passed through.
				switch (exportSettings.Version)
				{
					case PdfVersion.PdfA1a:
					case PdfVersion.PdfA1b:
						engine.Version = Win.AR.PdfVersion.Pdf14;
						break;
					case PdfVersion.PdfA2a:
					case PdfVersion.PdfA2u:
					case PdfVersion.PdfA2b:
					case PdfVersion.PdfA3a:
					case PdfVersion.PdfA3u:
					case PdfVersion.PdfA3b:
					case PdfVersion.PdfUA:
						engine.Version = Win.AR.PdfVersion.Pdf17;
						break;
					default:
						engine.Version = exportSettings.Version;
						break;
				}

				// These three flags, plus StructureTreeRoot below, are what the rendering helpers
				// consult for conformance-specific behaviour.
				engine.IsPdfA1 = IsPdfA1(exportSettings.Version);
				engine.IsPdfA = IsPdfA(exportSettings.Version);
				engine.IsPdfUA = IsPdfUA(exportSettings.Version);
				engine.Resolution = exportSettings.Resolution;
				// Maps the three quality levels to fixed engine values: Low is 1, High is 100, and
				// anything else is 60.
				switch (exportSettings.ImageQuality)
				{
					case ImageQuality.Low:
						engine.ImageQuality = 1;
						break;
					case ImageQuality.High:
						engine.ImageQuality = 100;
						break;
					default:
						engine.ImageQuality = 60;
						break;
				}

				engine.ImageInterpolation = exportSettings.ImageInterpolation;
				// The one timestamp taken here later fills all three dates in CreateMetadata.
				engine.DocumentOptions.CreationDate = DateTime.Now;
				engine.DocumentOptions.Author = exportSettings.Options.Author;
				engine.DocumentOptions.CenterWindow = exportSettings.Options.CenterWindow;
				engine.DocumentOptions.Creator = exportSettings.Options.Application;
				engine.DocumentOptions.DisplayTitle = exportSettings.Options.DisplayTitle;
				engine.DocumentOptions.FitWindow = exportSettings.Options.FitWindow;
				engine.DocumentOptions.HideMenubar = exportSettings.Options.HideMenubar;
				engine.DocumentOptions.HideToolbar = exportSettings.Options.HideToolbar;
				engine.DocumentOptions.HideWindowUI = exportSettings.Options.HideWindowUI;
				engine.DocumentOptions.Keywords = exportSettings.Options.Keywords;
				engine.DocumentOptions.DisplayMode = exportSettings.Options.DisplayMode;
				// Copied field by field into a new PrintPresets, so the engine does not share the
				// settings object.
				engine.DocumentOptions.PrintPresets = new PrintPresets
				{
					PageScaling = exportSettings.PrintPresets.PageScaling,
					DuplexMode = exportSettings.PrintPresets.DuplexMode,
					PaperSourceByPageSize = exportSettings.PrintPresets.PaperSourceByPageSize,
					PrintPageRange = exportSettings.PrintPresets.PrintPageRange,
					NumberOfCopies = exportSettings.PrintPresets.NumberOfCopies,
				};
				// Both Producer and Creator come from Options.Application.
				engine.DocumentOptions.Producer =
					exportSettings.Options.Application;
				engine.DocumentOptions.Subject = exportSettings.Options.Subject;
				engine.DocumentOptions.Title = exportSettings.Options.Title;
				// Print-only output is suppressed for PDF/A and PDF/UA even when the user asks for
				// it.
				engine.DocumentOptions.OnlyForPrint = exportSettings.Options.OnlyForPrint &&
													  !(IsPdfA(exportSettings.Version) || IsPdfUA(exportSettings.Version));
				engine.DocumentOptions.AdditionalMetadata = exportSettings.Options.AdditionalMetadata;
				engine.DocumentOptions.Attachments = exportSettings.Options.Attachments;
				// Chained assignment: the result is written back to exportSettings.OptimizeMemory
				// too, which the page loop reads to decide whether to move each page to the temp
				// file. Disk caching is only used when the document itself caches to disk and the
				// output is not PDF/A or PDF/UA.
				engine.Pages.OptimizeMemory = exportSettings.OptimizeMemory = document.CacheToDisk && !IsPdfA(exportSettings.Version)
															&& !IsPdfUA(exportSettings.Version);
				engine.Pages.OptimizeMemoryLocation = exportSettings.OptimizeMemoryLocation = document.CacheToDiskLocation;
				// Engine font slots are registered at the same index as the document's font table,
				// so SelectFont items in the canvas stream can use their index directly.
				for (var i = 0; i < document.Pages.Fonts.Count; i++)
				{
					var font = document.Pages.Fonts[i].ToGdi();
					// if this is the default font then we need to determine the original name
					if (font.Name == "Microsoft Sans Serif")
					{
						// For the default face, the original requested name is used when one is
						// recorded. Otherwise it falls back to the default name.
						var fontName = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
						if (string.IsNullOrEmpty(fontName))
						{
							fontName = "Microsoft Sans Serif";
						}
						engine.Fonts.AddFont(i, fontName, font.Style, font.SizeInPoints);
					}
					else
					{
						engine.Fonts.AddFont(i, font.Name, font.Style, font.SizeInPoints);
					}

				}

				// PDF/A and PDF/UA output carries an sRGB output intent built from the ICC profile
				// embedded as a manifest resource.
				if (IsPdfA(exportSettings.Version) || IsPdfUA(exportSettings.Version))
				{
					var iccStream = Assembly.GetExecutingAssembly()
							  .GetManifestResourceStream(typeof(PdfExport), "Resources.sRGB_IEC61966-2-1_black_scaled.icc");

					// The whole profile is read into a buffer sized from the stream length and
					// stored in the output intent.
					var buffer = new byte[iccStream.Length];
					iccStream.Read(buffer, 0, (int)iccStream.Length);

					engine.OutputIntents.Add(new PDFOutputIntent("GTS_PDFA1",
						"sRGB IEC61966-2.1",
						"sRGB IEC61966-2.1",
						"http://www.color.org",
						"sRGB IEC61966-2.1", buffer));
				}

				// Handed back to Export after all document options have been set. The engine is
				// disposed later, but Export only reads this options object.
				options = engine.DocumentOptions;

				// Tagged output needs a structure tree. These are the conformance levels in the a
				// and u variants plus PDF/UA; the b variants and plain PDF get no tree.
				if (exportSettings.Version == PdfVersion.PdfA1a
					|| exportSettings.Version == PdfVersion.PdfA2a
					|| exportSettings.Version == PdfVersion.PdfA2u
					|| exportSettings.Version == PdfVersion.PdfA3a
					|| exportSettings.Version == PdfVersion.PdfA3u
					|| IsPdfUA(exportSettings.Version))
				{
					engine.CreateStructTreeRoot();
					engine.StructureTreeRoot.CreateRoleMap();
				}

				// A 1×1 bitmap supplies a GDI Graphics for text measurement. Nothing is drawn on
				// it.
				using (var tofu = new Bitmap(1, 1))
				using (var canvas = Graphics.FromImage(tofu))
				{
					// Filled by FilterByPageRange with source page number mapped to output page
					// index. It is used to retarget bookmarks and table-of-contents links to the
					// filtered page order.
					Dictionary<int, int> map = new Dictionary<int, int>(document.Pages.Count);

					IFilteredDocument filteredDocument = FilteredDocumentFactory.FilterByPageRange(
						FilteredDocumentFactory.ConvertToFilteredDocument(document), pageRange, map);

					if (filteredDocument.PagesCount > 0)
					{
						// Bookmarks pointing to pages outside the range are skipped, and kept ones
						// point at their new index. For example, with range "3-4", a bookmark on
						// page 3 maps to the first output page.
						if (exportSettings.ExportBookmarks)
						{
							foreach (Bookmark bookmark in document.Bookmarks)
							{
								if (map.ContainsKey(bookmark.PageNumber))
								{
									engine.Bookmarks.Add(bookmark.Label, map[bookmark.PageNumber], bookmark.Offset);
								}
							}
						}

						// One context is reused for every page and reset after each page, so
						// styles do not leak across pages.
						ExportContext outputContext = new ExportContext();
						// Sentinels: -1 means no evaluation font yet, and null means no watermark
						// font yet. Each is filled lazily, at most once per export.
						engine.EvaluationFontIndex = -1;
						engine.WatermarkFontIndex = null;
						int i = 0;
						foreach (var page in filteredDocument.Pages)
						{
							// The first and last flags tell the structure tree where a PDF/UA
							// document begins and ends.
							engine.StructureTreeRoot.StartPage(i == 0 && IsPdfUA(exportSettings.Version));
							// The evaluation font is added once, on the first page that is an
							// evaluation page or whenever the licence is a trial.
							// RenderEvaluationMessage then reuses it.
							if (engine.EvaluationFontIndex == -1)
							{
								if (page.IsEval || _isTrial)
                                {
									var f = new Font(Resources.EvalMessageFontFamily, 9, FontStyle.Regular);
									engine.EvaluationFontIndex = engine.Fonts.AddFont(-1, f.Name, f.Style, f.SizeInPoints);
                                }
							}

							// All bookmarks are passed, not only the filtered ones, so links
							// resolve by label and are then checked against the page map.
							PsPage psPage = ExportPage(engine, exportSettings.Version, page, canvas, outputContext, document.Bookmarks.Cast<Bookmark>(), map);
							// The watermark is drawn after the page content, so it lies on top of
							// it.
							if (withWatermark)
							{
								AddWatermark(engine, exportSettings, psPage, outputContext);
							}
							outputContext.Reset();
							engine.StructureTreeRoot.EndPage(i == filteredDocument.PagesCount - 1 && IsPdfUA(exportSettings.Version));
							i++;

							// Moves each finished page to disk when memory optimization is on,
							// which keeps memory bounded for large documents.
							if (exportSettings.OptimizeMemory)
							{
								engine.Pages.AddPageToTempFile(psPage);
							}
						}
					}

					// Runs even when the filtered range is empty, so an empty page range still
					// produces the engine's output.
					engine.Save(stream);
					engine.Dispose();
					fontFactory.Dispose();
				}
			}
		}

		/// <summary>
		/// Create proper font factory according to configuartion provided.
		/// </summary>
		/// <returns>New FontFactory instance or null if default should be used.</returns>
        internal static FontFactory CreateAndInitializeFontFactory(bool isProFeaturePermitted)
		{
		    FontFactoryConfiguration configuration = null;

			try
			{
				// Configuration read errors are swallowed. A missing, unreadable or
				// non-FontFactoryConfiguration section is treated as null.
				configuration = ConfigurationManager.GetSection(@"ActiveReports.PdfExport/FontFactory") as FontFactoryConfiguration;
			}
			catch(Exception)
			{
			}

			// Only a configuration with FileMode on selects the folder-based factory. Every other
			// case uses GDI fonts.
			if (configuration == null || !configuration.FileMode)
			{
                return new GdiFontFactory();
			}

            return new FolderFontFactory(configuration, isProFeaturePermitted);
            }

		private void AddWatermark(PdfRender _engine, RenderingSettings exportSettings, PsPage page, ExportContext context)
		{
			// The watermark covers the whole page, and text is centred both ways inside it.
			var rectangleF = new RectangleF(0, 0, page.Size.Width, page.Size.Height);

			// The watermark is wrapped in its own structure-tree element so it is tagged
			// separately from the page content.
			_engine.StructureTreeRoot.StartControl(page, rectangleF, ControlType.Hyperlink, "Watermark",
				  "Watermark");
			context.Reset();
			// Reset clears styles left by the page. The watermark font is registered at the next
			// free index on first use and reused for later pages.
			if (!_engine.WatermarkFontIndex.HasValue)
			{
				_engine.WatermarkFontIndex = _engine.Fonts.AddFont(_engine.Fonts.NextFontIndex, exportSettings.WatermarkSettings.Font.Family,
						FontStyle.Regular, exportSettings.WatermarkSettings.Font.Size);
			}

			context.SelectFont(_engine.WatermarkFontIndex.Value);
			context.ForeColor = exportSettings.WatermarkSettings.Color;
			context.TextAlignment = TextAlignment.Center;
			context.VerticalTextAlignment = VerticalTextAlignment.Middle;
			// The angle is truncated to an integer. horizAlignRotated lets centring apply to the
			// rotated text.
			DrawPDFText(_engine, page, context, exportSettings.WatermarkSettings.Title, rectangleF,
				(int)exportSettings.WatermarkSettings.Angle, WrapMode.Wrap, false, horizAlignRotated: true);
			_engine.StructureTreeRoot.EndControl(page);
		}

        /// <summary>
        /// True for any of the eight PDF/A variants. IsPdfA1 alone drives the engine's PDF/A-1
        /// flag.
        /// </summary>
        private bool IsPdfA(PdfVersion version)
        {
            return IsPdfA1(version) || IsPdfA2(version) || IsPdfA3(version);
        }

        private bool IsPdfA1(PdfVersion version)
        {
            return version == PdfVersion.PdfA1a || version == PdfVersion.PdfA1b;
        }

        private bool IsPdfA2(PdfVersion version)
        {
            return version == PdfVersion.PdfA2a || version == PdfVersion.PdfA2b || version == PdfVersion.PdfA2u;
        }

        private bool IsPdfA3(PdfVersion version)
        {
            return version == PdfVersion.PdfA3a || version == PdfVersion.PdfA3b || version == PdfVersion.PdfA3u;
        }

        private bool IsPdfUA(PdfVersion version)
        {
            return version == PdfVersion.PdfUA;
        }

		/// <summary>
		/// A non-empty collection counts as a pro feature in Export's watermark decision.
		/// </summary>
		private bool HasAddMetadata(PdfDocumentOptions options)
        {
	        return options.AdditionalMetadata.Count > 0;
        }
		
		private bool HasAttachments(PdfDocumentOptions options)
		{
			return options.Attachments.Count > 0;
		}

		#region ExportPage
		/// <summary>
		/// Renders one filtered page into a new PsPage, overlays the evaluation message when the
		/// licence or page demands it, and appends the page to the engine's page list.
		/// </summary>
		private PsPage ExportPage(PdfRender _engine, PdfVersion version, IFilteredPage page, Graphics graphics, ExportContext outputContext, IEnumerable<Bookmark> bookmarks, IDictionary<int, int> pagesMap)
		{
			var pdfPage = new PsPage(page.PageIdentifier, version == PdfVersion.PdfUA);

			pdfPage.SetPageSize(page.Size, _engine.Version);
			Page evaluationPage = null;
		    // A trial licence on a non-evaluation page builds a temporary Page with the same
		    // units, size, orientation and margins. This gives the evaluation message bounds
		    // matching this page's geometry.
		    if (!page.IsEval && _isTrial)
		    {
		        evaluationPage = new Page();
		        evaluationPage.Units = page.Units;
			    evaluationPage.Width = page.Width;
				evaluationPage.Height = page.Height;
				evaluationPage.Orientation = page.Orientation;
				evaluationPage.Margins.Top = page.Margins.Top;
				evaluationPage.Margins.Bottom = page.Margins.Bottom;
				evaluationPage.Margins.Left = page.Margins.Left;
				evaluationPage.Margins.Right = page.Margins.Right;
				evaluationPage.PutCopyright(false);
		    }

			// The shared measuring Graphics is attached to the context before the canvas items are
			// replayed.
			var enumerator = page.CanvasItems.GetEnumerator();
			outputContext.Graphics = graphics;
			RenderCanvasItems(_engine, enumerator, pdfPage, PointF.Empty, graphics, outputContext, bookmarks, pagesMap);

				// Drawn after all canvas items so the message sits on top. Bounds and message are
				// read before the temporary page is disposed.
				if (evaluationPage != null || page.IsEval || _isTrial)
				{
					var bounds = evaluationPage != null
									 ? evaluationPage.EvaluationBounds
									 : page.EvaluationBounds;
					var message = evaluationPage != null
									  ? evaluationPage.EvaluationMessage
									  : page.EvaluationMessage;
					if (evaluationPage != null)
						evaluationPage.Dispose();
					RenderEvaluationMessage(_engine, bounds, message, pdfPage, PointF.Empty, graphics, outputContext);
				}


			// Pages are appended in filtered order, which is the order the page map and link
			// indices assume.
			_engine.Pages.Add(pdfPage);
			return pdfPage;
		}

	    internal void RenderEvaluationMessage(PdfRender _engine, RectangleF evaluationBounds, string[] evaluationMessage, PsPage pdfPage, PointF offset,Graphics graphics, ExportContext outputContext)
		{
			if (pdfPage == null)
			{
				throw new ArgumentNullException("pdfPage");
			}

			// Resets before drawing so the message does not inherit page styles, and again after
			// so it leaves none behind.
			outputContext.Reset();
			outputContext.ForeColor = Color.Red;
			// Uses the evaluation font chosen in ExportImpl. If none was set, it uses the most
			// recently registered font slot.
			int fontIndex = _engine.EvaluationFontIndex == -1 ? _engine.NextFontIndex - 1 : _engine.EvaluationFontIndex;
			outputContext.SelectFont((short)fontIndex);
			RectangleF rectangle = new RectangleF(evaluationBounds.Location, evaluationBounds.Size);
			rectangle.Offset(offset);
			// Message lines are joined with line feeds and drawn without wrapping, inside the
			// bounds shifted by offset.
			DrawPDFText(_engine, pdfPage, outputContext, string.Join("\n", evaluationMessage), rectangle, 0, WrapMode.NoWrap, true);
			outputContext.Reset();
		}

	    internal static void RenderCanvasItems(PdfRender _engine, IEnumerator<CanvasItem> canvasItems, PsPage pdfPage,
            PointF offset, IEnumerable<Bookmark> bookmarks, IDictionary<int, int> pagesMap)
		{
			// Convenience overload for callers without a measuring surface: it creates a 1×1
			// bitmap Graphics and a fresh context, then delegates to the main overload.
			using (var tofu = new Bitmap(1, 1))
			using (var canvas = Graphics.FromImage(tofu))
			{
                var exportContext = new ExportContext { Graphics = canvas };
                RenderCanvasItems(_engine, canvasItems, pdfPage, offset, canvas, exportContext, bookmarks, pagesMap);
			}
		}

        internal static void RenderCanvasItems(PdfRender _engine, IEnumerator<CanvasItem> canvasItems, PsPage pdfPage,
            PointF offset, Graphics graphics, ExportContext outputContext, IEnumerable<Bookmark> bookmarks, IDictionary<int, int> pagesMap)
        {
            // Replays a stream of canvas items onto pdfPage. State items update outputContext, and
            // drawing items read it, so the order of items matters. Every drawing position is
            // shifted by offset.
            if (canvasItems == null)
            {
                throw new ArgumentNullException("canvasItems");
            }

            if (pdfPage == null)
            {
                throw new ArgumentNullException("pdfPage");
            }

			// Clip rectangles in effect since the last SaveState. They are used to bound text when
			// no explicit text range is set.
			var currentClips = new List<RectangleF>();
			(float startPosition, float endPosition) GetStartEndPosition(RectangleF boundsRect)
			{
				// An explicit TextBoundsRange wins. Otherwise the span between the lowest clip top
				// and the highest clip bottom is used, relative to the text's top. Example: clip
				// tops 1.0 and 1.5, bottoms 4.0 and 3.5, text at Y 1.2 gives start 0.3 and end
				// 2.3. With no clips, both are 0.
				var start = outputContext.TextStartPosition != null
								? outputContext.TextStartPosition.Value
								: (currentClips.Count > 0 ? currentClips.Select(x => x.Top).Max() - boundsRect.Y : 0f);

				var end = outputContext.TextEndPosition != null
								? outputContext.TextEndPosition.Value
								: (currentClips.Count > 0 ? currentClips.Select(x => x.Bottom).Min() - boundsRect.Y : 0f);
				return (start, end);
			}				

			// SaveState pushes a copy of the current clip list and RestoreState pops it. A
			// RestoreState without a matching SaveState makes Stack.Pop throw
			// InvalidOperationException.
			var clipStack = new Stack<List<RectangleF>>();
			// Holds items already pulled from the enumerator by the hyperlink look-ahead. They are
			// processed before the enumerator advances again, so the original order is kept.
			var queue = new Queue<CanvasItem>();
			while (queue.Count > 0 || canvasItems.MoveNext())
            {
				// When the queue has items, MoveNext is not called in the loop condition, so no
				// enumerator item is skipped.
				var item = queue.Count > 0 ? queue.Dequeue() : canvasItems.Current;
				switch (item.Type)
				{
					case CanvasType.Reset:
						outputContext.Reset();
						break;
					case CanvasType.IntersectClip:
						// Clip rectangles are shifted into page coordinates both for the PDF clip
						// and for the text-bound calculation.
						var clipRect = ((IntersectClip)item).Rectangle;
						clipRect.Offset(offset.X, offset.Y);
						pdfPage.IntersectClip(clipRect);
						currentClips.Add(clipRect);
						break;
					case CanvasType.SaveState:
						pdfPage.SaveState();
						clipStack.Push(new List<RectangleF>(currentClips));
						break;
					case CanvasType.RestoreState:
						pdfPage.RestoreState();
						currentClips = clipStack.Pop();
						break;
					case CanvasType.SelectFont:
						var fontSelect = (SelectFont)item;
						// Inside a table, FontOffset shifts table-local font indices past the
						// fonts registered before the table. -1 means no shift.
						if (_engine.FontOffset != -1)
                        {
							outputContext.SelectFont(fontSelect.FontIndex + _engine.FontOffset);
						}
						else
						{
							outputContext.SelectFont(fontSelect.FontIndex);
						}

						break;
					case CanvasType.TextLeft:
						outputContext.TextAlignment = TextAlignment.Left;
						outputContext.TextJustify = TextJustify.None;
						break;
					case CanvasType.TextRight:
						outputContext.TextAlignment = TextAlignment.Right;
						outputContext.TextJustify = TextJustify.None;
						break;
					case CanvasType.TextCenter:
						outputContext.TextAlignment = TextAlignment.Center;
						outputContext.TextJustify = TextJustify.None;
						break;
					case CanvasType.TextJustify:
						outputContext.TextAlignment = TextAlignment.Justify;
						outputContext.TextJustify = TextJustify.None;
						break;
					case CanvasType.TextVertTop:
						outputContext.VerticalTextAlignment = VerticalTextAlignment.Top;
						break;
					case CanvasType.TextVertBottom:
						outputContext.VerticalTextAlignment = VerticalTextAlignment.Bottom;
						break;
					case CanvasType.TextVertCenter:
						outputContext.VerticalTextAlignment = VerticalTextAlignment.Middle;
						break;
					case CanvasType.TextDistributedJustify:
						outputContext.TextAlignment = TextAlignment.Justify;
						outputContext.TextJustify = TextJustify.Distributed;
						break;
					case CanvasType.TextDistributedAsianJustify:
						outputContext.TextAlignment = TextAlignment.Justify;
						outputContext.TextJustify = TextJustify.DistributedAsian;
						break;
					case CanvasType.PenThickness:
						var penThickness = (PenWidth)item;
						outputContext.PenThickness = penThickness.PenThickness;
						break;
					case CanvasType.PenStyle:
						var penStyle = (PenStyle)item;
						outputContext.PenStyle = penStyle.Style;
						break;
					case CanvasType.ForeColor:
						var foreColor = (ForeColor)item;
						outputContext.ForeColor = foreColor.Color;
						break;
					case CanvasType.BackColor:
						var backColor = (BackColor)item;
						outputContext.BackColor = backColor.Color;
						break;
					case CanvasType.TextAngle:
						var selectAngle = (TextAngle)item;
						outputContext.TextAngle = selectAngle.Angle;
						break;
					case CanvasType.BackStyleTransparent:
						outputContext.BackStyleTransparent = true;
						break;
					case CanvasType.BackStyleOpaque:
						outputContext.BackStyleTransparent = false;
						break;
					case CanvasType.WrapModeWrap:
						outputContext.WrapMode = WrapMode.Wrap;
						break;
					case CanvasType.WrapModeNoWrap:
						outputContext.WrapMode = WrapMode.NoWrap;
						break;
					case CanvasType.WrapMode:
						var wrapMode = (WrapModeItem)item;
						outputContext.WrapMode = wrapMode.Mode;
						outputContext.EnableKinsoku = wrapMode.Kinsoku;
						break;
					case CanvasType.SetCharacterSpacing:
						var setCharacterSpacingMode = (SetCharacterSpacing)item;
						outputContext.CharacterSpacing = setCharacterSpacingMode.CharacterSpacing;
						break;
					case CanvasType.SetLineSpacing:
						var setLineSpacingMode = (SetLineSpacing)item;
						outputContext.LineSpacing = setLineSpacingMode.LineSpacing;
						break;
					case CanvasType.SetPadding:
						var setPaddingMode = (SetPadding)item;
						outputContext.Padding = setPaddingMode.Padding;
						break;
					case CanvasType.VerticalText:
						var verticalTextMode = (VerticalText)item;
						outputContext.VerticalText = verticalTextMode.IsVerticalText;
						break;
					case CanvasType.TextRenderHint:
						var renderHint = item as TextRenderHintItem;
						outputContext.TextRenderHint = renderHint.Hint;
						break;
					case CanvasType.Section:
						var sectionInfo = item as SectionInfo;
						// Sections without a name are tagged by their section type. Group headers
						// do not change SectionType, so a header group inside a page header keeps
						// PageHeader.
						_engine.StructureTreeRoot.StartSection(string.IsNullOrEmpty(sectionInfo.Name) ? sectionInfo.SectionType.ToString() : sectionInfo.Name);
						if (!(sectionInfo is GroupHeader))
							// for header groups inside pageheaders SectionType.PageHeader should be restored in end
							outputContext.SectionType = sectionInfo.SectionType;
						break;
					case CanvasType.SectionEnd:
						// Leaving a section returns the context to Detail and clears the section
						// name.
						outputContext.SectionType = SectionType.Detail;
						outputContext.SectionName = null;
						_engine.StructureTreeRoot.EndSection();
						break;
					case CanvasType.Control:
						var control = item as ControlInfo;
						outputContext.ControlType = control.ControlType;
						outputContext.ControlName = control.Name;

						// The title defaults to the control name. In PDF/UA the alternate text is
						// "name (type)".
						var title = control.Name;
						var altText = _engine.IsPdfUA ? GetAltText(outputContext) : null;

						// If the control is a Hyperlink control...
						if (control.ControlType == ControlType.Hyperlink)
						{
							// walk all over the elements inside
							while (canvasItems.MoveNext())
							{
								// Hyperlink look-ahead: items up to and including ControlEnd are
								// pulled now to find a Title or Desc. Each pulled item is queued
								// for normal processing afterwards. If several resourced items
								// appear, the last one wins.
								var canvasItem = canvasItems.Current;
								queue.Enqueue(canvasItem);
								// ... and if this is a ResourcedCanvasItem
								if (canvasItem is ResourcedCanvasItem resourcedCanvasItem)
								{
									// then check for its "Title" and/or "Desc" attributes
									title = (string.IsNullOrWhiteSpace(resourcedCanvasItem.Title) ? title : resourcedCanvasItem.Title);
									// The alternate text becomes "title (Desc)", or "title
									// (Hyperlink)" when Desc is blank.
									altText = title + " (" + (string.IsNullOrWhiteSpace(resourcedCanvasItem.Desc) ? control.ControlType.ToString() : resourcedCanvasItem.Desc) + ")";
								}
								// break when the end of the control is encountered.
								if (canvasItem.Type == CanvasType.ControlEnd)
									break;
							}
						}

						// Opens the structure element. The matching ControlEnd closes it only
						// while ControlName is set.
						_engine.StructureTreeRoot.StartControl(pdfPage, control.Bounds, control.ControlType, title, altText);
						break;
					case CanvasType.ControlEnd:
						if (outputContext.ControlName != null)
						{
							_engine.StructureTreeRoot.EndControl(pdfPage);
						}

						// Text range and control identity are cleared so they do not apply to the
						// next control.
						outputContext.TextStartPosition = null;
						outputContext.TextEndPosition = null;
						outputContext.ControlType = ControlType.Label;
						outputContext.ControlName = null;
						break;
					case CanvasType.Line:
						var line = item as LineItem;
						if (line != null && outputContext.PenStyle != PenStyles.Invisible)
						{
							// Converts by subtracting one from the PenStyle byte, so PenStyle
							// value 1 becomes DashStyle value 0 (Solid). Invisible is excluded
							// before the cast. The width is PenThickness / 72 / 2; for example, 3
							// gives about 0.0208.
							var dashStyle = (DashStyle)((byte)outputContext.PenStyle - 1);
							pdfPage.DrawLine(
								outputContext.ForeColor,
								line.X1 + offset.X, line.Y1 + offset.Y,
								line.X2 + offset.X, line.Y2 + offset.Y,
								dashStyle,
								outputContext.PenThickness / 1.0f / 72 / 2);
						}
						break;

					case CanvasType.FillRect:
						RectangleF fillRectRect = ((FillRect)item).Bounds;
						fillRectRect.Offset(offset.X, offset.Y);
						pdfPage.FillRect(outputContext.BackColor, fillRectRect);
						break;

					case CanvasType.Rect:
						RectangleF rect2 = ((Rect)item).Bounds;
						rect2.Offset(offset.X, offset.Y);
						if (!outputContext.BackStyleTransparent)
						{
							pdfPage.FillRect(outputContext.BackColor, rect2);
						}
						if (outputContext.PenStyle != PenStyles.Invisible)
						{
							DashStyle dashStyle = (DashStyle)((byte)outputContext.PenStyle - 1);
							// Fill is drawn before the outline, so the outline stays visible over
							// the fill.
							float penWidth = outputContext.PenThickness / 1.0f / 72 / 2;
							pdfPage.DrawRect(outputContext.ForeColor, rect2.Left, rect2.Top, rect2.Width,
								rect2.Height, dashStyle, penWidth);
						}
						break;
					case CanvasType.RoundRect:
						RoundRect roundRect = (RoundRect)item;
						float xRadius = roundRect.R1;
						float yRadius = roundRect.R2;
						RectangleF roundRectBounds = roundRect.Bounds;
						roundRectBounds.Offset(offset.X, offset.Y);
						// A zero-size shape is skipped entirely.
						if (roundRectBounds.Width < float.Epsilon || roundRectBounds.Height < float.Epsilon)
						{
							break;
						}
						// Radii equal to the full width and height mean the shape is an ellipse,
						// so it is drawn as one.
						if (roundRect.R1 == roundRectBounds.Width && roundRect.R2 == roundRectBounds.Height)
						{
							if (!outputContext.BackStyleTransparent)
							{
								pdfPage.FillEllipse(outputContext.BackColor, roundRectBounds);
							}
							if (outputContext.PenStyle != PenStyles.Invisible)
							{
								var style = (DashStyle)((byte)outputContext.PenStyle - 1);
								float penWidth = outputContext.PenThickness / (2.0f * 72);
								pdfPage.DrawEllipse(outputContext.ForeColor, roundRectBounds.Left, roundRectBounds.Top, roundRectBounds.Width, roundRectBounds.Height, style, penWidth);
							}
						}
						else
						{
							// The rectangle is inset by half the pen width and the radii are
							// scaled to match. Example: bounds 2×1, radii 0.2, PenThickness 7.2
							// gives pen 0.05, a 1.95×0.95 rectangle, factor (1 − 0.05) / 1 = 0.95,
							// and radii 0.19.
							var minSize = Math.Min(roundRectBounds.Width, roundRectBounds.Height);
							var penWidth2 = outputContext.PenThickness / (2.0f * 72);
							roundRectBounds.Inflate(-penWidth2 / 2, -penWidth2 / 2);
							xRadius *= (minSize - penWidth2) / minSize;
							yRadius *= (minSize - penWidth2) / minSize;
							if (!outputContext.BackStyleTransparent)
							{
								pdfPage.FillRoundRect(outputContext.BackColor, roundRectBounds, xRadius, yRadius);
							}
							if (outputContext.PenStyle != PenStyles.Invisible)
							{
								var style = (DashStyle)((byte)outputContext.PenStyle - 1);
								pdfPage.DrawRoundRect(outputContext.ForeColor, roundRectBounds, xRadius, yRadius, style, penWidth2);
							}
						}
						break;
					case CanvasType.RoundRectEx:
						RoundRectEx roundRectEx = (RoundRectEx)item;
						// Corner radii are read per corner, and the drawing calls below take each
						// corner's height before its width.
						float xTopLeftRadius = roundRectEx.TopLeftCornerWidth;
						float yTopLeftRadius = roundRectEx.TopLeftCornerHeight;
						float xBottomLeftRadius = roundRectEx.BottomLeftCornerWidth;
						float yBottomLeftRadius = roundRectEx.BottomLeftCornerHeight;
						float xTopRightRadius = roundRectEx.TopRightCornerWidth;
						float yTopRightRadius = roundRectEx.TopRigthCornerHeight;
						float xBottomRightRadius = roundRectEx.BottomRightCornerWidth;
						float yBottomRightRadius = roundRectEx.BottomRightCornerHeight;
						RectangleF boxEx = roundRectEx.Bounds;
						boxEx.Offset(offset.X, offset.Y);
						float penWidthEx = outputContext.PenThickness / (2.0f * 72);
						// Inset by half the pen width so the stroke stays inside the original
						// bounds.
						boxEx.Inflate(-penWidthEx / 2, -penWidthEx / 2);
						if (!outputContext.BackStyleTransparent)
						{
							pdfPage.DrawFillRoundRectEx(outputContext.BackColor, boxEx, yTopLeftRadius, xTopLeftRadius, yTopRightRadius, xTopRightRadius, yBottomRightRadius, xBottomRightRadius, yBottomLeftRadius, xBottomLeftRadius);
						}
						if (outputContext.PenStyle != PenStyles.Invisible)
						{
							var style = (DashStyle)((byte)outputContext.PenStyle - 1);
							pdfPage.DrawRoundRectEx(outputContext.ForeColor, boxEx, yTopLeftRadius, xTopLeftRadius, yTopRightRadius, xTopRightRadius, yBottomRightRadius, xBottomRightRadius, yBottomLeftRadius, xBottomLeftRadius, style, penWidthEx);
						}
						break;
					case CanvasType.Ellipse:
						RectangleF rectEllipse = ((Ellipse)item).Bounds;
						rectEllipse.Offset(offset.X, offset.Y);
						if (!outputContext.BackStyleTransparent)
						{
							pdfPage.FillEllipse(outputContext.BackColor, rectEllipse);
						}

						if (outputContext.PenStyle != PenStyles.Invisible)
						{
							DashStyle style = (DashStyle)((byte)outputContext.PenStyle - 1);
							float penWidth = outputContext.PenThickness / (2.0f * 72);
							pdfPage.DrawEllipse(outputContext.ForeColor, rectEllipse.Left, rectEllipse.Top,
								rectEllipse.Width, rectEllipse.Height, style, penWidth);
						}
						break;

					case CanvasType.Border:
						var borderRect = (BorderItem)item;
						var borderBounds = borderRect.Bounds;
						// Borders with zero width or height are skipped. Otherwise all four sides
						// and any shadow are drawn by DrawPDFBorder.
						borderBounds.Offset(offset.X, offset.Y);
						// should not draw anything if bounds is empty
						// it may be on case when only some of controls are within column when CanSplit==true
						if (borderBounds.Width != 0.0f && borderBounds.Height != 0.0f)
							DrawPDFBorder(pdfPage, outputContext, borderRect.InternalBorder, borderBounds, borderRect.TopBorderWidth, borderRect.LeftBorderWidth, borderRect.BottomBorderWidth, borderRect.RightBorderWidth);
						break;
					case CanvasType.SVG:
						// The SVG is rasterized to PNG in this memory stream, then drawn as an
						// ordinary image.
						var stream = new MemoryStream();

						SVG svg = (SVG)item;
						// Rasterized at 96 pixels per bounds unit. For example, bounds 1.5×0.5
						// give a 144×48 bitmap, with sizes rounded up.
						RectangleF svgRect = new RectangleF(
							x: 0,
							y: 0,
							width: svg.Bounds.Width * 96,
							height: svg.Bounds.Height * 96
							);

						using (GcBitmap gcBitmap = new GcBitmap(width: (int)Math.Ceiling(svgRect.Width),
							height: (int)Math.Ceiling(svgRect.Height), premultipliedAlpha: false, dpiX: 96, dpiY: 96, useSharedResources: false))
						{
							gcBitmap.ApplyLicenseKey(LicenceKey);
							using (GcBitmapGraphics gcBitmapGraphics = gcBitmap.CreateGraphics(Color.Transparent))
							{
								gcBitmapGraphics.DrawSvg(doc: GcSvgDocument.FromString(svg: svg.SvgData), bounds: svgRect, scale: 1);
							}

							gcBitmap.SaveAsPng(stream: stream, region: null);
						}

						// Rewound so Image.FromStream reads the PNG from the start.
						stream.Position = 0;
						svgRect = svg.Bounds;
						svgRect.Offset(offset.X, offset.Y);
						// The image is placed at the item's real bounds shifted by offset. The
						// identifier argument is int.MaxValue minus the current image cache count.
						pdfPage.DrawImage(_engine, System.Drawing.Image.FromStream(stream), int.MaxValue - _engine.ImageCache.Count, svgRect);
						break;
                    case CanvasType.Metafile:
					case CanvasType.MetafileEx:
					case CanvasType.Image:
					case CanvasType.ImageLink:
					case CanvasType.ImageEx:
					case CanvasType.ImageLinkEx:
					case CanvasType.Barcode:
					case CanvasType.MetafileLink:
						// Every image-like type is a ResourcedCanvasItem. Only some of them also
						// implement ILinkItem and get a clickable area.
						var imageItem = (ResourcedCanvasItem)item;
						ILinkItem imageLinkItem = item as ILinkItem;
						RectangleF imageRect = imageItem.Bounds;
						imageRect.Offset(offset.X, offset.Y);
						lock (__gdiStockObjectsMonitor)
						{
							pdfPage.DrawImage(_engine, imageItem, imageRect);
						}
						// The link area is the same shifted rectangle as the image.
						if (imageLinkItem != null)
						{
							AddLink(_engine, pdfPage, bookmarks, pagesMap, imageRect, imageLinkItem.Link);
						}

						break;
					case CanvasType.TextBoundsRange:
						// Sets an explicit vertical text span that overrides clip-derived bounds
						// until the next ControlEnd clears it.
						outputContext.TextStartPosition = ((TextBoundsRange)item).StartPosition;
						outputContext.TextEndPosition = ((TextBoundsRange)item).EndPosition;
						break;
					case CanvasType.DrawText:
						// Set the control text for the structure tree.
						var drawText = (DrawText)item;
						// Gives the open structure element its text before the glyphs are drawn.
						_engine.StructureTreeRoot.SetControlText(drawText.Text);
						RectangleF rect3 = drawText.Bounds;
						rect3.Offset(offset.X, offset.Y);
						var (start, end) = GetStartEndPosition(rect3);						
						DrawPDFText(_engine, pdfPage, outputContext, drawText.Text, rect3, outputContext.TextAngle, outputContext.WrapMode, outputContext.EnableKinsoku, startPos : start, endPos : end);
						break;
					case CanvasType.DrawTextLink:
						// Set the control text for the structure tree.
						var drawTextLink = (DrawTextLink)item;
						_engine.StructureTreeRoot.SetControlText(drawTextLink.Text);
						RectangleF rect29 = drawTextLink.Bounds;
						rect29.Offset(offset.X, offset.Y);
						var (startLink, endLink) = GetStartEndPosition(rect29);
						// Text and link share the shifted bounds, so the clickable area covers the
						// drawn text.
						DrawPDFText(_engine, pdfPage, outputContext, drawTextLink.Text, rect29, outputContext.TextAngle, outputContext.WrapMode, outputContext.EnableKinsoku, startPos : startLink, endPos : endLink);
						// The link rectangle uses the shifted bounds, rect29.
						AddLink(_engine, pdfPage, bookmarks, pagesMap, rect29, drawTextLink.Link);
						break;
					case CanvasType.DrawNoWrapText:
						// Set the control text for the structure tree.
						var drawText2 = (DrawText2)item;
						_engine.StructureTreeRoot.SetControlText(drawText2.Text);
						RectangleF rect2l = drawText2.Bounds;
						rect2l.Offset(offset.X, offset.Y);
						var (start2, end2) = GetStartEndPosition(rect2l);	
						// The false argument turns off multi-paragraph processing for no-wrap
						// text.
						DrawPDFText(_engine, pdfPage, outputContext, drawText2.Text, rect2l, outputContext.TextAngle, outputContext.WrapMode, outputContext.EnableKinsoku, false, startPos : start2, endPos : end2);
						break;
					case CanvasType.InputField:
						var inputFieldTextItem = (InputFieldTextItem)item;
						_engine.StructureTreeRoot.SetControlText(inputFieldTextItem.Text);
						RectangleF inputRect = inputFieldTextItem.Bounds;
						inputRect.Offset(offset.X, offset.Y);

						// 1. Fill the rect with BackColor.
						pdfPage.FillRect(outputContext.BackColor, inputRect);

						// 2. Break rect into 2 parts, the inner rect and the border rect.
						var innerRect = inputRect;
						// The input field's border width is scaled by 96/72, and the inner text
						// area is inset by that amount divided by 72. Example: BorderWidth 1 gives
						// 1.333, an inset of about 0.0185 per side, and DrawPDFBorder later draws
						// it at 1.333 / 96 ≈ 0.0139.
						var borderWidth = inputFieldTextItem.BorderWidth / 72.0f * 96.0f;
						innerRect.Inflate(-borderWidth / 72, -borderWidth / 72);

						(start, end) = GetStartEndPosition(innerRect);	
						DrawPDFText(_engine, pdfPage, outputContext, inputFieldTextItem.Text, innerRect, outputContext.TextAngle,
							outputContext.WrapMode, outputContext.EnableKinsoku, false, startPos : start, endPos : end);
						// The border is drawn last, over the filled background and the text.
						DrawInputFieldBorder(pdfPage, outputContext, inputRect, inputFieldTextItem, borderWidth);
						break;
					case CanvasType.InputFieldCheckBox:
						var checkBoxItem = (InputFieldCheckBoxItem)item;

						var checkBoxRect = checkBoxItem.Bounds;
						checkBoxRect.Offset(offset.X, offset.Y);

						pdfPage.FillRect(outputContext.BackColor, checkBoxRect);

						var checkBoxInner = checkBoxRect;
						var checkBoxBorderWidth = checkBoxItem.BorderWidth / 72.0f * 96.0f;
						checkBoxInner.Inflate(-checkBoxBorderWidth / 72, -checkBoxBorderWidth / 72);

						PointF loc;
						// we use loc to draw a tick.
						loc = new PointF();
						// The tick is drawn in a square of side CheckSize/72, centred in the inner
						// rectangle. Example: CheckSize 7.2 gives a 0.1 side, with tick points at
						// (x+0.02, y+0.05), (x+0.033, y+0.08) and (x+0.08, y+0.02) relative to its
						// corner.
						float checkSize = checkBoxItem.CheckSize / 72.0f;
						loc.X = checkBoxInner.Left + checkBoxInner.Width / 2 - checkSize / 2;
						loc.Y = checkBoxInner.Top + checkBoxInner.Height / 2 - checkSize / 2;
						if (checkBoxItem.Checked)
						{
							var checkSize2 = checkSize / 2;
							var checkSize3 = checkSize / 3;
							var checkSize5 = checkSize / 5;

							var point1 = new PointF(loc.X + checkSize5, loc.Y + checkSize - checkSize2);
							var point2 = new PointF(loc.X + checkSize3, loc.Y + checkSize - checkSize5);
							var point3 = new PointF(loc.X + checkSize - checkSize5, loc.Y + checkSize5);

							// Tick strokes use PenThickness / 72 and are not halved like shape
							// outlines.
							pdfPage.DrawLine(outputContext.ForeColor, point1.X, point1.Y,
								point2.X, point2.Y, DashStyle.Solid, outputContext.PenThickness / 72.0f);
							pdfPage.DrawLine(outputContext.ForeColor, point2.X, point2.Y,
								point3.X, point3.Y, DashStyle.Solid, outputContext.PenThickness / 72.0f);
						}
						DrawInputFieldBorder(pdfPage, outputContext, checkBoxRect, checkBoxItem, checkBoxBorderWidth);
						break;
					case CanvasType.Table:
						// Fonts the table registers go after the current slots. FontOffset makes
						// the table's SelectFont items land on them, and it is restored to -1
						// afterwards.
						_engine.FontOffset = _engine.NextFontIndex;

						PdfTableRenderer tableRenderer = new PdfTableRenderer(_engine, item as Table, pdfPage,
							offset,
							bookmarks, pagesMap);
						tableRenderer.Render();

						_engine.FontOffset = -1;
						break;
					case CanvasType.RTL:
						// The flag persists in the context until a Reset or a later direction item
						// changes it.
						if (item is RTL)
                        {
							outputContext.RightToLeft = true;
						}
						break;
					case CanvasType.LTR:
						if (item is RTL)
						{
							outputContext.RightToLeft = false;
						}

						break;
					case CanvasType.SetScaleX:
						var setScaleX = (SetScaleX)item;
						outputContext.ScaleX = setScaleX.ScaleX;
						break;
				}
			}
        }

		private static void DrawInputFieldBorder(PsPage pdfPage, ExportContext outputContext, RectangleF bounds, InputFieldItem inputFieldItem, float borderWidth)
		{
			// Nothing is drawn for a None style or a zero width. Dashed maps to Dash and every
			// other style to Solid, with one width for all four sides.
			if (inputFieldItem.BorderStyle != InputBorderStyle.None && inputFieldItem.BorderWidth != 0.0f)
			{
				// Build a border object because DrawPDFBorder receives one.
				var border = new Border();
				border.Color = inputFieldItem.BorderColor;
				border.Style = inputFieldItem.BorderStyle ==
							   InputBorderStyle.Dashed
								   ? GrapeCity.ActiveReports.BorderLineStyle.Dash
								   : GrapeCity.ActiveReports.BorderLineStyle.Solid;
				DrawPDFBorder(pdfPage, outputContext, border, bounds, borderWidth, borderWidth, borderWidth, borderWidth);
			}
		}

		private static void AddLink(PdfRender _engine, PsPage pdfPage, IEnumerable<Bookmark> bookmarks, IDictionary<int, int> pagesMap, RectangleF bounds, string link)
		{
			bool isTocBookmark;
			// pageIndex is -1 for non-table-of-contents links or for bookmarks that cannot be
			// resolved.
			var pageIndex = GetPageIndex(_engine, link, bookmarks, pagesMap, out isTocBookmark);
			// Under PDF/A only internal table-of-contents links are placed. Other output places
			// every link, each wrapped in a structure-tree link element.
			if (isTocBookmark || !_engine.IsPdfA)
            {
				var structItem = _engine.StructureTreeRoot.StartLink(bounds, link);
				pdfPage.PlaceHyperlink(structItem, bounds, link, pageIndex);
				_engine.StructureTreeRoot.EndLink();
			}
		}

		private static string GetAltText(ExportContext outputContext)
		{
			return outputContext.ControlName + " (" + outputContext.ControlType.ToString() + ")";
		}

		private static int GetPageIndex(PdfRender _engine, string uri, IEnumerable<Bookmark> bookmarks, IDictionary<int, int> pagesMap, out bool isTocHyperlink)
		{
			// The flag is ORed into the page collection, so a single table-of-contents link
			// anywhere marks the document as having them.
			isTocHyperlink = uri.StartsWith(TocScheme, StringComparison.InvariantCultureIgnoreCase);
			_engine.Pages.HasTocHyperlinks |= isTocHyperlink;

			int pageIndex = -1;
			if (isTocHyperlink)
			{
				var strBookmark = uri.Remove(0, 6);
				var bookmark = bookmarks.FirstOrDefault(bm => bm != null && bm.Label == strBookmark);
				if (bookmark == null)
				{
					return pageIndex;
				}
				if (pagesMap.ContainsKey(bookmark.PageNumber))
				{
					pageIndex = pagesMap[bookmark.PageNumber];
				}
				else
				{
					return pageIndex;
				}
			}
			return pageIndex;
		}

		private static void DrawPDFText(PdfRender _engine, PsPage page, ExportContext context, string text,
			RectangleF bounds, int textAngle, WrapMode wrapMode, bool enableKinsoku, bool multiParagraphProcessing = true, float startPos = 0f, float endPos = 0f, bool horizAlignRotated = false)
		{
			// Without pro permission, ideographic variation selectors are removed first. The
			// reference font and all layout options come from the current context state.
			var textItem = new RTextForPdf(_engine.IsProFeaturePermitted ? text : RemoveIvsCharacters(text), _engine.Fonts.GetReferenceFont(context.CurrentFontIndex), context.ForeColor)
			{
				Padding = new RText.PaddingEx(context.Padding.Left, context.Padding.Top, context.Padding.Right, context.Padding.Bottom),
				MultiParagraphProcessing = multiParagraphProcessing,
				TextAngle = textAngle,
				WrapMode = wrapMode,
				Kinsoku = enableKinsoku,
				Alignment = context.TextAlignment,
				TextJustify = context.TextJustify,
				VertAlignment = context.VerticalTextAlignment,
				RightToLeft = context.RightToLeft,
				CharacterSpacing = context.CharacterSpacing,
				LineSpacing = context.LineSpacing,
				TextColor = context.ForeColor,
				FontIndex = context.CurrentFontIndex,
				VerticalText = context.VerticalText
			};

			// Line-feed preprocessing is enabled by a single bit of the context's TextRenderHint.
			var preProcessLineFeed = (context.TextRenderHint & TextRenderHint.PreProcessLineFeed) != 0;

			textItem.ScaleX = context.ScaleX;
			// Rendering measures with the context's graphicsCache and clamps vertically to
			// startPos and endPos. Both default to 0, which is what callers pass when no range or
			// clips apply.
			textItem.Render(context.graphicsCache, page, _engine.Fonts, bounds, preProcessLineFeed, startPosition: startPos, endPosition: endPos, horizAlignRotated: horizAlignRotated);
		}

		private static string RemoveIvsCharacters(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // The builder is created lazily, so a string without IVS pairs is returned unchanged
            // with no copy.
            StringBuilder sb = null;
            for (var i = 0; i < text.Length; i++)
            {
                // Plain characters are copied only once a builder exists. Before that they are
                // still part of the untouched prefix.
                if (!char.IsSurrogatePair(text, i))
                {
                    sb?.Append(text[i]);
                    continue;
                }

                // Surrogate pairs that are not IVS are kept by copying both halves and advancing
                // past the low surrogate.
                if (!text.IsIvs(i))
                {
                    sb?.Append(text[i]);
                    i++;
                    sb?.Append(text[i]);
                    continue;
                }

                // On the first IVS, the prefix before it is copied into the builder. Example: "a"
                // + IVS + "b" becomes "ab".
                if (sb == null)
                {
                    sb = i > 0
                             ? new StringBuilder(text, 0, i, text.Length)
                             : new StringBuilder(text.Length);
                }

                // Skips the low surrogate. The loop increment then skips past the pair, so the
                // selector is dropped.
                i++;
            }

            return sb?.ToString() ?? text;
        }

		internal static void DrawPDFBorder(PsPage page, ExportContext context, Border border, RectangleF borderBounds, float bWidthT, float bWidthL, float bWidthB, float bWidthR)
		{
			// Draws one side: it skips None, fills in a default thickness and colour, builds the
			// pen, and draws a second parallel line for double styles. Widths passed in are
			// divided by 96 below; for example, 1 gives about 0.0104.
			Action<BorderLineStyle, Color, float, Action<PenData, RectangleF>>
				drawBorder = delegate (BorderLineStyle borderStyle, Color borderColor, float thickness, Action<PenData, RectangleF> linePaint)
				{
					if (borderStyle == BorderLineStyle.None)
					{
						return;
					}

					// A non-positive width falls back to the style's default from the thickness
					// map.
					if (thickness <= 0)
					{
						thickness = __thicknessMap[(int)borderStyle];
					}

					Color color;
					DashStyle dashStyle;
					// An unset colour on a solid side is drawn in black. Otherwise the given
					// colour and the mapped dash pattern are used.
					if (borderColor == Color.Empty && borderStyle == BorderLineStyle.Solid)
					{
						color = Color.Black;
						dashStyle = DashStyle.Solid;
					}
					else
					{
						color = borderColor;
						dashStyle = __dashMap[(int)borderStyle];
					}

					var pen = new PenData(color, dashStyle, thickness);
					linePaint(pen, borderBounds);

					// The second line of a double border is drawn on the bounds grown by twice the
					// pen thickness on each side.
					if (borderStyle == BorderLineStyle.ThickDouble || borderStyle == BorderLineStyle.Double)
					{
						var rect = borderBounds;
						var d = 2f * pen.Thickness;
						rect.Inflate(d, d);
						linePaint(pen, rect);
					}
				};

			drawBorder(border.TopStyle, border.TopColor, bWidthT / 96f, (pen, rc) =>
				page.DrawLine(pen.Color, rc.Left, rc.Top, rc.Right, rc.Top, pen.Style, pen.Thickness));
			drawBorder(border.LeftStyle, border.LeftColor, bWidthL / 96f, (pen, rc) =>
				page.DrawLine(pen.Color, rc.Left, rc.Top, rc.Left, rc.Bottom, pen.Style, pen.Thickness));
			drawBorder(border.BottomStyle, border.BottomColor, bWidthB / 96f, (pen, rc) =>
				page.DrawLine(pen.Color, rc.Left, rc.Bottom, rc.Right, rc.Bottom, pen.Style, pen.Thickness));
			drawBorder(border.RightStyle, border.RightColor, bWidthR / 96f, (pen, rc) =>
				page.DrawLine(pen.Color, rc.Right, rc.Top, rc.Right, rc.Bottom, pen.Style, pen.Thickness));

			// The shadow is two black lines along the right and bottom edges, offset by 1.5 and 3
			// device pixels converted with the measuring DPI. At 96 DPI these are about 0.0156 and
			// 0.0313.
			if (border.Shadow)
			{
				PointF pt1 = PointF.Empty;
				PointF pt2 = PointF.Empty;

				float d = 0f;
				float dx = 1.5f;
				float dy = 3f;
				float hresolution = context.graphicsCache.DpiX;
				float vresolution = context.graphicsCache.DpiY;

				var rc = borderBounds;
				// When the right side is double, the shadow moves outward with the outer line,
				// using the default double thickness.
				if (border.RightStyle == BorderLineStyle.ThickDouble || border.RightStyle == BorderLineStyle.Double)
				{
					var thickness = __thicknessMap[(int)border.RightStyle];
					d = 2f * thickness;
					rc.Inflate(d, d);
				}
				pt1.X = rc.Right + dx / hresolution;
				pt1.Y = rc.Y + dy / vresolution;
				pt2.X = rc.Right + dx / hresolution;
				pt2.Y = rc.Bottom + dy / vresolution;

				// Right shadow: a vertical line shifted right by dx and down by dy, with a width
				// of dy pixels.
				page.DrawLine(Color.Black, pt1.X, pt1.Y, pt2.X, pt2.Y, dy / hresolution);

				rc = borderBounds;
				if (border.BottomStyle == BorderLineStyle.ThickDouble || border.BottomStyle == BorderLineStyle.Double)
				{
					var thickness = __thicknessMap[(int)border.BottomStyle];
					d = 2f * thickness;
					rc.Inflate(d, d);
				}
				pt1.X = rc.X + dy / hresolution;
				pt1.Y = rc.Bottom + dx / vresolution;
				pt2.X = rc.Right + dy / hresolution;
				pt2.Y = rc.Bottom + dx / vresolution;

				page.DrawLine(Color.Black, pt1.X, pt1.Y, pt2.X, pt2.Y, dy / vresolution);
			}
		}

		/// <summary>
		/// Pen parameters for one border side, passed to the per-side drawing lambdas in
		/// DrawPDFBorder.
		/// </summary>
		private struct PenData
		{
			public readonly DashStyle Style;
			public readonly Color Color;
			public readonly float Thickness;

			public PenData(Color color, DashStyle style, float thickness)
			{
				Color = color;
				Style = style;
				Thickness = thickness;
			}
		}

		/// <summary>
		/// Generic delegates private to this class. For two and three type arguments they take
		/// precedence over System.Action, which is what DrawPDFBorder's nested Action&lt;PenData,
		/// RectangleF&gt; refers to.
		/// </summary>
		private delegate void Action<T1, T2>(T1 t1, T2 t2);

		private delegate void Action<T1, T2, T3>(T1 t1, T2 t2, T3 t3);
		#endregion

		#endregion
	}
}
