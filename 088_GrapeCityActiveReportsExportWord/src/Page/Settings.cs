/*
 * Holds the options for exporting a report to MHTML, RTF, DOCX or DOC, and converts them to and
 * from a flat NameValueCollection of string keys. SerializeSettings writes each option under a
 * fixed key. DeserializeSettings reads the same keys back and overwrites an option only when its
 * key is present and parses, so applying a collection merges into the current values;
 * TOCAutoUpdate is the exception. ISettings.GetSettings and ApplySettings route to these two
 * methods, and the implicit conversion to NameValueCollection adds WebViewer and a fixed Target
 * entry. Page and security options live in nested WordPageSettings and WordSecurity objects that
 * the parameterless constructor creates and that deserialization writes into.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources;
using GrapeCity.ActiveReports.Export.Word.Page.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using PaperSizesProvider = GrapeCity.ActiveReports.Rendering.Tools.PaperSizesProvider;


namespace GrapeCity.ActiveReports.Export.Word.Page
{
	/// <summary>
	/// Settings for the exported file.
	/// </summary>
	[TypeConverter(typeof(WordSettingsConverter))]
	public sealed class Settings : ISettings
	{
		/// <summary>
		/// These defaults are consts so they can serve both as field initializers and as arguments
		/// to the DefaultValue attributes below, which accept only constants.
		/// </summary>
		private const float DpiDefault = 96f;
		private const bool UseMhtOutputDefault = false;
		private const bool WebViewerDefault = false;

		/// <summary>
		/// A key missing from a deserialized collection leaves these initial values in place,
		/// because DeserializeSettings skips missing keys.
		/// </summary>
		private float _dpiX = DpiDefault;
		private float _dpiY = DpiDefault;
		private string _author = AuthorDefault;
		/// <summary>
		/// Title, categories, page size, base URL and company name start as null, and
		/// SerializeSettings writes null entries for them until they are set.
		/// </summary>
		private string _title;
		private string _categories;
		private string _generator = GeneratorDefault;
		private string _pageWidth;
		private string _pageHeight;
		private string _baseHref;
		private string _companyName;
		private bool _mhtOutput = UseMhtOutputDefault;
		private bool _webViewer = WebViewerDefault;
		/// <summary>
		/// Evaluated once when the type is initialized, so every Settings instance starts with the
		/// same author, taken from the current user name.
		/// </summary>
		private static readonly string AuthorDefault = UserName;
		private static readonly string GeneratorDefault = Constants.DDGenerator;

		/// <summary>
		/// If Environment.UserName throws, the empty string is returned so that type initialization
		/// does not fail.
		/// </summary>
		private static string UserName
		{
			get
			{
				try
				{
					return Environment.UserName;
				}
				catch
				{
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Document Security (Document Protection) settings.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ResourceDescription(ResourceKey.SecuritySettingsDescription)]
		[ResourceDisplayName(ResourceKey.SecuritySettingsName)]
		public WordSecurity SecuritySettings { get; set; }

		/// <summary>
		/// Page settings for editing a Word document.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ResourceDescription(ResourceKey.PageSettingsDescription)]
		[ResourceDisplayName(ResourceKey.PageSettingsName)]
		public WordPageSettings PageSettings { get; set; }

		/// <summary>
		/// The name of the company entered into the exported document.
		/// </summary>
		[ResourceDescription(ResourceKey.CompanyNameDescription)]
		[ResourceDisplayName(ResourceKey.CompanyNameName)]
		public string CompanyName
		{
			get { return _companyName; }
			set { _companyName = value; }
		}

		/// <summary>
		/// A flag instructing the application to update the table of contents when the file is opened.
		/// This feature is enabled for Microsoft&#174; Word for OOXML (*.docx) format only.
		/// </summary>
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[ResourceDescription(ResourceKey.TOCAutoUpdateDescription)]
		[ResourceDisplayName(ResourceKey.TOCAutoUpdateName)]
		public bool TOCAutoUpdate { get; set; }

		/// <summary>
		/// Document compatibility version for use by an application that edit the exported document.
		/// This feature is enabled for Microsoft&#174; Word for OOXML (*.docx) format only.
		/// </summary>
		[DefaultValue(DocumentCompatibilityVersion.Word2013)]
		[RefreshProperties(RefreshProperties.All)]
		[ResourceDescription(ResourceKey.DocumentCompatibilityVersionDescription)]
		[ResourceDisplayName(ResourceKey.DocumentCompatibilityVersionName)]
		public DocumentCompatibilityVersion DocumentCompatibilityVersion { get; set; }

		/// <summary>
		/// Determines the image export resolution in dots per inch (DPI) along the x-axis.
		/// Images may be exported as-is by the renderer if they are smaller than the output file.
		/// Vector images (like WMF, EMF) will be converted to bitmap (PNG) with the specified
		/// resolution.
		/// </summary>
		[DefaultValue(DpiDefault)]
		[ResourceDescription(ResourceKey.DpiXDescription)]
		[ResourceDisplayName(ResourceKey.DpiXName)]
		public float DpiX
		{
			get { return _dpiX; }
			set { _dpiX = value; }
		}

		/// <summary>
		/// Determines the image export resolution in dots per inch (DPI) along the y-axis.
		/// Images may be exported as-is by the renderer if they are smaller than the output file.
		/// Vector images (like WMF, EMF) will be converted to bitmap (PNG) with the specified
		/// resolution.
		/// </summary>
		[DefaultValue(DpiDefault)]
		[ResourceDescription(ResourceKey.DpiYDescription)]
		[ResourceDisplayName(ResourceKey.DpiYName)]
		public float DpiY
		{
			get { return _dpiY; }
			set { _dpiY = value; }
		}

		/// <summary>
		/// An option detailing export file type. Either MHTML format, RTF, Word OOXML (*.docx) or Word DOC (*.doc) binary format.
		/// </summary>
		/// <value>The file format.</value>
		[RefreshProperties(RefreshProperties.All)]
		[ResourceDescription(ResourceKey.FileFormatDescription)]
		[ResourceDisplayName(ResourceKey.FileFormatName)]
		public FileFormat FileFormat { get; set; }

		[Description("FPL invisible property. Really.")]
		[DisplayName("FixedPageLayout")]
		[TypeConverter(typeof(ResourceBooleanConverter))]
		[Obfuscation(Feature = "renaming", Exclude = true)]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		internal bool FixedPageLayout { get; set; }

		/// <summary>
		/// The constructor sets this to TargetDeviceKind.Word and it has no public setter; the
		/// implicit conversion still writes the string "Export" under the Target key rather than
		/// this value.
		/// </summary>
		[Obfuscation(Feature = "renaming", Exclude = true)]
		[DefaultValue(TargetDeviceKind.Word)]
		internal TargetDeviceKind Target { get; private set; }

		[Obfuscation(Feature = "renaming", Exclude = true)]
		internal bool WebViewer { get { return _webViewer; } set { _webViewer = value; } }

		/// <summary>
		/// Stays null until a LineBreaking key parses; SerializeSettings writes the key only when
		/// it has a value, so an unset algorithm round-trips as an absent key.
		/// </summary>
		[Obfuscation(Feature = "renaming", Exclude = true)]
		internal LineBreakingAlgorithm? LineBreaking { get; private set; }

		[ResourceDescription(ResourceKey.AuthorDescription)]
		[ResourceDisplayName(ResourceKey.AuthorName)]
		public string Author
		{
			get { return _author; }
			set { _author = value; }
		}

		[ResourceDescription(ResourceKey.GeneratorDescription)]
		[ResourceDisplayName(ResourceKey.GeneratorName)]
		public string Generator
		{
			get { return _generator; }
			// Null or empty values are ignored, so a generator can be replaced but never cleared;
			// PageWidth, PageHeight and BaseUrl follow the same rule.
			set
			{
				if (!string.IsNullOrEmpty(value)) _generator = value;
			}
		}

		[ResourceDescription(ResourceKey.TitleDescription)]
		[ResourceDisplayName(ResourceKey.TitleName)]
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		[ResourceDescription(ResourceKey.CategoriesDescription)]
		[ResourceDisplayName(ResourceKey.CategoriesName)]
		public string Categories
		{
			get { return _categories; }
			set { _categories = value; }
		}

		[ResourceDescription(ResourceKey.PageWidthDescription)]
		[ResourceDisplayName(ResourceKey.PageWidthName)]
		public string PageWidth
		{
			get { return _pageWidth; }
			set
			{
				if (!string.IsNullOrEmpty(value)) _pageWidth = value;
			}
		}

		[ResourceDescription(ResourceKey.PageHeightDescription)]
		[ResourceDisplayName(ResourceKey.PageHeightName)]
		public string PageHeight
		{
			get { return _pageHeight; }
			set
			{
				if (!string.IsNullOrEmpty(value)) _pageHeight = value;
			}
		}

		[ResourceDescription(ResourceKey.BaseHrefDescription)]
		[ResourceDisplayName(ResourceKey.BaseUrlName)]
		public string BaseUrl
		{
			// This value is serialized and deserialized under the key BaseHref, not BaseUrl.
			get { return _baseHref; }
			set
			{
				if (!string.IsNullOrEmpty(value)) _baseHref = value;
			}
		}

		/// <summary>
		/// The option indicating if the MHTML format to be used when exporting a report.
		/// </summary>
		[ResourceDescription(ResourceKey.MhtOutputDescription)]
		[DefaultValue(UseMhtOutputDefault)]
		[ResourceDisplayName(ResourceKey.UseMhtOutputName)]
		[TypeConverter(typeof(ResourceBooleanConverter))]
		public bool UseMhtOutput
		{
			get
			{
				return _mhtOutput;
			}
			set
			{
				_mhtOutput = value;
			}
		}


		/// <summary>
		/// Gets/sets whether to embed fonts into exported file.
		/// </summary>
		[DefaultValue(FontEmbeddingMode.Auto)]
		[ResourceDisplayName(ResourceKey.FontEmbeddingMode_DisplayName)]
		[ResourceDescription(ResourceKey.FontEmbeddingMode_Description)]
		public FontEmbeddingMode FontEmbeddingMode { get; set; }

		/// <summary>
		/// Hidden from property browsing; WordSettingsConverter reads it to decide which properties
		/// to show.
		/// </summary>
		[Browsable(false)]
		internal bool IsDocx { get { return FileFormat == FileFormat.OOXML; } }

		/// <summary>
		/// Chains to the parameterless constructor first, so PageSettings and SecuritySettings
		/// exist before DeserializeSettings writes Orientation, PaperSize and the passwords into
		/// them.
		/// </summary>
		public Settings(NameValueCollection settings) : this()
		{
			DeserializeSettings(settings);
		}

		public Settings()
		{
			Target = TargetDeviceKind.Word;
			DocumentCompatibilityVersion = DocumentCompatibilityVersion.Word2013;
			PageSettings = new WordPageSettings();
			SecuritySettings = new WordSecurity();
		}

		/// <summary>
		/// Enums and bools are written with ToString and floats with the invariant culture, so
		/// DeserializeSettings can parse them back; for example, DpiX 96 becomes "96" and
		/// UseMhtOutput true becomes "on".
		/// </summary>
		private NameValueCollection SerializeSettings()
		{
			NameValueCollection outputSettings = new NameValueCollection();
			outputSettings["DpiX"] = _dpiX.ToString(CultureInfo.InvariantCulture);
			outputSettings["DpiY"] = _dpiY.ToString(CultureInfo.InvariantCulture);
			outputSettings["DocumentCompatibilityVersion"] = DocumentCompatibilityVersion.ToString();
			outputSettings["Author"] = Author;
			outputSettings["Generator"] = Generator;
			outputSettings["Title"] = Title;
			outputSettings["Categories"] = Categories;
			outputSettings["PageWidth"] = PageWidth;
			outputSettings["PageHeight"] = PageHeight;
			outputSettings["BaseHref"] = BaseUrl;
			// Written as "on"/"off" rather than as a bool string; DeserializeSettings treats "on"
			// in any letter case as true and every other non-empty value as false.
			outputSettings["UseMhtOutput"] = UseMhtOutput ? "on" : "off";
			outputSettings["FileFormat"] = FileFormat.ToString();
			outputSettings["TOCAutoUpdate"] = TOCAutoUpdate.ToString();
			outputSettings["CompanyName"] = CompanyName;
			outputSettings["PaperSize"] = PageSettings.PaperSize.ToString();
			outputSettings["Orientation"] = PageSettings.Orientation.ToString();
			outputSettings["Password"] = SecuritySettings.Password;
			outputSettings["WritePassword"] = SecuritySettings.WritePassword;
			outputSettings["ReadOnlyRecommended"] = SecuritySettings.ReadOnlyRecommended.ToString(CultureInfo.InvariantCulture);
			outputSettings["FontEmbeddingMode"] = FontEmbeddingMode.ToString();

			if (LineBreaking.HasValue)
			{
				outputSettings["LineBreaking"] = LineBreaking.Value.ToString();
			}
			return outputSettings;
		}

		/// <summary>
		/// A null collection does nothing. A partial collection such as just DpiX=150 changes DpiX,
		/// resets TOCAutoUpdate to false, and leaves every other option as it was.
		/// </summary>
		internal void DeserializeSettings(NameValueCollection settings)
		{
			if (settings == null) return;

			string fontEmbeddingMode = settings["FontEmbeddingMode"];
			// Empty or unknown names are skipped and case is ignored, so "auto" and "Auto" select
			// the same mode.
			if (!string.IsNullOrEmpty(fontEmbeddingMode)
				&& Enum.TryParse(fontEmbeddingMode, ignoreCase: true, out FontEmbeddingMode mode))
			{
				FontEmbeddingMode = mode;
			}

			string lineBreaking = settings["LineBreaking"];
			if (!string.IsNullOrEmpty(lineBreaking)
				&& Enum.TryParse(lineBreaking, ignoreCase: true, out LineBreakingAlgorithm lineBreakAlgo))
			{
				LineBreaking = lineBreakAlgo;
			}

			string author = settings["Author"];
			if (!string.IsNullOrEmpty(author)) Author = author;

			string generator = settings["Generator"];
			if (!string.IsNullOrEmpty(generator)) Generator = generator;

			string useMhtOutput = settings["UseMhtOutput"];
			if (!string.IsNullOrEmpty(useMhtOutput)) UseMhtOutput = (string.Compare(useMhtOutput, "on", true, CultureInfo.InvariantCulture) == 0);

			string title = settings["Title"];
			if (!string.IsNullOrEmpty(title)) Title = title;

			string categories = settings["Categories"];
			if (!string.IsNullOrEmpty(categories)) Categories = categories;

			string pageWidth = settings["PageWidth"];
			if (!string.IsNullOrEmpty(pageWidth)) PageWidth = pageWidth;

			string pageHeight = settings["PageHeight"];
			if (!string.IsNullOrEmpty(pageHeight)) PageHeight = pageHeight;

			string baseHref = settings["BaseHref"];
			if (!string.IsNullOrEmpty(baseHref)) BaseUrl = baseHref;

			// Compared case-insensitively with "True", which matches what the implicit conversion
			// writes; any other non-empty value turns WebViewer off.
			string webViewer = settings["WebViewer"];
			if (!string.IsNullOrEmpty(webViewer))
			{
				if (string.Compare(webViewer, bool.TrueString, true) == 0)
					_webViewer = true;
				else
					_webViewer = false;
			}

			// Parsed with the invariant culture to match SerializeSettings. Unlike the enum keys,
			// text that is not a number makes float.Parse throw out of this method.
			string dpix = settings["DpiX"];
			string dpiy = settings["DpiY"];
			if (!string.IsNullOrEmpty(dpix)) _dpiX = float.Parse(dpix, CultureInfo.InvariantCulture);
			if (!string.IsNullOrEmpty(dpiy)) _dpiY = float.Parse(dpiy, CultureInfo.InvariantCulture);

			// Enum.Parse here is case-sensitive and accepts names or numeric strings; a value that
			// fails to parse is swallowed and the current FileFormat is kept.
			string str = settings["FileFormat"];
			if (str != null)
			{
				try
				{
					FileFormat = (FileFormat)Enum.Parse(typeof(FileFormat), str);
				}
				catch (Exception)
				{
					// no reaction
				}
			}

			str = settings["DocumentCompatibilityVersion"];
			if (str != null)
			{
				try
				{
					DocumentCompatibilityVersion = (DocumentCompatibilityVersion)Enum.Parse(typeof(DocumentCompatibilityVersion), str);
				}
				catch (Exception)
				{
					// no reaction
				}
			}

			// This key is always applied. A missing key gives Convert.ToBoolean(null) = false and
			// resets the flag, while a value other than true/false in any case throws
			// FormatException.
			TOCAutoUpdate = Convert.ToBoolean(settings["TOCAutoUpdate"]);

			string companyName = settings["CompanyName"];
			if (!string.IsNullOrEmpty(companyName)) CompanyName = companyName;

			// Written into the nested PageSettings object, which must already exist; a name that
			// is not a WordPageSettings.PageOrientation member is ignored.
			str = settings.Get("Orientation");
			if (str != null)
			{
				try
				{
					PageSettings.Orientation = (WordPageSettings.PageOrientation)Enum.Parse(typeof(WordPageSettings.PageOrientation), str);
				}
				catch (Exception)
				{
					// no reaction
				}
			}
			str = settings.Get("PaperSize");
			if (str != null)
			{
				try
				{
					PageSettings.PaperSize = (PaperSizesProvider.PaperSizes)Enum.Parse(typeof(PaperSizesProvider.PaperSizes), str);
				}
				catch (Exception)
				{
					// no reaction
				}
			}

			str = settings.Get("Password");
			if (!string.IsNullOrEmpty(str)) SecuritySettings.Password = str;

			str = settings.Get("WritePassword");
			// WordSecurity rejects write passwords longer than 15 characters with
			// ArgumentOutOfRangeException, and that exception propagates from here.
			if (!string.IsNullOrEmpty(str)) SecuritySettings.WritePassword = str;

			str = settings.Get("ReadOnlyRecommended");
			// bool.TryParse fails on null or unrecognized text and leaves the current value; the
			// "True"/"False" text that SerializeSettings writes parses back.
			if (bool.TryParse(str, out bool result)) SecuritySettings.ReadOnlyRecommended = result;
		}


		NameValueCollection ISettings.GetSettings()
		{
			return SerializeSettings();
		}

		void ISettings.ApplySettings(NameValueCollection settings)
		{
			DeserializeSettings(settings);
		}

		/// <summary>
		/// Builds on GetSettings and adds WebViewer as "True" or "False", which SerializeSettings
		/// leaves out, plus a fixed Target of "Export"; DeserializeSettings reads WebViewer back
		/// but not Target.
		/// </summary>
		public static implicit operator NameValueCollection(Settings settings)
		{
			NameValueCollection ret = ((ISettings)settings).GetSettings();
			ret["WebViewer"] = settings.WebViewer.ToString(CultureInfo.InvariantCulture);
			ret["Target"] = "Export";
			if (settings.LineBreaking.HasValue)
			{
				ret["LineBreaking"] = settings.LineBreaking.Value.ToString();
			}

			return ret;
		}
	}
}
