using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Pdf.Enums;
using GrapeCity.ActiveReports.Export.Pdf.Internal;
using GrapeCity.ActiveReports.Export.Pdf.Section.Signing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Document.Drawing.Internal;
using DateTime = System.DateTime;
using Color = System.Drawing.Color;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;
using LocalizedDescriptionAttribute = GrapeCity.ActiveReports.Export.Pdf.Internal.LocalizedDescriptionAttribute;
using DisplayNameResourceAttribute = GrapeCity.ActiveReports.Export.Pdf.Internal.DisplayNameResourceAttribute;

namespace GrapeCity.ActiveReports.Export.Pdf.Page
{
	/// <summary>
	/// Provides a set of properties that control PDF document export.
	/// </summary>
	/// <remarks>
	/// <para>Use <see cref="Settings"/> to get full control over export of ActiveReports report into PDF.</para>
	/// </remarks>
	[TypeConverter(typeof(SettingsTypeConverter))]
	public sealed partial class Settings : ISettings
	{
		static Settings()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources));
		}

		// Internal only members.
		/// <summary>
		/// Specifies whether the output should be compressed internally. Default is <see langword="true"/>.
		/// </summary>
		[DefaultValue(true)]
		[Description("Compression is turned on/off. Really.")]
		[DisplayName("Compression")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(BoolPropertyConverter))]
		internal bool Compression { get; set; } = true;
		/// <summary>
		/// Specifies whether draw report in TableLayout or FixedPlaceLayout. Default doesn't use.
		/// </summary>
		[DefaultValue(false)]
		[Description("FPL invisible property. Really.")]
		[DisplayName("FixedPageLayout")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(BoolPropertyConverter))]
		internal bool? FixedPageLayout { get; set; }

		int _endPage;
		int _startPage;
		private NameValueCollection _settings;
		private const int ALLOW_PRINTING = 0x804;
		private bool _pagination = true;
		private const string PurlOrgNamespace = "http://purl.org/dc/elements/1.1/";
		private const string AdobeXapNamespace = "http://ns.adobe.com/xap/1.0/";
		private const string AdobePdfNamespace = "http://ns.adobe.com/pdf/1.3/";
		private const string AdobePdfxNamespace = "http://ns.adobe.com/pdfx/1.3/";

		/// <summary>
		/// Gets or sets PDF recognized version.
		/// </summary>
		[DefaultValue(PdfVersion.Pdf14)]
		[LocalizedDescription("Desc_Version")]
		[DisplayNameResource("Version")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(PdfVersionEnumConverter))]
		public PdfVersion Version { get; set; } = PdfVersion.Pdf14;

		/// <summary>
		/// Gets or sets the name of document to be added before the report in the rendered PDF.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_PrependedDocument")]
		[DisplayNameResource("PrependedDocumentName")]
		[Editor(
			"System.Windows.Forms.Design.FileNameEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
		]
		public string DocumentToAddBeforeReport { get; set; } = "";

		/// <summary>
		/// Gets or sets the name of document to be added after the report in the rendered PDF.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_AppendedDocument")]
		[DisplayNameResource("AppendedDocumentName")]
		[Editor(
			"System.Windows.Forms.Design.FileNameEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
		]
		public string DocumentToAddAfterReport { get; set; } = "";

		/// <summary>
		/// Gets or sets the title of the rendered document.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_Title")]
		[DisplayNameResource("TitleName")]
		public string Title { get; set; } = "";

		/// <summary>
		/// Gets or sets the name of the author of the rendered document.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_Author")]
		[DisplayNameResource("AuthorName")]
		public string Author { get; set; } = "";

		/// <summary>
		/// Gets or sets the subject of the rendered document.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_Subject")]
		[DisplayNameResource("SubjectName")]
		public string Subject { get; set; } = "";

		/// <summary>
		/// Gets or sets the keywords of the rendered document.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_Keywords")]
		[DisplayNameResource("KeywordsName")]
		public string Keywords { get; set; } = "";

		/// <summary>
		/// Gets or sets the name of the application to be stored in the Creator field of metadata.
		/// </summary>
		[DefaultResource("ApplicationDefault")]
		[LocalizedDescription("Desc_Application")]
		[DisplayNameResource("ApplicationName")]
		public string Application { get; set; } = Resources.ApplicationDefault;

		/// <summary>
		/// Gets or sets the horizontal resolution.
		/// </summary>
		[DefaultValue(300f)]
		[LocalizedDescription("Desc_DpiX")]
		[DisplayNameResource("DpiXName")]
		public float DpiX { get; set; } = 300f;

		/// <summary>
		/// Gets or sets the vertical resolution.
		/// </summary>
		[DefaultValue(300f)]
		[LocalizedDescription("Desc_DpiY")]
		[DisplayNameResource("DpiYName")]
		public float DpiY { get; set; } = 300f;

		/// <summary>
		/// Gets or sets the bottom page margin.
		/// </summary>
		/// <remarks>Can be removed in future versions.</remarks>
		[Obsolete("Can be removed in future versions.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue("")]
		public string MarginBottom { get; set; } = "";

		/// <summary>
		/// Gets or sets the top page margin.
		/// </summary>
		/// <remarks>Can be removed in future versions.</remarks>
		[Obsolete("Can be removed in future versions.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue("")]
		public string MarginTop { get; set; } = "";

		/// <summary>
		/// Gets or sets the left page margin.
		/// </summary>
		/// <remarks>Can be removed in future versions.</remarks>
		[Obsolete("Can be removed in future versions.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue("")]
		public string MarginLeft { get; set; } = "";

		/// <summary>
		/// Gets or sets the right page margin.
		/// </summary>
		/// <remarks>Can be removed in future versions.</remarks>
		[Obsolete("Can be removed in future versions.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue("")]
		public string MarginRight { get; set; } = "";

		/// <summary>
		/// Gets or sets the page height of output document.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_PageHeight")]
		[DisplayNameResource("PageHeightName")]
		public string PageHeight { get; set; } = "";

		/// <summary>
		/// Gets or sets the page width of output document.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_PageWidth")]
		[DisplayNameResource("PageWidthName")]
		public string PageWidth { get; set; } = "";

		/// <summary>
		/// Gets or sets the LinkProvider property.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_LinkProvider")]
		[DisplayNameResource("LinkProviderName")]
		internal string LinkProvider { get; set; } = "";

		/// <summary>
		/// Specifies whether fonts should be embedded in the output PDF.
		/// </summary>
		[DefaultValue(FontEmbedding.Partial)]
		[LocalizedDescription("Desc_EmbedFonts")]
		[DisplayNameResource("EmbedFontsName")]
		public FontEmbedding EmbedFonts { get; set; } = FontEmbedding.Partial;

		/// <summary>
		/// Gets or sets the settings of the PDF security handler to be used in the root <c>Encrypt</c> dictionary.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_OwnerPassword")]
		[DisplayNameResource("OwnerPasswordName")]
		public string OwnerPassword { get; set; } = "";

		/// <summary>
		/// Gets or sets the settings of the PDF security handler to be used in the root <c>Encrypt</c> dictionary.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_UserPassword")]
		[DisplayNameResource("UserPasswordName")]
		public string UserPassword { get; set; } = "";

		/// <summary>
		/// Gets or sets the settings of the PDF security handler to be used in the root <c>Encrypt</c> dictionary.
		/// </summary>
		[DefaultValue(PdfPermissions.Default)]
		[LocalizedDescription("Desc_Permissions")]
		[DisplayNameResource("PermissionsName")]
		public PdfPermissions Permissions { get; set; } = PdfPermissions.Default;

		/// <summary>
		/// Gets or sets the settings of the PDF security handler to be used in the root <c>Encrypt</c> dictionary.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(false)]
		[Obsolete]
		[LocalizedDescription("Desc_Use128Bit")]
		[DisplayNameResource("Use128BitName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		public bool Use128Bit { get; set; } = true;

		/// <summary>
		/// Gets or sets the text of watermark.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_WatermarkTitle")]
		[DisplayNameResource("WatermarkTitleName")]
		public string WatermarkTitle { get; set; } = "";

		/// <summary>
		/// Gets or sets the font name which used to render the watermark text.
		/// </summary>
		[Editor(
			"System.Drawing.Design.FontNameEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
		 LocalizedDescription("Desc_WatermarkFont"),
		 DisplayNameResource("WatermarkFontName"),
		 TypeConverter(typeof(FontNameConverter))]
		public string WatermarkFontName { get; set; } = SettingNames.DefaultFontName;

		/// <summary>
		/// Gets or sets the text size in points.
		/// </summary>
		[LocalizedDescription("Desc_WatermarkFontSize")]
		[DisplayNameResource("WatermarkFontSize")]
		public float WatermarkFontSize { get; set; } = SettingNames.DefaultFontSize;

		/// <summary>
		/// Gets or sets the watermark text style.
		/// </summary>
		[LocalizedDescription("Desc_WatermarkFontStyle")]
		[DisplayNameResource("WatermarkFontStyle")]
		public FontStyle WatermarkFontStyle { get; set; } = SettingNames.DefaultFontStyle;

		/// <summary>
		/// Gets or sets the watermark text color. Default is <see cref="Color.Gray"/>.
		/// </summary>
		[DefaultValue(typeof(Color), "Color.Gray")]
		[LocalizedDescription("Desc_WatermarkColor")]
		[DisplayNameResource("WatermarkColorName")]
		public Color WatermarkColor { get; set; } = Color.Gray;

		/// <summary>
		/// Gets or sets the settings used by the print dialog box when the print option
		/// is choosen from the Acroboat file menu. Use only if <see cref="PrintOnOpen"/> set to <see langword="true"/>.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[LocalizedDescription("Desc_PrintPresets")]
		[DisplayNameResource("PrintPresetsName")]
		public PrintPresets PrintPresets { get; set; } = SettingNames.DefaultPrintPresets;

		/// <summary>
		///  Name for signature's font custom text.
		/// </summary>
		[Browsable(false)]
		public string SignatureStampFontName { get; set; } = SettingNames.DefaultFontName;
		/// <summary>
		/// Specifies signature's font custom text size.
		/// </summary>
		[Browsable(false)]
		public float SignatureStampFontSize { get; set; } = SettingNames.DefaultFontSize;
		/// <summary>
		/// Specifies signature's font custom text style.
		/// </summary>
		[Browsable(false)]
		public FontStyle SignatureStampFontStyle { get; set; } = SettingNames.DefaultFontStyle;

		/// <summary>
		/// Additional XMP metadata inserted into XMP stream.
		/// </summary>
		[Browsable(false)]
		public List<AdditionalMetadataInfo> AdditionalMetadata { get; } = new List<AdditionalMetadataInfo>();

		/// <summary>
		/// Attachments added to the document.
		/// </summary>
		[Browsable(false)]
		public List<AttachmentInfo> Attachments { get; } = new List<AttachmentInfo>();

		/// <summary>
		/// Custom properties.
		/// </summary>
		[Browsable(false)]
		public List<CustomProperty> CustomProperties { get; } = new List<CustomProperty>();

		/// <summary>
		/// Initializes structure <see cref="Settings"/>.
		/// </summary>
		public Settings()
		{
			FallbackFonts = Resources.FontFallbackDefault;
			NeverEmbedFonts = Resources.NeverEmbedFontsDefault;
		}

		#region Annotations

		/// <summary>
		/// Gets or sets a value indicating whether to hide the viewer application's tool bars when the document is active.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_HideToolbar")]
		[DisplayNameResource("HideToolbarName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		public bool HideToolbar { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether to hide the viewer application's menu bar when the document is active.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_HideMenuBar")]
		[DisplayNameResource("HideMenubarName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		public bool HideMenubar { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether to hide user interface elements in the document's window
		/// (such as scroll bars and navigation controls), leaving only the document's contents displayed.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_HideWindowUI")]
		[DisplayNameResource("HideWindowUIName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		public bool HideWindowUI { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether to resize the document's window to fit the size of the first page displayed.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_FitWindow")]
		[DisplayNameResource("FitWindowName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		public bool FitWindow { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether to position the document's window in the center of the screen.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_CenterWindow")]
		[DisplayNameResource("CenterWindowName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		public bool CenterWindow { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating whether the window's title bar should display
		/// the document title taken from the title metadata entry.
		/// If <see langword="false"/>, the title bar should instead display the name of the PDF file containing the document.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_DisplayTitle")]
		[DisplayNameResource("DisplayTitleName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		public bool DisplayTitle { get; set; } = false;

		/// <summary>
		/// Gets or sets a value indicating how the document should be displayed when opened.
		/// </summary>
		[DefaultValue(DisplayMode.None)]
		[LocalizedDescription("Desc_DisplayMode")]
		[DisplayNameResource("DisplayModeName")]
		public DisplayMode DisplayMode { get; set; } = DisplayMode.None;


		/// <summary>
		/// Gets or sets a value indicating whether to show the Print dialog box when the document is opened.
		/// Print dialog box will open without any additional modules or plug-ins in Acrobat Reader version 6 or later.
		/// 
		/// When the <see cref="PrintPresets"/> property is set to non-empty value, then printing will be configured
		/// via "PrintScaling" entry of the Adobe extension to the Viewer Preferences dictionary. This option works
		/// in Acrobat Reader version 8.1 or later.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_PrintOnOpen")]
		[DisplayNameResource("PrintOnOpenName")]
		public bool PrintOnOpen { get; set; } = false;

		#endregion

		#region Page

		/// <summary>
		/// Gets or sets a value indicating how to interpolate bitmaps when enlarging them in exported PDF.
		/// </summary>
		[DefaultValue(ImageInterpolation.None)]
		[LocalizedDescription("Desc_ImageInterpolation")]
		[DisplayNameResource("ImageInterpolationName")]
		[TypeConverter(typeof(EnumConverter))]
		public ImageInterpolation ImageInterpolation { get; set; }

		/// <summary>
		/// Gets or sets the end page number of the rendered document.
		/// </summary>
		/// <exception cref="ArgumentException">Thrown when the setter value is incorrect
		/// (less than <see cref="StartPage"/>, non zero).</exception>
		[DefaultValue(0)]
		[LocalizedDescription("Desc_EndPage")]
		[DisplayNameResource("EndPageName")]
		public int EndPage
		{
			get { return _endPage; }
			set
			{
				// 0 means "no end page" and is always accepted. Any other value must not be below
				// the current StartPage, so when narrowing a range, set StartPage before EndPage.
				if ((value < _startPage) && (value != 0))
					throw new ArgumentException(Resources.LastPageLessStartPage);
				_endPage = value;
			}
		}

		/// <summary>
		/// Gets or sets the start page number of the rendered document.
		/// </summary>
		/// <exception cref="ArgumentException">Thrown when the setter value is incorrect
		/// (greater than <see cref="EndPage"/>, non zero).</exception>
		[DefaultValue(0)]
		[LocalizedDescription("Desc_StartPage")]
		[DisplayNameResource("StartPageName")]
		public int StartPage
		{
			get { return _startPage; }
			set
			{
				// StartPage is checked only when both it and EndPage are non-zero. With EndPage =
				// 0, any start page is accepted.
				if ((value > _endPage) && (value != 0) && (_endPage != 0))
					throw new ArgumentException(Resources.StartPageOverEndPage);
				_startPage = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to render pages with pagination.
		/// </summary>
		[DefaultValue(true)]
		[LocalizedDescription("Desc_Pagination")]
		[DisplayNameResource("PaginationName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[CplOnly]
		public bool Pagination
		{
			// When FixedPageLayout is true, Pagination always reads true; the stored value is kept
			// and takes effect again once FixedPageLayout is false or null.
			get => FixedPageLayout.HasValue && FixedPageLayout.Value ? true : _pagination;
			set => _pagination = value;
		}

		#endregion

		#region Encryption

		/// <summary>
		/// Gets or sets a value indicating whether the document will be encrypted.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_Encrypt")]
		[DisplayNameResource("EncryptName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		public bool Encrypt { get; set; } = false;

		/// <summary>
		/// Builds the permission word for the encryption dictionary from Permissions; the value is
		/// cast to int, so the high bits set below make it negative.
		/// </summary>
		internal int GetWritablePermissions()
		{
			uint perms = (uint) Permissions;
			// The two lowest bits are cleared whatever the Permissions flags hold.
			perms &= ~3u;
			// Bits 0x40 and 0x80 are always set.
			perms |= 0xC0;
			// All bits from 0x1000 upward are always set, whatever Permissions holds.
			perms |= 0xfffff000;
			// When bit 4 is set, ALLOW_PRINTING (0x804) is also added. For example, Permissions of
			// 0x4 gives 0x4 | 0xC0 | 0xFFFFF000 | 0x804 = 0xFFFFF8C4, which is returned as a
			// negative int.
			if ((perms & 4) != 0) perms |= ALLOW_PRINTING;
			return (int) perms;
		}
		#endregion

		#region PrintLayoutMode

		/// <summary>
		/// Gets or sets the print layout mode of the document.
		/// </summary>
		[DefaultValue(default(PrintLayoutMode))]
		[LocalizedDescription("Desc_PrintLayoutMode")]
		[DisplayNameResource("PrintLayoutModeName")]
		public PrintLayoutMode PrintLayoutMode { get; set; }

		#endregion

		#region Watermark

		/// <summary>
		/// Gets or sets the watermark visible during print or screen viewing. Default is <see langword="false"/>.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_WatermarkPrintOnly")]
		[DisplayNameResource("WatermarkPrintOnly")]
		public bool WatermarkPrintOnly { get; set; }

		/// <summary>
		/// Gets or sets the rotation angle of the watermark in degrees.
		/// </summary>
		[DefaultValue(0f)]
		[LocalizedDescription("Desc_WatermarkAngle")]
		[DisplayNameResource("WatermarkAngleName")]
		public float WatermarkAngle { get; set; }

		#endregion

		#region Other

		/// <summary>
		/// Gets or sets a value indicating whether to fit document pages to real printer size when printing.
		/// </summary>
		[DefaultValue(false)]
		[LocalizedDescription("Desc_SizeToFit")]
		[DisplayNameResource("SizeToFitName")]
		[TypeConverter(typeof(BoolPropertyConverter))]
		public bool SizeToFit { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the fonts that will be used as fallback.
		/// </summary>
		[DefaultField("FontFallbackDefault", typeof(string))]
		[LocalizedDescription("Desc_FallbackFonts")]
		[DisplayNameResource("FallbackFontsName")]
		public string FallbackFonts { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the fonts that will be been rendered as vector instead of embedding.
		/// </summary>
		[DefaultField("NeverEmbedFontsDefault", typeof(string))]
		[LocalizedDescription("Desc_NeverEmbedFonts")]
		[DisplayNameResource("NeverEmbedFontsName")]
		public string NeverEmbedFonts { get; set; }
		#endregion

		[Browsable(false)]
		public SignatureFormat SignatureFormat { get; set; }
		[Browsable(false)]
		public SignatureDigestAlgorithm SignatureDigestAlgorithm { get; set; }
		[Browsable(false)]
		public string SignatureCertificateFileName { get; set; }
		[Browsable(false)]
		public string SignatureCertificatePassword { get; set; }
		[Browsable(false)]
		public CertificationLevel? SignatureCertificationLevel { get; set; }
		[Browsable(false)]
		[DefaultValue(VisibilityType.Invisible)]
		public VisibilityType SignatureVisibilityType { get; set; }
		[Browsable(false)]
		public string SignatureSignDate { get; set; }
		[Browsable(false)]
		public SignatureField<string> SignatureContact { get; set; }
		[Browsable(false)]
		public string SignatureReason { get; set; }
		[Browsable(false)]
		public string SignatureLocation { get; set; }
		[Browsable(false)]
		public TimeStamp SignatureTimeStamp { get; set; }
		[Browsable(false)]
		public bool? SignatureNameShowLabel { get; set; }
		[Browsable(false)]
		public bool? SignatureNameVisible { get; set; }
		[Browsable(false)]
		public bool? SignatureDistinguishedShowLabel { get; set; }
		[Browsable(false)]
		public bool? SignatureDistinguishedNameVisible { get; set; }
		[Browsable(false)]
		public string SignatureStampImageFileName { get; set; }
		[Browsable(false)]
		public RectangleF? SignatureStampBounds { get; set; }
		[Browsable(false)]
		public RectangleF? SignatureStampTextRectangle { get; set; }
		[Browsable(false)]
		public RectangleF? SignatureStampImageRectangle { get; set; }
		[Browsable(false)]
		public Alignment? SignatureStampTextAlignment { get; set; }
		[Browsable(false)]
		public Alignment? SignatureStampImageAlignment { get; set; }
		[Browsable(false)]
		public Color? SignatureStampTextColor { get; set; }
		[Browsable(false)]
		public int? SignatureStampPageIndex { get; set; }
		[Browsable(false)]
		public string SignatureStampCustomText { get; set; }

		internal bool IsPdfA => IsPdfA1 || IsPdfA2 || IsPdfA3;
		internal bool IsPdfA1 => Version == PdfVersion.PDFA1a || Version == PdfVersion.PDFA1b;
		internal bool IsPdfA2 => Version == PdfVersion.PDFA2a || Version == PdfVersion.PDFA2u || Version == PdfVersion.PDFA2b;
		internal bool IsPdfA3 => Version == PdfVersion.PDFA3a || Version == PdfVersion.PDFA3u || Version == PdfVersion.PDFA3b;
		internal bool IsPdfUA => Version == PdfVersion.PDFUA1;

		#region Application Settings

		/// <summary>
		/// Reads one named setting as T. A null or empty entry gives defval.
		/// </summary>
		private static T GetValue<T>(NameValueCollection settings, string name, T defval)
		{
			var value = settings[name];
			if (string.IsNullOrEmpty(value))
				return defval;
			var type = typeof(T);
			// Enum names are matched ignoring case. A name that is not defined throws
			// ArgumentException, which is not caught here and goes to the caller.
			if (type.IsEnum)
				return (T)Enum.Parse(type, value, true);
			try
			{
				// Uses invariant culture, so "12.5" parses the same on every machine. Only format
				// and overflow errors fall back to defval.
				return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{ }
			catch (OverflowException)
			{ }
			return defval;
		}
		
		/// <summary>
		/// Flattens every public instance property to text. The same collection object is reused
		/// and overwritten on each call, so callers share one instance.
		/// </summary>
		NameValueCollection ISettings.GetSettings()
		{
			var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
			if (_settings == null)
				_settings = new NameValueCollection();
			foreach (var pi in properties)
			{
				// Colors are stored as their signed ARGB integer; ParseColor reads that number
				// back first. Color.Gray, for example, becomes -8355712.
				if (pi.PropertyType == typeof(Color) || pi.PropertyType == typeof(Color?))
				{
					var color = (Color?)pi.GetValue(this, null);
					// Convert.ToString without a culture uses the current culture here. The float
					// writes further down pass InvariantCulture explicitly.
					_settings.Set(pi.Name, color.HasValue ? Convert.ToString(color.Value.ToArgb()) : string.Empty);
				}
				else
				{
					_settings.Set(pi.Name, Convert.ToString(pi.GetValue(this, null), CultureInfo.InvariantCulture));
				}
			}

			//process separate
			_settings[SettingNames.WaterMarkFontName] = WatermarkFontName;
			_settings[SettingNames.WaterMarkFontStyle] = WatermarkFontStyle.ToString();
			_settings[SettingNames.WaterMarkFontSize] = WatermarkFontSize.ToString(CultureInfo.InvariantCulture);
			// Writes the computed stamp text, not only the property value. PrepareStampText may
			// read the certificate file when SignatureStampCustomText is empty.
			_settings[SettingNames.SignatureStampCustomText] = PrepareStampText();
			_settings[SettingNames.SignatureStampFontName] = SignatureStampFontName;
			_settings[SettingNames.SignatureStampFontStyle] = SignatureStampFontStyle.ToString();
			_settings[SettingNames.SignatureStampFontSize] = SignatureStampFontSize.ToString(CultureInfo.InvariantCulture);
			_settings[SettingNames.PrintPresetsPageScaling] = PrintPresets.PageScaling.ToString();
			_settings[SettingNames.PrintPresetsDuplexMode] = PrintPresets.DuplexMode.ToString();
			_settings[SettingNames.PrintPresetsPaperSourceByPageSize] = PrintPresets.PaperSourceByPageSize.ToString();
			_settings[SettingNames.PrintPresetsPrintPageRange] = PrintPresets.PrintPageRange;
			// NumberOfCopies is written as its integer value; ApplyPrintPresetsSettings reads it
			// back with int.Parse.
			_settings[SettingNames.PrintPresetsNumberOfCopies] = ((int)PrintPresets.NumberOfCopies).ToString(CultureInfo.InvariantCulture);
			_settings[SettingNames.SignatureCertificateFileName] = SignatureCertificateFileName;
			_settings[SettingNames.SignatureCertificatePassword] = SignatureCertificatePassword;
			_settings[SettingNames.SignatureSignDate] = SignatureSignDate;
			_settings[SettingNames.SignatureLocation] = SignatureLocation;
			_settings[SettingNames.SignatureReason] = SignatureReason;
			// Without a contact, no contact keys are written, so an earlier value left in the
			// reused collection stays in place.
			if (SignatureContact != null)
			{
				_settings[SettingNames.SignatureContact] = SignatureContact.Value;
				_settings[SettingNames.SignatureContactVisible] = SignatureContact.Visible.ToString();
				_settings[SettingNames.SignatureContactShowLabel] = SignatureContact.ShowLabel.ToString();
			}
			_settings[SettingNames.LinkProvider] = LinkProvider;
			// The list property was written above as a type name by the reflection pass. It is
			// removed here, and the serializer then writes the items as indexed keys.
			_settings.Remove(nameof(CustomProperties));
			CustomPropertiesSerializer.UpdateSettings(_settings, CustomProperties);
			_settings.Remove(nameof(AdditionalMetadata));
			AdditionalMetadataSerializer.UpdateSettings(_settings, AdditionalMetadata);
			_settings.Remove(nameof(Attachments));
			AttachmentsSerializer.UpdateSettings(_settings, Attachments);
			// Compression is internal, so the public-only reflection pass skips it; it is written
			// here so that ApplySettings, which also reads non-public properties, can restore it.
			_settings[nameof(Compression)] = Compression.ToString();
			//end

			return _settings;
		}

		/// <summary>
		/// Applies settings to current renderer.
		/// </summary>
		/// <param name="settings"></param>
		public void ApplySettings(NameValueCollection settings)
		{
			// Copies the input so that the removals below never touch the caller's collection. A
			// null input behaves like an empty one.
			settings = settings != null ? new NameValueCollection(settings) : new NameValueCollection();

			//process separate
			//watermark
			string fontName;
			float fontSize;
			FontStyle fontStyle;
			// The combined font entry, when present, is parsed with the separate name, size and
			// style keys as fallbacks. A blank name falls back to the default font.
			ParseFont(settings[SettingNames.WaterMarkFont],
				out fontName, string.IsNullOrWhiteSpace(settings[SettingNames.WaterMarkFontName])
					? SettingNames.DefaultFontName
					: settings[SettingNames.WaterMarkFontName],
				out fontSize, GetValue(settings, SettingNames.WaterMarkFontSize, SettingNames.DefaultFontSize),
				out fontStyle, GetValue(settings, SettingNames.WaterMarkFontStyle, SettingNames.DefaultFontStyle));
			WatermarkFontName = fontName;
			WatermarkFontSize = fontSize;
			WatermarkFontStyle = fontStyle;
			// The combined key is removed once parsed, so it is not handled again as a property
			// value.
			settings.Remove(SettingNames.WaterMarkFont);
			//signature
			ParseFont(settings[SettingNames.SignatureStampFont],
				out fontName, string.IsNullOrWhiteSpace(settings[SettingNames.SignatureStampFontName])
					? SettingNames.DefaultFontName
					: settings[SettingNames.SignatureStampFontName],
				out fontSize, GetValue(settings, SettingNames.SignatureStampFontSize, SettingNames.DefaultFontSize),
				out fontStyle, GetValue(settings, SettingNames.SignatureStampFontStyle, SettingNames.DefaultFontStyle));
			SignatureStampFontName = fontName;
			SignatureStampFontSize = fontSize;
			SignatureStampFontStyle = fontStyle;
			settings.Remove(SettingNames.SignatureStampFont);
			//end

			var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty);
			foreach (var pi in properties)
			{
				var value = settings.Get(pi.Name);
				var propIsRef = pi.PropertyType != typeof (string) && pi.PropertyType.IsClass;
				// Empty values are skipped for value types and strings. Class-typed properties
				// still go through, because their handlers read their own keys.
				if (string.IsNullOrEmpty(value) && !propIsRef)
					continue;
				try
				{
					if (pi.PropertyType == typeof(bool) || pi.PropertyType == typeof(bool?))
					{
						// This branch also covers bool? properties. Their empty values were
						// skipped above, so a nullable property cannot be reset to null through
						// settings.
						pi.SetValue(this, Convert.ToBoolean(value), null);
					}
					else if (pi.PropertyType == typeof(int) || pi.PropertyType == typeof(int?))
					{
						// EndPage and StartPage go through their validating setters. StartPage is
						// listed after EndPage, so a StartPage above the new EndPage throws
						// ArgumentException, is swallowed, and the old start page is kept.
						pi.SetValue(this, Convert.ToInt32(value), null);
					}
					else if (pi.PropertyType == typeof(float))
					{
						// Parsed with the invariant culture, matching the invariant formatting
						// used when the value is written, such as "300.5".
						pi.SetValue(this, Convert.ToSingle(value, CultureInfo.InvariantCulture), null);
					}
					else if (pi.PropertyType == typeof(PdfVersion))
					{
						pi.SetValue(this, Enum.Parse(typeof(PdfVersion), value, true), null);
					}
					else if (pi.PropertyType == typeof(FontStyle))
					{
						pi.SetValue(this, Enum.Parse(typeof(FontStyle), value, true), null);
					}
					else if (pi.PropertyType == typeof(FontWeight))
					{
						pi.SetValue(this, Enum.Parse(typeof(FontWeight), value, true), null);
					}
					else if (pi.PropertyType == typeof(FontDecoration))
					{
						pi.SetValue(this, Enum.Parse(typeof(FontDecoration), value, true), null);
					}
					else if (pi.PropertyType == typeof(SignatureFormat))
					{
						pi.SetValue(this, Enum.Parse(typeof(SignatureFormat), value, true), null);
					}
					else if (pi.PropertyType == typeof(SignatureDigestAlgorithm))
					{
						pi.SetValue(this, Enum.Parse(typeof(SignatureDigestAlgorithm), value, true), null);
					}
					else if (pi.PropertyType == typeof(ImageInterpolation))
					{
						pi.SetValue(this, Enum.Parse(typeof(ImageInterpolation), value, true), null);
					}
					else if (pi.PropertyType == typeof(DisplayMode))
					{
						pi.SetValue(this, Enum.Parse(typeof(DisplayMode), value, true), null);
					}
					else if (pi.PropertyType == typeof(PdfPermissions))
					{
						// Permissions may arrive as a comma-separated list of flag names, as
						// Enum.ToString writes them. Each name is OR-ed into the result, ignoring
						// case.
						var values = value.Split(new[] { ',' });
						PdfPermissions perm = PdfPermissions.None;
						foreach (var p in values)
						{
							perm |= (PdfPermissions)Enum.Parse(typeof(PdfPermissions), p.Trim(), true);
						}

						pi.SetValue(this, perm, null);
					}
					else if (pi.PropertyType == typeof(PrintLayoutMode))
					{
						pi.SetValue(this, Enum.Parse(typeof(PrintLayoutMode), value, true), null);
					}
					else if (pi.PropertyType == typeof(Color) || pi.PropertyType == typeof(Color?))
					{
						pi.SetValue(this, ParseColor(value), null);
					}
					else if (pi.PropertyType == typeof(SignatureField<string>))
					{
						if (pi.Name.Equals("SignatureContact"))
							ApplySignatureContactSettings(settings);
					}
					else if (pi.PropertyType == typeof(TimeStamp))
					{
						ApplySignatureTimeStampSettings(settings);
					}
					else if (pi.PropertyType == typeof(RectangleF?))
					{
						// Matches RectangleF.ToString output, for example
						// "{X=1,Y=2,Width=30,Height=40}". A value that does not match is ignored
						// silently.
						var regex =
							new Regex(@"\{X=(?<xValue>[0-9+-.,]+?),Y=(?<yValue>[0-9+-.,]+?),Width=(?<widthValue>[0-9+-.,]+?),Height=(?<heightValue>[0-9+-.,]+?)\}");
						var matches = regex.Match(value);
						if (matches.Success)
						{
							// float.Parse here uses the current culture.
							var rect = new RectangleF(float.Parse(matches.Result("${xValue}")), float.Parse(matches.Result("${yValue}")),
									float.Parse(matches.Result("${widthValue}")), float.Parse(matches.Result("${heightValue}")));
							if (pi.Name.Equals("SignatureStampBounds"))
							{
								SignatureStampBounds = rect;
							}
							else if (pi.Name.Equals("SignatureStampTextRectangle"))
							{
								SignatureStampTextRectangle = rect;
							}
							else if (pi.Name.Equals("SignatureStampImageRectangle"))
							{
								SignatureStampImageRectangle = rect;
							}
						}
					}
					else if (pi.PropertyType == typeof(Alignment?))
					{
						var align = (Alignment)Enum.Parse(typeof(Alignment), value, true);
						if (pi.Name.Equals("SignatureStampTextAlignment"))
							SignatureStampTextAlignment = align;
						else if (pi.Name.Equals("SignatureStampImageAlignment"))
							SignatureStampImageAlignment = align;
					}
					else if (pi.PropertyType == typeof(VisibilityType))
					{
						// Any property of this type is written to SignatureVisibilityType,
						// whatever its name.
						SignatureVisibilityType = (VisibilityType)Enum.Parse(typeof(VisibilityType), value, true);
					}
					else if (pi.PropertyType == typeof(CertificationLevel?))
					{
						// Any property of this type is written to SignatureCertificationLevel,
						// whatever its name.
						SignatureCertificationLevel = (CertificationLevel)Enum.Parse(typeof(CertificationLevel), value, true);
					}
					else if (pi.PropertyType == typeof(FontEmbedding))
					{
						// A boolean value is also accepted: true maps to NeverEmbed and false maps
						// to Partial.
						if (bool.TryParse(value, out var s))
							EmbedFonts = s ? FontEmbedding.NeverEmbed : FontEmbedding.Partial;
						else
							EmbedFonts = (FontEmbedding)Enum.Parse(typeof (FontEmbedding), value, true);
					}
					else if (pi.PropertyType == typeof(PrintPresets))
					{
						// Class-typed properties reach this branch even when their own value is
						// empty, so the presets are rebuilt on every call.
						ApplyPrintPresetsSettings(settings);
					}
					else if (pi.SetMethod != null)
					{
						pi.SetValue(this, value, null);
					}
				}
				catch (FormatException)
				{ }
				catch (InvalidCastException)
				{ }
				catch (ArgumentException)
				{ }
			}

			var linkNavStr = settings.Get(SettingNames.LinkProvider);
			// An explicitly empty LinkProvider still overwrites the current value; only a missing
			// key leaves it unchanged.
			if (linkNavStr != null)
			{
				LinkProvider = linkNavStr;
			}

			//process separate
			SignatureStampCustomText = PrepareStampText();
			SetAttachmentsSettings(settings);
			SetAdditionalMetadataSettings(settings);
			SetCustomPropertiesSettings(settings);
			// Keeps the copied collection, so a later GetSettings starts from these entries,
			// including keys that are not properties.
			_settings = settings;
		}

		/// <summary>
		/// Rebuilds Attachments from keys named AttachmentFileName, AttachmentFileName1,
		/// AttachmentFileName2, and so on. Index 0 has no suffix.
		/// </summary>
		private void SetAttachmentsSettings(NameValueCollection settings)
		{
			Attachments.Clear();
			// ToDictionary would throw on a null key, which NameValueCollection permits.
			var settingsAll = settings.AllKeys.ToDictionary(t => t, t => settings[t]);

			for (int i = 0;; i++)
			{
				var suffix = i > 0 ? i.ToString() : string.Empty;

				// Reading stops at the first index that lacks a name or content entry, so a gap in
				// the numbering drops every later attachment.
				if (!settingsAll.TryGetValue($"AttachmentFileName{suffix}", out var name) ||
				    !settingsAll.TryGetValue($"AttachmentFileContent{suffix}", out var content))
					break;

				// The content is stored as the UTF-8 bytes of the text value.
				var attachment = new AttachmentInfo{ Name = name, Content = Encoding.UTF8.GetBytes(content) };
				if (settingsAll.TryGetValue($"AttachmentFileMimeType{suffix}", out string mimeType))
					attachment.MIMEType = mimeType;
				if (settingsAll.TryGetValue($"AttachmentFileCreationDate{suffix}", out var creationDate))
					attachment.CreationDate = PdfStringToDateTime(creationDate);
				if (settingsAll.TryGetValue($"AttachmentFileModificationDate{suffix}", out var modificationDate))
					attachment.ModificationDate = PdfStringToDateTime(modificationDate);
				if (settingsAll.TryGetValue($"AttachmentFileRelationship{suffix}", out var relationship) && 
						!string.IsNullOrEmpty(relationship) && Enum.TryParse<Relationship>(relationship, true, out var r))
					attachment.Relationship = r;
				if (settingsAll.TryGetValue($"AttachmentFileDescription{suffix}", out var description))
					attachment.Description = description;

				Attachments.Add(attachment);
			}
		}

		private DateTime? PdfStringToDateTime(string pdfString)
		{
			// Substring(2) drops a two-character prefix, such as "D:", in front of the date. A
			// string shorter than two characters throws.
			if (DateTime.TryParseExact(pdfString.Substring(2), "yyyyMMddHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date))
				return date;
			// The second attempt accepts a PDF-style offset such as "+05'00'". The trailing quote
			// is removed and the inner one becomes a colon, giving "+05:00" for zzz.
			if (DateTime.TryParseExact(pdfString.Substring(2).TrimEnd('\'').Replace('\'', ':'), "yyyyMMddHHmmsszzz", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out date))
				return date;
			return null;
		}

		/// <summary>
		/// Reads entries in the same indexed name/value pattern, stopping at the first missing
		/// pair.
		/// </summary>
		private void SetCustomPropertiesSettings(NameValueCollection settings)
		{
			CustomProperties.Clear();
			var settingsAll = settings.AllKeys.ToDictionary(t => t, t => settings[t]);

			for (int i = 0; ; i++)
			{
				var suffix = i > 0 ? i.ToString() : string.Empty;

				if (!settingsAll.TryGetValue($"CustomPropertyName{suffix}", out var name) ||
						!settingsAll.TryGetValue($"CustomPropertyValue{suffix}", out var value))
					break;
				var customProperty = new CustomProperty { Name = name, Value = value };
				CustomProperties.Add(customProperty);
			}
		}

		/// <summary>
		/// Each metadata entry needs all three keys at the same index. An unknown namespace throws
		/// ArgumentException from FromStringValue, which is not caught.
		/// </summary>
		private void SetAdditionalMetadataSettings(NameValueCollection settings)
		{
			AdditionalMetadata.Clear();
			var settingsAll = settings.AllKeys.ToDictionary(t => t, t => settings[t]);

			for (int i = 0; ; i++)
			{
				var suffix = i > 0 ? i.ToString() : string.Empty;

				if (!settingsAll.TryGetValue($"AdditionalMetadataNamespace{suffix}", out var ns) ||
						!settingsAll.TryGetValue($"AdditionalMetadataKey{suffix}", out var key) ||
						!settingsAll.TryGetValue($"AdditionalMetadataValue{suffix}", out var value))
					break;
				var metadata = new AdditionalMetadataInfo { Namespace = FromStringValue(ns), Key = key, Value = value  };
				AdditionalMetadata.Add(metadata);
			}
		}

		/// <summary>
		/// Only the four namespace URIs listed as constants are accepted, and the match is exact
		/// and case-sensitive.
		/// </summary>
		private static AdditionalMetadataNamespace FromStringValue(string s)
		{
			switch (s)
			{
				case PurlOrgNamespace: return AdditionalMetadataNamespace.PurlOrg;
				case AdobeXapNamespace: return AdditionalMetadataNamespace.NsAdobeComXap;
				case AdobePdfNamespace: return AdditionalMetadataNamespace.NsAdobeComPdf;
				case AdobePdfxNamespace: return AdditionalMetadataNamespace.NsAdobeComPdfx;
				default: throw new ArgumentException($"Unknown namespace '{s}");
			}
		}

		/// <summary>
		/// The integer ARGB written by GetSettings is tried first; otherwise the text is converted
		/// as a color name, and Gray is used when that gives an empty color.
		/// </summary>
		private static Color ParseColor(string color)
		{
			int argb;
			if (int.TryParse(color, out argb))
			{
				return Color.FromArgb(argb);
			}
			var c = color.ToColor(Color.Gray);
			if (!c.IsEmpty)
				return c;
			return Color.Gray;
		}

		/// <summary>
		/// A non-empty custom text is returned unchanged. Otherwise one line is built for each
		/// visible field, in a fixed order.
		/// </summary>
		private string PrepareStampText()
		{
			if (!string.IsNullOrEmpty(SignatureStampCustomText))
			{
				return SignatureStampCustomText;
			}

			var signatureName = "";
			var distinguishedName = "";

			StringBuilder sb = new StringBuilder();
			// The certificate is opened only when at least one name line can be shown. Certificate
			// and security errors leave both names empty.
			if (!string.IsNullOrEmpty(SignatureCertificateFileName) && !(SignatureNameVisible == false && SignatureDistinguishedNameVisible == false))
			{
				X509Certificate2 cert = null;
				try
				{
					// Other IO exceptions, such as a missing file, are not caught here and go to
					// the caller.
					byte[] certContent = File.ReadAllBytes(SignatureCertificateFileName);

					string writePassword = string.IsNullOrEmpty(SignatureCertificatePassword) ? null : SignatureCertificatePassword;
					cert = new X509Certificate2(certContent, writePassword, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable);
				}
				catch (System.Security.Cryptography.CryptographicException)
				{ }
				catch (SecurityException)
				{ }
				// A using block on a null certificate is allowed; Dispose is then simply not
				// called.
				using (cert)
				{
					if (cert != null)
					{
						var signingCert = new CertificateInfo(cert);
						try
						{
							signatureName = signingCert.GetName();
						}
						catch
						{ }

						distinguishedName = signingCert.GetDistinguishedName();
					}
				}
			}

			// Null counts as visible; only an explicit false hides the line or the label.
			if (SignatureNameVisible != false)
			{
				if (SignatureNameShowLabel != false)
				{
					sb.AppendLine(Resources.SignatureLabel_Name + " " + signatureName);
				}
				else
				{
					sb.AppendLine(signatureName ?? "");
				}
			}

			if (SignatureDistinguishedNameVisible != false)
			{
				if (SignatureDistinguishedShowLabel != false)
				{
					sb.AppendLine(Resources.SignatureLabel_DN + " " + distinguishedName);
				}
				else
				{
					sb.AppendLine(distinguishedName ?? "");
				}
			}

			if (!string.IsNullOrEmpty(SignatureSignDate))
			{
				sb.AppendLine(Resources.SignatureLabel_Date + " " + SignatureSignDate);
			}

			// The contact's visibility and label flags combine: both give "label value", only
			// Visible gives the value, and only ShowLabel gives the bare label.
			if (SignatureContact != null)
			{
				if (SignatureContact.ShowLabel && SignatureContact.Visible)
				{
					sb.AppendLine(Resources.SignatureLabel_Contact + " " + SignatureContact.Value);
				}
				else if (SignatureContact.Visible)
				{
					sb.AppendLine(SignatureContact.Value);
				}
				else if (SignatureContact.ShowLabel)
				{
					sb.AppendLine(Resources.SignatureLabel_Contact ?? "");
				}
			}

			if (!string.IsNullOrEmpty(SignatureReason))
			{
				sb.AppendLine(Resources.SignatureLabel_Reason + " " + SignatureReason);
			}

			if (!string.IsNullOrEmpty(SignatureLocation))
			{
				sb.AppendLine(Resources.SignatureLabel_Location + " " + SignatureLocation);
			}

			return sb.ToString();
		}

		private void ApplySignatureTimeStampSettings(NameValueCollection settings)
		{
			if (settings == null)
				return;
			var timeStampUri = settings[SettingNames.SignatureTimeStamp];
			if (string.IsNullOrEmpty(timeStampUri))
				return;
			var isValid = true;
			var userName = settings[SettingNames.SignatureTimeStampUser];
			var password = settings[SettingNames.SignatureTimeStampPassword];
			// Credentials are used only when both user name and password are given; otherwise the
			// time stamp is created without them.
			if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
			{
				isValid = false;
			}
			SignatureTimeStamp = isValid ? new TimeStamp(timeStampUri, userName, password) : new TimeStamp(timeStampUri, null, null);
		}

		private void ApplySignatureContactSettings(NameValueCollection settings)
		{
			if (settings == null)
				return;
			var contact = settings[SettingNames.SignatureContact];
			if (string.IsNullOrEmpty(contact))
				return;
			// A visibility value that cannot be parsed falls back to the constructor that takes
			// the contact only.
			var isValid = true;
			var visible = settings[SettingNames.SignatureContactVisible];
			var visibility = true;
			if (!string.IsNullOrEmpty(visible))
			{
				try
				{
					visibility = bool.Parse(visible);
				}
				catch (Exception)
				{
					isValid = false;
				}
			}
			var showLabel = true;
			var shLabel = settings[SettingNames.SignatureContactShowLabel];
			var label = true;
			if (!string.IsNullOrEmpty(shLabel))
			{
				try
				{
					label = bool.Parse(shLabel);
				}
				catch (Exception)
				{
					// A label value that cannot be parsed drops only the label argument; the
					// parsed visibility is still used.
					showLabel = false;
				}
			}
			if (isValid && showLabel)
			{
				SignatureContact = new SignatureField<string>(contact, visibility, label);
			}
			else if (isValid)
			{
				SignatureContact = new SignatureField<string>(contact, visibility);
			}
			else
			{
				SignatureContact = new SignatureField<string>(contact);
			}
		}

		private void ApplyPrintPresetsSettings(NameValueCollection settings)
		{
			if (settings == null)
				return;

			// Starts from the default presets, so keys that are absent get reset rather than
			// keeping earlier values. Exceptions from the parsing below abort the remaining
			// presets and are swallowed by the caller's catch.
			PrintPresets = SettingNames.DefaultPrintPresets;

			var value = settings[SettingNames.PrintPresetsPageScaling];
			// Unlike GetValue, these enum parses are case-sensitive.
			if (!string.IsNullOrEmpty(value))
				PrintPresets.PageScaling = (PageScaling)Enum.Parse(typeof(PageScaling), value);

			value = settings[SettingNames.PrintPresetsDuplexMode];
			if (!string.IsNullOrEmpty(value))
				PrintPresets.DuplexMode = (DuplexMode)Enum.Parse(typeof(DuplexMode), value);

			value = settings[SettingNames.PrintPresetsPaperSourceByPageSize];
			if (!string.IsNullOrEmpty(value))
				PrintPresets.PaperSourceByPageSize = bool.Parse(value);

			value = settings[SettingNames.PrintPresetsPrintPageRange];
			if (!string.IsNullOrEmpty(value))
				PrintPresets.PrintPageRange = value;

			value = settings[SettingNames.PrintPresetsNumberOfCopies];
			if (!string.IsNullOrEmpty(value))
				PrintPresets.NumberOfCopies = (NumberOfCopies)int.Parse(value);
		}

		/// <summary>
		/// Converts a <see cref="Settings"/> to a <see cref="NameValueCollection"/>.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public static implicit operator NameValueCollection(Settings settings)
		{
			// The time stamp is added only here, because GetSettings writes just the type name for
			// it. ISettings.GetSettings alone leaves out the server and credentials.
			var result = ((ISettings) settings).GetSettings();
			if (settings.SignatureTimeStamp != null)
			{
				result[SettingNames.SignatureTimeStamp] = settings.SignatureTimeStamp.ServerUrl.ToString();
				result[SettingNames.SignatureTimeStampPassword] = settings.SignatureTimeStamp.Password;
				result[SettingNames.SignatureTimeStampUser] = settings.SignatureTimeStamp.UserName;
			}
			return result;
		}

		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		[CLSCompliant(false)]
		public static PdfSettings GetPdfRenderingSettings(NameValueCollection settings)
		{
			// Runs settings through a fresh instance, so keys that are absent take their defaults
			// rather than values from another instance.
			var s = new Settings();
			s.ApplySettings(settings);
			return PdfSettingsFactory.ApplySettings(s);
		}

		private static class Defaults
		{
			public const PdfVersion PdfVersion = Page.PdfVersion.Pdf14;
			public const bool HideToolbar = false;
			public const bool HideMenubar = false;
			public const bool HideWindowUi = false;
			public const bool FitWindow = false;
			public const bool CenterWindow = false;
			public const bool DisplayTitle = false;
			public const Page.DisplayMode DisplayMode = Page.DisplayMode.None;
			public const string Title = "";
			public const string Author = "";
			public const string Subject = "";
			public const string Keywords = "";
			public const ImageInterpolation ImageInterpolation = Enums.ImageInterpolation.None;
			public const float DpiX = 300f;
			public const float DpiY = 300f;
			public const int EndPage = 0;
			public const int StartPage = 0;
			public const string MarginBottom = "";
			public const string MarginLeft = "";
			public const string MarginRight = "";
			public const string MarginTop = "";
			public const bool Pagination = true;
			public const string PageWidth = "";
			public const string PageHeight = "";
			public const string LinkProvider = "";
			public const string OwnerPassword = "";
			public const string UserPassword = "";
			public const bool Use128Bit = true;
			public const bool Encrypt = false;
			public const PrintLayoutMode PrintLayoutMode = default(PrintLayoutMode);
			public const string WatermarkTitle = "";
			public const bool WatermarkPrintOnly = false;
			public const float WatermarkAngle = 0f;
			public const bool SizeToFit = false;
			public const string AddedDocument = "";
			public const bool PrintOnOpen = false;
		} // Defaults
	}
}
