/*
 * Exports a SectionDocument to PDF from a designer-visible component whose properties hold image,
 * security, signature, watermark, print and metadata settings. License validation runs in the
 * constructor, and its outcome gates two things: any stored failure makes every Export call throw,
 * and the pro flag decides whether fallback fonts are used. The file-path and no-range overloads
 * funnel into the stream overload. That overload first rebuilds custom metadata, then sends the
 * work either to a registered GDI service on Windows or to ExportCore. ExportCore copies every
 * setting into the core PdfSettings, builds a fonts factory, filters pages by range and calls the
 * core exporter. A static constructor sets the process-wide compression flag once from application
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Export.Html;
using Enums = GrapeCity.ActiveReports.Export.Pdf.Enums;
using GrapeCity.ActiveReports.Export.Pdf.Internal;
using GrapeCity.ActiveReports.Export.Pdf.Section.Internal;
using GrapeCity.ActiveReports.Export.Pdf.Section.Signing;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Export.Pdf.Win.Signing;
using PdfLicenseValidator = GrapeCity.Licenses.ActiveReportsPdfExportLicenseProvider;

namespace GrapeCity.ActiveReports.Export.Pdf.Section
{
	using Resources = GrapeCity.ActiveReports.Export.Pdf.Localization.Resources;

	[LicenseProvider(typeof(PdfLicenseValidator))]
	[LocalizedDescription("Desc_PdfExport")]
	[ToolboxItem(false)]
	public sealed class PdfExport : Component, IDocumentExport
	{
		private const string NeverEmbedDefault = "";
		/// <summary>
		/// Shared by all instances and built once with a 45-degree angle; the GDI path passes it
		/// on, while ExportCore uses the per-instance Watermark instead.
		/// </summary>
		private static readonly WatermarkSettings WatermarkSettings;
		/// <summary>
		/// Process-wide and true by default; only InitCompression changes it in this class, and
		/// here only the GDI path reads it.
		/// </summary>
		internal static bool Compress;

		private string _fontFallbackList;

		private int _resolution;
		private ImageQuality _imageQuality;
		private Enums.ImageInterpolation _imageInterpolation;
		private const ImageQuality ImageQualityDefault = ImageQuality.Highest;
		private const Enums.ImageInterpolation ImageInterpolationDefault = Enums.ImageInterpolation.None;
		private bool _exportBookmarks = true;
		private PdfSecurity _security;
		private string _neverEmbedFonts = NeverEmbedDefault;
		private PdfVersion _version = PdfVersion.Pdf14;

		private PdfDocumentOptions _options;
		private PdfWatermarkSettings _watermark;
		private PrintPresets _printPresets;

		private bool _disposed;

		private bool _convertMetaToPng;

		private bool _pagination = true;
		private bool _optimizeMemory;
		private string _optimizeLocation;

		private PdfSignature _signature;

		/// <summary>
		/// Remembers the entries this instance added to Options.AdditionalMetadata, so the next
		/// export can remove exactly those before adding them again; without this, repeated exports
		/// would stack duplicate entries.
		/// </summary>
		private readonly List<AdditionalMetadataInfo> _customMetadata = new List<AdditionalMetadataInfo>();

		/// <summary>
		/// Every exception from resource injection or config reading is swallowed; if injection
		/// throws, InitCompression never runs and Compress stays true.
		/// </summary>
		static PdfExport()
		{
			WatermarkSettings = new WatermarkSettings { Angle = 45 };
			Compress = true;
			//inject resource
			try
			{
				EmbeddedResourceManager.InjectTo(typeof(Resources));
				InitCompression();
			}
			catch (Exception)
			{
				//do nothing
			}
		}

		/// <summary>
		/// Only a value that bool.TryParse accepts changes Compress: "False" or "true" work, while
		/// a missing key, an empty value or "0" keeps the default true.
		/// </summary>
		private static void InitCompression()
		{
			var settings = ConfigurationManager.AppSettings;
			if (settings.AllKeys.Contains("ActiveReports.PdfExport.Compression"))
			{
				var compress = settings["ActiveReports.PdfExport.Compression"];
				bool tmp;
				if (!string.IsNullOrEmpty(compress) && bool.TryParse(compress, out tmp))
					Compress = tmp;
			}
		}

		[Browsable(false)]
		public List<CustomProperty> CustomProperties { get; } = new List<CustomProperty>();

		/// <summary>
		/// A license failure is stored instead of thrown, so the component can be created and
		/// configured in a designer; the stored LicenseException is thrown later by Export.
		/// </summary>
		public PdfExport()
		{
			ValidateLicense();
			InitDefaults();
		}

		private void InitDefaults()
		{
			_security = new PdfSecurity();
			_options = new PdfDocumentOptions();
			_printPresets = new PrintPresets();
			_imageQuality = ImageQuality.Highest;
			_imageInterpolation = Enums.ImageInterpolation.None;
			_signature = new PdfSignature();
			_fontFallbackList = Resources.FontFallbackDefault;
			_watermark = new PdfWatermarkSettings();
		}

		/// <summary>
		/// Runs at the start of each stream export. It first removes the entries from the previous
		/// run, then adds one pdfx-namespace entry for each custom property that has a name. For
		/// example, properties ("Dept","Sales") and ("","x") add a single entry keyed Dept.
		/// </summary>
		private void AddCustomProperties()
		{
			foreach (var added in _customMetadata)
				Options.AdditionalMetadata.Remove(added);
			_customMetadata.Clear();

			// With no custom properties, nothing further is added to Options.AdditionalMetadata.
			if (CustomProperties.Count <= 0) return;

			// If user defines CustomProperties with names that conflict with standard Pdf Standard Properties,
			// we need to output exception.
			var standardPropertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				"Title", "Author", "Subject", "Keywords", "Creator", "Producer", "CreationDate", "ModDate", "Trapped"
			};

			foreach (var property in CustomProperties)
			{
				if (string.IsNullOrEmpty(property.Name)) continue;

				// The set ignores case, so names such as "title" or "AUTHOR" also throw. Entries
				// added earlier in this loop stay in both lists until the next call removes them.
				if (standardPropertyNames.Contains(property.Name))
				{
					throw new ArgumentException($"Custom property name '{property.Name}' conflicts with a standard PDF property name.");
				}

				var info = new AdditionalMetadataInfo
				{
					Namespace = AdditionalMetadataNamespace.NsAdobeComPdfx,
					Key = property.Name,
					Value = property.Value
				};
				Options.AdditionalMetadata.Add(info);
				_customMetadata.Add(info);
			}
		}

		~PdfExport()
		{
			Dispose(false);
		}

		/// <summary>
		/// The _disposed flag turns repeated calls into no-ops; the license is released only on an
		/// explicit Dispose, not from the finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_disposed)
				return;
			try
			{
				if (disposing)
				{
					if (_license != null)
					{
						_license.Dispose();
						_license = null;
					}
					base.Dispose(disposing);
				}
				_disposed = true;
			}
			finally
			{
				base.Dispose(true);
			}
		}

		[LocalizedDescription("Desc_PdfExport_Pagination")]
		public bool Pagination
		{
			get => _pagination;
			set => _pagination = value;
		}

		[CategoryKey("Cat_PdfExport_ImageQuality")]
		[LocalizedDescription("Desc_PdfExport_ImageQuality")]
		[DefaultValue(ImageQuality.Highest)]
		public ImageQuality ImageQuality
		{
			get { return _imageQuality; }
			set { _imageQuality = value; }
		}

		[CategoryKey("Cat_PdfExport_ImageInterpolation")]
		[LocalizedDescription("Desc_ImageInterpolation")]
		[DefaultValue(Enums.ImageInterpolation.None)]
		[TypeConverter(typeof(EnumConverter))]
		public Enums.ImageInterpolation ImageInterpolation
		{
			get { return _imageInterpolation; }
			set { _imageInterpolation = value; }
		}

        [CategoryKey("Cat_PdfExport_ImageQuality")]
        [LocalizedDescription("Desc_ConvertMetaToPng")]
        [DefaultValue(false)]
        public bool ConvertMetaToPng
        {
            get { return _convertMetaToPng; }
            set { _convertMetaToPng = value; }
        }

		[CategoryKey("Cat_PdfExport_Security")]
		[LocalizedDescription("Desc_PdfExport_Security")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PdfSecurity Security => _security;

		[CategoryKey("Cat_PdfExport_ExportBookmarks")]
		[LocalizedDescription("Desc_PdfExport_ExportBookmarks")]
		[DefaultValue(true)]
		public bool ExportBookmarks
		{
			get { return _exportBookmarks; }
			set { _exportBookmarks = value; }
		}

		[Obsolete("Please use Options.DisplayMode instead.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(false)]
		public bool ShowBookmarks
		{
			// Maps onto the Outlines bit of Options.DisplayMode: true ORs the bit in, false masks
			// it out, and the other display-mode bits stay as they were.
			get => (Options.DisplayMode & DisplayMode.Outlines) != 0;
			set
			{
				if (value)
				{
					Options.DisplayMode |= DisplayMode.Outlines;
				}
				else
				{
					Options.DisplayMode &= ~DisplayMode.Outlines;
				}
			}
		}

		[CategoryKey("Cat_PdfExport_Options")]
		[LocalizedDescription("Desc_PdfExport_Options")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PdfDocumentOptions Options => _options;

		[CategoryKey("Cat_PdfExport_Options")]
		[LocalizedDescription("Desc_PrintPresets")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PrintPresets PrintPresets => _printPresets;

		[Browsable(false)]
		[LocalizedDescription("Desc_Signature")]
        public PdfSignature Signature => _signature;

		[CategoryKey("Cat_PdfExport_Version")]
		[LocalizedDescription("Desc_PdfExport_Version")]
		[TypeConverter(typeof(PdfVersionConverter))]
		[DefaultValue(PdfVersion.Pdf14)]
		public PdfVersion Version
		{
			get { return _version; }
			set { _version = value; }
		}

		[CategoryKey("Cat_PdfExport_ImageResolution")]
		[LocalizedDescription("Desc_PdfExport_ImageResolution")]
		[DefaultValue(0)]
		public int ImageResolution
		{
			// In this class only the GDI path reads it, as RenderingSettings.Resolution;
			// ExportCore does not pass it on.
			get => _resolution;
			set => _resolution = value;
		}

		[CategoryKey("Cat_PdfExport_NeverEmbedFonts")]
		[LocalizedDescription("Desc_PdfExport_NeverEmbedFonts")]
		[DefaultValue(NeverEmbedDefault)]
		public string NeverEmbedFonts
		{
			get { return _neverEmbedFonts; }
			set { _neverEmbedFonts = value; }
		}

		[DefaultField("FontFallbackDefault", typeof(string))]
		[CategoryKey("Cat_PdfExport_FontFallback")]
		[LocalizedDescription("Desc_PdfExport_FontFallback")]
		public string FontFallback
		{
			get => _fontFallbackList;
			// The equality check returns early, so a null assignment is stored as an empty string
			// only when the field is not already null.
			set
			{
				if (_fontFallbackList == value)
					return;
				_fontFallbackList = value ?? string.Empty;
			}
		}

		[CategoryKey("Cat_PdfWatermark_Settings")]
		[LocalizedDescription("Desc_PdfWatermark_Settings")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PdfWatermarkSettings Watermark => _watermark;

		/// <summary>
		/// OptimizeMemory and OptimizeMemoryLocation reach only the GDI service through
		/// RenderingSettings; ExportCore ignores both.
		/// </summary>
		internal bool OptimizeMemory
		{
			get => _optimizeMemory;
			set => _optimizeMemory = value;
		}

		internal string OptimizeMemoryLocation
		{
			get => _optimizeLocation;
			set => _optimizeLocation = value;
		}

		public void Export(SectionDocument document, String filePath)
		{
			Export(document, filePath, null);
		}

		/// <summary>
		/// The null-path and license checks run before the file is opened, so a failed license
		/// never creates or truncates the target. FileMode.Create overwrites an existing file, and
		/// the using block closes the file even when the export throws.
		/// </summary>
		public void Export(SectionDocument document, string filePath, string pageRange)
		{
			if (filePath == null)
				throw new ArgumentNullException(nameof(filePath));
			if (_licenseError != null)
				throw _licenseError;
			using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
				Export(document, fs, pageRange);
		}

		public void Export(SectionDocument document, Stream stream)
		{
			Export(document, stream, null);
		}

		public void Export(SectionDocument document, Stream stream, string pageRange)
		{
			if (_licenseError != null)
				throw _licenseError;
			// Must run before either path, because both read Options.AdditionalMetadata; the GDI
			// path gets it through Options and ExportCore copies it entry by entry.
			AddCustomProperties();
			// Non-Windows platforms, and documents already in cross-platform mode, go straight to
			// the core exporter.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT ||
				document.CompatibilityMode == CompatibilityModes.CrossPlatform)
			{
				ExportCore(document, stream, pageRange);
				return;
			}
			var service = GdiExportServices.GetGdiExportService();
			if (service == null)
			{
				// Switching the document itself means it stays in cross-platform mode after this
				// call returns.
				document.CompatibilityMode = CompatibilityModes.CrossPlatform;
				ExportCore(document, stream, pageRange);
			}
			else
			{
				// The GDI path gets the static WatermarkSettings, the Compress flag and the raw
				// pageRange string; ExportCore instead uses the instance Watermark and filters
				// pages itself.
				var rs = new RenderingSettings
				{
					WatermarkSettings = WatermarkSettings,
					Signature = Signature,
					Security = Security,
					PrintPresets = PrintPresets,
					Version = Version,
					Compress = Compress,
					OptimizeMemory = OptimizeMemory,
					OptimizeMemoryLocation = OptimizeMemoryLocation,
					Resolution = _resolution,
					ImageQuality = ImageQuality,
					ImageInterpolation = ImageInterpolation,
					ConvertMetaToPng = ConvertMetaToPng,
					ExportBookmarks = ExportBookmarks,
					NeverEmbedFonts = NeverEmbedFonts,
					FontFallback = FontFallback,
					PageRange = pageRange,
					Options = Options,
				};
				service.Export(document, rs, stream);
			}
		}

		void IDocumentExport.Export(SectionDocument document, IOutputHtml outputHandler, string pageRange)
		{
			// Always throws; through this interface only the SectionDocument/Stream overloads do
			// work.
			throw new NotImplementedException("Can only be called from HtmlExport");
		}

		private static License GetLicense(Type type, object obj)
		{
			return LicenseManager.Validate(type, obj);
		}

		internal enum LicLevel
		{
			None,
			Standard,
			Professional,
		}

		/// <summary>
		/// Only Professional enables pro features; None and Standard both disable them, and the
		/// trial flag stays as it was.
		/// </summary>
		internal void SetLicLevel(LicLevel level)
		{
			IsProFeaturePermitted = level == LicLevel.Professional;
		}

		/// <summary>
		/// Evaluation grants pro features and also marks the license as a trial, which
		/// IsTrialLicense then reports.
		/// </summary>
		internal void SetEval()
		{
			IsProFeaturePermitted = true;
			_isTrial = true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsProFeaturePermitted { get; private set; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsTrialLicense => _isTrial;

		private volatile License _license;
		private LicenseException _licenseError;
		private bool _isTrial;

		/// <summary>
		/// Only LicenseException is caught and kept for Export to rethrow; any other exception
		/// leaves the constructor.
		/// </summary>
		private void ValidateLicense()
		{
			try
			{
				_license = GetLicense(typeof(PdfExport), this, out var pro, out _isTrial);
				IsProFeaturePermitted = pro;
			}
			catch (LicenseException ex)
			{
				_licenseError = ex;
			}
		}

		internal static License GetLicense(Type type, object obj, out bool isPro, out bool isTrial)
		{
			// These defaults are what callers get when LicenseManager returns no license: trial
			// true, pro false, return value null.
			isTrial = true;
			isPro = false;
			var lc = GetLicense(type, obj);
			if (lc == null)
				return null;
			isPro = PdfLicenseValidator.IsProLicensed(lc);
			isTrial = PdfLicenseValidator.IsTrial(lc);
			return lc;
		}

		private void ExportCore(SectionDocument document, Stream stream, String pageRange)
		{
			var rs = new Core.Export.Pdf.Section.PdfSettings();
			rs.ExportBookmarks = _exportBookmarks;
			// Matches by enum member name, ignoring case; if a name has no core counterpart,
			// Enum.Parse throws ArgumentException.
			rs.Version = (Core.Export.Pdf.Section.PdfVersion)Enum.Parse(typeof(Core.Export.Pdf.Section.PdfVersion), _version.ToString(), true);
			rs.NeverEmbedFonts = _neverEmbedFonts;
			rs.PrintOnOpen = _options.OnlyForPrint;

			// Turns the quality enum into the core's numeric scale: Lowest gives 1, Medium 60,
			// Highest 100, and any other value falls back to 60.
			switch (_imageQuality)
			{
				case ImageQuality.Lowest:
					rs.ImageQuality = 1;
					break;
				case ImageQuality.Medium:
					rs.ImageQuality = 60;
					break;
				case ImageQuality.Highest:
					rs.ImageQuality = 100;
					break;
				default:
					rs.ImageQuality = 60;
					break;
			}

			rs.Options.Title = _options.Title;
			rs.Options.Author = _options.Author;
			rs.Options.Subject = _options.Subject;
			rs.Options.Keywords = _options.Keywords;
			rs.Options.Application = _options.Application;
			rs.Options.FitWindow = _options.FitWindow;
			rs.Options.DisplayMode = _options.DisplayMode;
			rs.Options.HideMenubar = _options.HideMenubar;
			rs.Options.HideToolbar = _options.HideToolbar;
			rs.Options.CenterWindow = _options.CenterWindow;
			rs.Options.DisplayTitle = _options.DisplayTitle;
			rs.Options.HideWindowUI = _options.HideWindowUI;

			// Copies the per-instance Watermark field by field; the static WatermarkSettings is
			// not used on this path.
			rs.Watermark.PrintOnly = _watermark.PrintOnly;
			rs.Watermark.FontStyle = _watermark.FontStyle;
			rs.Watermark.Text = _watermark.Text;
			rs.Watermark.FontSize = _watermark.FontSize;
			rs.Watermark.FontName = _watermark.FontName;
			rs.Watermark.Color = _watermark.Color;
			rs.Watermark.Angle = _watermark.Angle;

			rs.Security.Encrypt = _security.Encrypt;
			rs.Security.Permissions = _security.Permissions;
			rs.Security.UserPassword = _security.UserPassword;
			rs.Security.OwnerPassword = _security.OwnerPassword;

			rs.PrintPresets.DuplexMode = _printPresets.DuplexMode;
			rs.PrintPresets.PageScaling = _printPresets.PageScaling;
			rs.PrintPresets.NumberOfCopies = _printPresets.NumberOfCopies;
			rs.PrintPresets.PrintPageRange = _printPresets.PrintPageRange;
			rs.PrintPresets.PaperSourceByPageSize = _printPresets.PaperSourceByPageSize;

			foreach (var a in _options.Attachments)
			{
				rs.Attachments.Add(new AttachmentInfo
				{
					Name = a.Name,
					MIMEType = a.MIMEType,
					CreationDate = a.CreationDate,
					ModificationDate = a.ModificationDate,
					Relationship = a.Relationship,
					Content = a.Content,
					Description = a.Description
				});
			}

			// Includes the custom-property entries that AddCustomProperties just added, copied
			// into new AdditionalMetadataInfo objects.
			foreach (var dynamicInfo in _options.AdditionalMetadata)
			{
				rs.AdditionalMetadata.Add(new AdditionalMetadataInfo
				{
					Value = dynamicInfo.Value,
					Key = dynamicInfo.Key,
					Namespace = dynamicInfo.Namespace
				});
			}
			// Missing optional signature parts leave the matching core fields null. The sign date
			// is formatted with the invariant culture, so the string does not depend on the
			// current thread's culture.
			rs.Signature.Location = _signature.Location?.Value;
			rs.Signature.Reason = _signature.Reason?.Value;
			rs.Signature.SignerName = _signature.DistinguishedName?.Value;
			rs.Signature.ContactInfo = _signature.Contact?.Value;
			rs.Signature.Certificate = _signature.Certificate;
			rs.Signature.SigningDateTime = _signature.SignDate?.Value.ToString(CultureInfo.InvariantCulture);
			rs.Signature.SignatureCertificationLevel = _signature.CertificationLevel;
			rs.Signature.SignatureFormat = _signature.SignatureFormat;
			rs.Signature.SignatureDigestAlgorithm = _signature.SignatureDigestAlgorithm;
			// With no TimeStamp set, the core timestamp fields keep whatever values PdfSettings
			// starts with.
			if (_signature.TimeStamp != null)
			{
				rs.Signature.TimeStamp.Password = _signature.TimeStamp.Password;
				rs.Signature.TimeStamp.UserName = _signature.TimeStamp.UserName;
				rs.Signature.TimeStamp.ServerUrl = _signature.TimeStamp.ServerUrl;
			}
			// VisibilityType is copied even without a Stamp; the other stamp fields are copied
			// only when a Stamp exists.
			rs.Signature.Stamp.VisibilityType = _signature.VisibilityType;
			if (_signature.Stamp != null)
			{
				rs.Signature.Stamp.Text = PdfSignatureHelper.PrepareText(_signature);
				rs.Signature.Stamp.ImageBytes = _signature.Stamp.Image?.Data;
				rs.Signature.Stamp.Font = _signature.Stamp.Font;
				rs.Signature.Stamp.Bounds = _signature.Stamp.Bounds;
				rs.Signature.Stamp.PageIndex = _signature.Stamp.PageIndex;
				rs.Signature.Stamp.TextColor = _signature.Stamp.TextColor;
				rs.Signature.Stamp.TextAlignment = _signature.Stamp.TextAlignment;
				rs.Signature.Stamp.TextRectangle = _signature.Stamp.TextRectangle;
				rs.Signature.Stamp.ImageAlignment = _signature.Stamp.ImageAlignment;
				rs.Signature.Stamp.ImageRectangle = _signature.Stamp.ImageRectangle;
			}

			 // Splits on both commas and semicolons without trimming or dropping empties. For
			 // example, "FontA, FontB;;FontC" gives "FontA", " FontB", "" and "FontC".
			 var fallbackFonts = (_fontFallbackList ?? string.Empty).Split(new[] {',', ';'}).ToArray();

			// A document's own FontResolver takes priority. Otherwise the delegate returns
			// GlobalFonts.Fonts unchanged unless it is the default FontsFactory. In that case it
			// builds a new factory with the pro flag, and that factory gets the fallback list only
			// when pro features are permitted.
			var fontsFactory = document.FontResolver != null 
				? new FontResolver.CustomDocumentFontsFactory(document.FontResolver)
				: new FontResolver.CustomDocumentFontsFactory(
					() =>
					{
						if (!(GlobalFonts.Fonts is Drawing.Core.FontsFactory))
							return GlobalFonts.Fonts;
						var isProFeaturePermitted = IsProFeaturePermitted;
						var fbf = IsProFeaturePermitted ? fallbackFonts : Enumerable.Empty<string>();
						var newDocumentFactory = new Drawing.Core.FontsFactory(isProFeaturePermitted, fbf);
						return newDocumentFactory;
					});

			var exportService = new Core.Export.Pdf.Section.PdfExport(fontsFactory, new Core.Export.Pdf.Section.PdfExport.ExportSettings() { LineBreaking = document.LineBreaking });
			// The dictionary exists only when bookmarks are exported. FilterByRange gets it along
			// with the range, and the same instance goes to the core exporter with the document's
			// bookmarks; without bookmark export, both are null.
			var dict = _exportBookmarks ? new Dictionary<int, int>() : null;
			var pages = PageRangeParser.FilterByRange(document.Pages, pageRange, dict);

			exportService.Export(pages, _exportBookmarks ? document.Bookmarks : null, dict, stream, rs);
		}
	}
}
