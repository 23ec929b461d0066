using GrapeCity.ActiveReports.Export.Pdf;
using GrapeCity.ActiveReports.Export.Pdf.Enums;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.ActiveReports.Web.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;

namespace GrapeCity.ActiveReports.Web.ExportOptions
	{
	using DisplayMode = GrapeCity.ActiveReports.Export.Pdf.Section.DisplayMode;
	/// <summary>
	/// Specifies options for Pdf export that will be used when there is no specific PDF export operation from the Viewer toolbar.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PdfExportOptions
		{
		/// <summary>
		/// These constants must stay equal to the matching DefaultValue attributes below, or the
		/// designer will persist settings that were never changed.
		/// </summary>
		const ImageQuality ImageQualityDefault = ImageQuality.Highest;
		const string NeverEmbedFontsDefault = "";
		const string FontFallbackDefault = "";
		/// <summary>
		/// Every listed permission is granted by default. They only take effect when Encrypt is
		/// true.
		/// </summary>
		const PdfPermissions PdfPermDefault = PdfPermissions.AllowPrint | PdfPermissions.AllowModifyContents | PdfPermissions.AllowCopy | PdfPermissions.AllowModifyAnnotations | PdfPermissions.AllowFillIn | PdfPermissions.AllowAccessibleReaders | PdfPermissions.AllowAssembly;
		const ImageInterpolation ImageInterpolationDefault = ImageInterpolation.Default;
		const float WatermarkFontSizeDefault = 20;
		const FontStyle WatermarkFontStyleDefault = FontStyle.Regular;
		const string WatermarkFontNameDefault = "Arial";
		const bool WatermarkPrintOnlyDefault = false;
		const float WatermarkAngleDefault = 0;
		const string WatermarkTextDefault = "";
		static readonly Color WatermarkColorDefault = Color.Gray;

		/// <summary>
		/// Specifies optimal available system font to be used for unknown glyph display when required font was not found in document fonts.
		/// </summary>
		/// <value>The name of the font fallback. Can be empty or set to the font name..</value>
		[DefaultValue("")]
		[LocalizedDescription("Properties_PdfExportOptions_FontFallback")]
		public string FontFallback { get; set; } = string.Empty;

		/// <summary>
		/// The only constructor is internal, so the owning viewer always creates these options.
		/// Watermark has no setter, so this is the one place it gets its instance.
		/// </summary>
		internal PdfExportOptions()
			{
			FileName = string.Empty;
			// Zero is the declared default for ImageResolution.
			ImageResolution = 0;
			ExportBookmarks = true;
			ImageQuality = ImageQualityDefault;
			NeverEmbedFonts = NeverEmbedFontsDefault;
			DisplayMode = DisplayMode.None;
			// Document-info strings start empty rather than null, so AsDictionary never writes a
			// null value for them.
			Author = Keywords = Subject = Title = string.Empty;
			// This assigns the localized text from resources, whereas the DefaultValue attribute
			// on Application holds a key-like string.
			Application = DescResources.PdfExportOptionsApplicationName;
			Permissions = PdfPermDefault;
			OwnerPassword = UserPassword = "";
			Use128Bit = true;
			Version = PdfVersion.Pdf14;
			OnlyForPrint = false;
			Pagination = true;
			// By default there is no page range and one copy. Other PrintPresets members keep
			// their own defaults.
			PrintPresets = new PrintPresets() { PrintPageRange = string.Empty, NumberOfCopies = Export.Pdf.Enums.NumberOfCopies.Default };
			// Only ImageInterpolation is set here. Margins and page size stay null and StartPage
			// and EndPage stay 0.
			PdfReExclusiveSettings = new PdfReExclusiveOptions() { ImageInterpolation = ImageInterpolationDefault };
			Watermark = new PdfWatermarkSettings()
				{
				Text = WatermarkTextDefault,
				Angle = WatermarkAngleDefault,
				Color = WatermarkColorDefault,
				FontName = WatermarkFontNameDefault,
				FontSize = WatermarkFontSizeDefault,
				FontStyle = WatermarkFontStyleDefault,
				PrintOnly = WatermarkPrintOnlyDefault
				};
			}

		/// <summary>
		/// This flattens every option into string pairs keyed by fixed names. Changing a key breaks
		/// whatever reads the map. Numbers and booleans use the invariant culture, so 1.5 never
		/// becomes "1,5" and booleans read "True" or "False". Enums are written as their integer
		/// values, except Version, which is written by name. Watermark.Text goes under
		/// "WatermarkTitle", and the color is its signed ARGB integer (Gray gives -8355712). Null
		/// margins become empty strings.
		/// </summary>
		internal IDictionary<string, string> AsDictionary()
			{
			return new Dictionary<string, string>
				{
					{"Application", this.Application},
					{"Author", this.Author},
					{"CenterWindow", this.CenterWindow.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"ConvertMetaToPng", this.ConvertMetaToPng.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"DisplayMode", ((int) this.DisplayMode).ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"DisplayTitle", this.DisplayTitle.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"Encrypt", this.Encrypt.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"ExportBookmarks", this.ExportBookmarks.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"FitWindow", this.FitWindow.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"FileName", this.FileName},
					{"FontFallback", this.FontFallback},
					{"HideMenubar", this.HideMenubar.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"HideToolbar", this.HideToolbar.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"HideWindowUI", this.HideWindowUI.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"ImageQuality", ((int) this.ImageQuality).ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"ImageResolution", this.ImageResolution.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"Keywords", this.Keywords},
					{"NeverEmbedFonts", this.NeverEmbedFonts},
					{"OwnerPassword", this.OwnerPassword},
					{"Permissions", ((int) this.Permissions).ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"OnlyForPrint", this.OnlyForPrint.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"Subject", this.Subject},
					{"Title", this.Title},
					{"Use128Bit", this.Use128Bit.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"UserPassword", this.UserPassword},
					{"Version", this.Version.ToString()},
					{"DuplexMode", ((int) this.PrintPresets.DuplexMode).ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"NumberOfCopies", ((int) this.PrintPresets.NumberOfCopies).ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"PageScaling", ((int) this.PrintPresets.PageScaling).ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"PaperSourceByPageSize", this.PrintPresets.PaperSourceByPageSize.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"PrintPageRange", this.PrintPresets.PrintPageRange},
					{"DocumentToAddAfterReport", PdfReExclusiveSettings.DocumentToAddAfterReport },
					{"DocumentToAddBeforeReport", PdfReExclusiveSettings.DocumentToAddBeforeReport },
					{"StartPage", PdfReExclusiveSettings.StartPage.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"EndPage", PdfReExclusiveSettings.EndPage.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"ImageInterpolation", ((int) PdfReExclusiveSettings.ImageInterpolation).ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"MarginTop", ToInchesString(PdfReExclusiveSettings.MarginTop)},
					{"MarginLeft", ToInchesString(PdfReExclusiveSettings.MarginLeft)},
					{"MarginRight", ToInchesString(PdfReExclusiveSettings.MarginRight)},
					{"MarginBottom",ToInchesString(PdfReExclusiveSettings.MarginBottom)},
					{"PageHeight", ToInchesString(PdfReExclusiveSettings.PageHeight)},
					{"PageWidth", ToInchesString(PdfReExclusiveSettings.PageWidth)},
					{"PrintLayoutMode", ((int) PdfReExclusiveSettings.PrintLayoutMode).ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"SizeToFit", PdfReExclusiveSettings.SizeToFit.ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"Pagination", Pagination.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{"WatermarkAngle", Watermark.Angle.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{"WatermarkColor", Watermark.Color.ToArgb().ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{"WatermarkFontName", Watermark.FontName },
					{"WatermarkFontSize", Watermark.FontSize.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{"WatermarkFontStyle", ((int)Watermark.FontStyle).ToString(System.Globalization.CultureInfo.InvariantCulture)},
					{"WatermarkTitle", Watermark.Text },
					{"WatermarkPrintOnly", Watermark.PrintOnly.ToString(System.Globalization.CultureInfo.InvariantCulture) }
				};
			}


		/// <summary>
		/// This returns an empty string for a missing value and an invariant number with an "in"
		/// suffix otherwise, so 1.5 gives "1.5in".
		/// </summary>
		static string ToInchesString( float? inches)
			{
			if(!inches.HasValue)
				{
				return string.Empty;
				}
			return inches.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "in";
			}

		/// <summary>
		/// Gets or sets a value indicating whether the report will be used as a printed report, or it will be exported or printed within an appropriate configuration.
		/// </summary>
		/// <value><c>true</c> if the report is printed; otherwise, <c>false</c>.</value>
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[LocalizedDescription("Properties_PdfExportOptions_OnlyForPrint")]
		public bool OnlyForPrint { get; set; }

		/// <summary>
		/// Enables or disables automatical adding of interruptions in the output pdf.
		/// </summary>
		/// <value><c>true</c> if the automatic pagination is enabled; otherwise, <c>false</c>.</value>
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[LocalizedDescription("Properties_PdfExportOptions_Pagination")]
		public bool Pagination { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether all the metafiles will be converted into the tiffs or pngs.
		/// </summary>
		[LocalizedDescription("Properties_PdfExportOptions_ConvertMetaToPng")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool ConvertMetaToPng { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the bookmarks must be added to the exported file.
		/// </summary>
		/// <value><c>true</c> if the bookmarks must be added to the exported file; otherwise, <c>false</c>.</value>
		[LocalizedDescription("Properties_PdfExportOptions_ExportBookmarks")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ExportBookmarks { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the name of the file.
		/// </summary>
		/// <value>The file name.</value>
		[DefaultValue("")]
		[LocalizedDescription("Properties_PdfExportOptions_FileName")]
		[NotifyParentProperty(true)]
		public string FileName { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the image quality.
		/// </summary>
		/// <value>The image quality.</value>
		[LocalizedDescription("Properties_PdfExportOptions_ImageQuality")]
		[DefaultValue(ImageQuality.Highest)]
		[NotifyParentProperty(true)]
		public ImageQuality ImageQuality { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the dpi of the exported image.
		/// </summary>
		/// <value>The dpi of the exported image.</value>
		[LocalizedDescription("Properties_PdfExportOptions_ImageResolution")]
		[DefaultValue(0)]
		[NotifyParentProperty(true)]
		public int ImageResolution { get; set; }

		/// <summary>
		/// Gets the print presets. These are the presets expected on a single document print.
		/// </summary>
		/// <value>The print presets.</value>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Properties_PdfExportOptions_PrintPresets")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public PrintPresets PrintPresets { get; set; }


		/// <summary>
		/// Gets or sets a collection of semicolon-delimited font names that are never to be embedded.
		/// </summary>
		/// <value>The collection of semicolon-delimited font names that are never to be embedded.</value>
		[DefaultValue("")]
		[LocalizedDescription("Properties_PdfExportOptions_NeverEmbedFonts")]
		[NotifyParentProperty(true)]
		public string NeverEmbedFonts { get; set; }

		/// <summary>
		/// Gets or sets the string identifying the application that create the PDF document (optional).
		/// </summary>
		/// <value>The string identifying the application.</value>
		[LocalizedDescription("Properties_PdfExportOptions_Application")]
		[DefaultValue("Properties_PdfExportOptions_ApplicationName")]
		[NotifyParentProperty(true)]
		public string Application { get; set; }

		/// <summary>
		/// Gets or sets the author of the document (optional).
		/// </summary>
		/// <value>The author.</value>
		[LocalizedDescription("Properties_PdfExportOptions_Author")]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string Author { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the document window is to be centered on the screen.
		/// </summary>
		/// <value><c>true</c> if center window ; otherwise, <c>false</c>.</value>
		[LocalizedDescription("Properties_PdfExportOptions_CenterWindow")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool CenterWindow { get; set; }

		/// <summary>
		/// Gets or sets how the document is to be displayed on exit from full-screen mode.
		/// </summary>
		/// <value>A value indicating how the document is to be displayed on exit from full-screen mode.</value>
		[LocalizedDescription("Properties_PdfExportOptions_DisplayMode")]
		[DefaultValue(DisplayMode.None)]
		[NotifyParentProperty(true)]
		public DisplayMode DisplayMode { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the window's title bar should display the document title, the name of the PDF file containing it.
		/// </summary>
		/// <value><c>true</c> if the title is displayed in the title-bar; <c>false</c> if the name of the file is displayed in the title-bar.</value>
		[LocalizedDescription("Properties_PdfExportOptions_DisplayTitle")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool DisplayTitle { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the document's window should be resized to fit the first displayed page.
		/// </summary>
		/// <value><c>true</c> if the window is to be resized; <c>false</c> otherwise.</value>
		[LocalizedDescription("Properties_PdfExportOptions_FitWindow")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool FitWindow { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to hide the PDF reader's menu bar when the document is active.
		/// </summary>
		/// <value><c>true</c> if the menu bar must be hidden; <c>false</c> otherwise.</value>
		[LocalizedDescription("Properties_PdfExportOptions_HideMenubar")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool HideMenubar { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to hide the PDF reader's tool bars when the document is active.
		/// </summary>
		/// <value><c>true</c> if the tool bars must be hidden; <c>false</c> otherwise.</value>
		[LocalizedDescription("Properties_PdfExportOptions_HideToolbar")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool HideToolbar { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to hide user interface elements in the document's window (such as scroll bars and navigation controls).
		/// </summary>
		/// <value><c>true</c> if hides the elements such as the scroll bars and navigation controls; <c> false</c> otherwise. </value>
		[LocalizedDescription("Properties_PdfExportOptions_HideWindowUI")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool HideWindowUI { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the list of keywords that can be used to search for the pdf document.
		/// </summary>
		/// <value>The list of keywords.</value>
		[LocalizedDescription("Properties_PdfExportOptions_Keywords")]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string Keywords { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the subject of the document.
		/// </summary>
		/// <value>The subject of the document.</value>
		[LocalizedDescription("Properties_PdfExportOptions_Subject")]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string Subject { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the title of the document.
		/// </summary>
		/// <value>The title of the document.</value>
		[LocalizedDescription("Properties_PdfExportOptions_Title")]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets a value indicating if the pdf must be encrypted.
		/// </summary>
		/// <value><c>true</c> if the pdf is encrypted; otherwise, <c>false</c>.</value>
		[LocalizedDescription("Properties_PdfExportOptions_Encrypt")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Encrypt { get; set; }

		/// <summary>
		/// Gets or sets the owner password to be used when the document is encrypted.
		/// </summary>
		/// <value>The owner password.</value>
		[LocalizedDescription("Properties_PdfExportOptions_OwnerPassword")]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string OwnerPassword { get; set; }

		/// <summary>
		/// Gets or sets the permissions to be used when the document is encrypted.
		/// </summary>
		/// <value>The permissions.</value>
		[LocalizedDescription("Properties_PdfExportOptions_Permissions")]
		[DefaultValue(PdfPermDefault)]
		[NotifyParentProperty(true)]
		public PdfPermissions Permissions { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether 128-bit encryption is to be used instead of 40-bit when the document is encrypted.
		/// </summary>
		/// <value><c>true</c> if the 128-bit encryption is enabled; otherwise, <c> false</c>.</value>
		[DefaultValue(true)]
		[Browsable(false)]
		[NotifyParentProperty(true)]
		public bool Use128Bit { get; set; }

		/// <summary>
		/// Gets or sets the user password to be used when the document is encrypted.
		/// </summary>
		/// <value>The user password.</value>
		[LocalizedDescription("Properties_PdfExportOptions_UserPassword")]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string UserPassword { get; set; }

		/// <summary>
		/// Gets or sets the version to be sed while exporting to pdf format.
		/// </summary>
		/// <value>The version.</value>
		[LocalizedDescription("Properties_PdfExportOptions_Version")]
		[DefaultValue(PdfVersion.Pdf14)]
		[NotifyParentProperty(true)]
		public PdfVersion Version { get; set; }

		/// <summary>
		/// Gets the watermark.
		/// This watermark will only be applied if no different watermark is specified for individual documents.
		/// </summary>
		/// <value>A <see cref="PdfWatermarkSettings"/> settings option.</value>
		[LocalizedDescription("Properties_PdfExportOptions_PdfWatermarkSettings")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public PdfWatermarkSettings Watermark { get; }

		/// <summary>
		/// Gets the additional PDF export settings.
		/// </summary>
		/// <value>An <see cref="PdfReExclusiveOptions"/> settings option.</value>
		[LocalizedDescription("Properties_PdfExportOptions_PdfReExclusiveSettings")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public PdfReExclusiveOptions PdfReExclusiveSettings { get; set; }

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
			{
			// An empty string keeps the property grid from showing a type name beside the
			// expandable node.
			return string.Empty;
			}

		/// <summary>
		/// The options for the watermark.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2302:FlagServiceProviders", MessageId = "PropertiesPdfExportSettingsWatermarkTypeConverter",
			Justification = "This work should be implemented in the reporting")]
		public class PdfWatermarkSettings
			{
			/// <summary>
			/// Gets or sets the text of the watermark.
			/// </summary>
			[NotifyParentProperty(true)]
			[LocalizedDescription("Properties_PdfExportOptions_WatermarkTitle")]
			[DefaultValue(WatermarkTextDefault)]
			public string Text { get; set; } = WatermarkTextDefault;

			/// <summary>
			/// Gets or sets the angle of the watermark.
			/// </summary>
			[NotifyParentProperty(true)]
			[LocalizedDescription("Properties_PdfExportOptions_WatermarkAngle")]
			[DefaultValue(WatermarkAngleDefault)]
			public float Angle { get; set; }

			/// <summary>
			/// Gets or sets the color of the watermark.
			/// </summary>
			[NotifyParentProperty(true)]
			[LocalizedDescription("Properties_PdfExportOptions_WatermarkColor")]
			[DefaultValue(typeof(Color), "Gray")]
			public Color Color { get; set; } = WatermarkColorDefault;

			/// <summary>
			/// Gets or sets the name of the font to use for the watermark.
			/// </summary>
			[NotifyParentProperty(true)]
			[LocalizedDescription("Properties_PdfExportOptions_WatermarkFontName")]
			[DefaultValue(WatermarkFontNameDefault)]
			public string FontName { get; set; }

			/// <summary>
			/// Gets or sets the size of the font used for the watermark.
			/// </summary>
			[NotifyParentProperty(true)]
			[LocalizedDescription("Properties_PdfExportOptions_WatermarkFontSize")]
			[DefaultValue(WatermarkFontSizeDefault)]
			public float FontSize { get; set; }

			/// <summary>
			/// Gets or sets the font style of the watermark.
			/// </summary>
			[NotifyParentProperty(true)]
			[LocalizedDescription("Properties_PdfExportOptions_WatermarkFontStyle")]
			[DefaultValue(WatermarkFontStyleDefault)]
			public FontStyle FontStyle { get; set; }

			/// <summary>
			/// Gets or sets a value indicating the watermark must be printed only or in all the cases.
			/// </summary>
			[NotifyParentProperty(true)]
			[LocalizedDescription("Properties_PdfExportOptions_WatermarkPrintOnly")]
			[DefaultValue(WatermarkPrintOnlyDefault)]
			public bool PrintOnly { get; set; }

			/// <summary>
			/// Returns a string that represents the current object.
			/// </summary>
			public override string ToString()
				{
				// An empty string keeps the property grid from showing a type name beside the
				// expandable watermark node.
				return string.Empty;
				}
			}

		/// <summary>
		/// Class that represents additional PDF export settings.
		/// </summary>
		public class PdfReExclusiveOptions
			{

			/// <summary>
			/// Zero means no start limit. Both page checks treat 0 as unset.
			/// </summary>
			int _startPage = 0;

			/// <summary>
			/// Zero means no end limit, so any start page is accepted while this stays 0.
			/// </summary>
			int _endPage = 0;

			/// <summary>
			/// Gets or sets document to be added after report document.
			/// </summary>
			/// <value>The document to be added.</value>
			[LocalizedDescription("Properties_PdfExportOptions_DocumentToAddAfterReport")]
			[DefaultValue("")]
			[NotifyParentProperty(true)]
			public string DocumentToAddAfterReport { get; set; } = string.Empty;

			/// <summary>
			/// Gets or sets document to be added to report document.
			/// </summary>
			/// <value>The document to be added.</value>
			[LocalizedDescription("Properties_PdfExportOptions_DocumentToAddBeforeReport")]
			[DefaultValue("")]
			[NotifyParentProperty(true)]
			public string DocumentToAddBeforeReport { get; set; } = string.Empty;

			/// <summary>
			/// Gets or sets the starting page.
			/// </summary>
			/// <value>The start page.</value>
			[LocalizedDescription("Properties_PdfExportOptions_StartPage")]
			[DefaultValue(0)]
			[NotifyParentProperty(true)]
			public int StartPage
				{
				get
					{
					return _startPage;
					}
				set
					{
					// This rejects a start page after a set end page. For example, with EndPage 5,
					// a StartPage of 7 throws, while a StartPage of 0 or any value with EndPage 0
					// passes. To move a range forward, set EndPage first.
					if(value > _endPage && value != 0 && _endPage != 0)
						{
						throw new ArgumentException(Resources.StartPageOverEndPage);
						}
					_startPage = value;
					}
				}

			/// <summary>
			/// Gets or sets the last page to export.
			/// </summary>
			/// <value>The end page.</value>
			[LocalizedDescription("Properties_PdfExportOptions_EndPage")]
			[DefaultValue(0)]
			[NotifyParentProperty(true)]
			public int EndPage
				{
				get
					{
					return _endPage;
					}
				set
					{
					// This rejects an end page before the start page, unless the value is 0. Zero
					// clears the limit: with StartPage 4, EndPage 3 throws but EndPage 0 is
					// allowed. To move a range backward, set StartPage first.
					if(value < _startPage && value != 0)
						{
						throw new ArgumentException(Resources.LastPageLessStartPage);
						}
					_endPage = value;
					}
				}

			/// <summary>
			/// Gets or sets image interpolation.
			/// Higher values sacrifice speed for quality, while lower values sacrifice quality for speed.
			/// </summary>
			/// <value>The image interpolation.</value>
			[LocalizedDescription("Properties_PdfExportOptions_ImageInterpolation")]
			[DefaultValue(ImageInterpolationDefault)]
			[NotifyParentProperty(true)]
			public ImageInterpolation ImageInterpolation { get; set; }

			/// <summary>
			/// Gets or sets the left margin.
			/// </summary>
			/// <value>Left Margin in inches.</value>
			[LocalizedDescription("Properties_PdfExportOptions_MarginLeft")]
			[DefaultValue(null)]
			[NotifyParentProperty(true)]
			public float? MarginLeft { get; set; }

			/// <summary>
			/// Gets or sets the right margin.
			/// </summary>
			/// <value>Right Margin in inches.</value>
			[LocalizedDescription("Properties_PdfExportOptions_MarginRight")]
			[DefaultValue(null)]
			[NotifyParentProperty(true)]
			public float? MarginRight { get; set; }

			/// <summary>
			/// Gets or sets the top margin.
			/// </summary>
			/// <value>Top Margin in inches.</value>
			[LocalizedDescription("Properties_PdfExportOptions_MarginTop")]
			[DefaultValue(null)]
			[NotifyParentProperty(true)]
			public float? MarginTop { get; set; }

			/// <summary>
			/// Gets or sets the bottom margin.
			/// </summary>
			/// <value>Bottom Margin in inches.</value>
			[LocalizedDescription("Properties_PdfExportOptions_MarginBottom")]
			[DefaultValue(null)]
			[NotifyParentProperty(true)]
			public float? MarginBottom { get; set; }

			/// <summary>
			/// Gets or sets the height of the page.
			/// </summary>
			/// <value>Page Height in inches.</value>
			[LocalizedDescription("Properties_PdfExportOptions_PageHeight")]
			[DefaultValue(null)]
			[NotifyParentProperty(true)]
			public float? PageHeight { get; set; }

			/// <summary>
			/// Gets or sets the width of the page.
			/// </summary>
			/// <value>Page Width in inches.</value>
			[LocalizedDescription("Properties_PdfExportOptions_PageWidth")]
			[DefaultValue(null)]
			[NotifyParentProperty(true)]
			public float? PageWidth { get; set; }

			/// <summary>
			/// Gets or sets a value indicating the page orientation.
			/// </summary>
			/// <value>The print layout mode.</value>
			[LocalizedDescription("Properties_PdfExportOptions_PrintLayoutMode")]
			[DefaultValue(PrintLayoutMode.Automatic)]
			[NotifyParentProperty(true)]
			public PrintLayoutMode PrintLayoutMode { get; set; }

			/// <summary>
			/// Gets or sets a value indicating the pages will be size to fit the page size.
			/// </summary>
			/// <value><c>true</c> if the pages are resized; otherwise, <c>false</c>.</value>
			[LocalizedDescription("Properties_PdfExportOptions_SizeToFit")]
			[DefaultValue(false)]
			[NotifyParentProperty(true)]
			public bool SizeToFit { get; set; }

			/// <summary>
			/// Returns a string that represents the current object.
			/// </summary>
			/// <returns>
			/// A string that represents the current object.
			/// </returns>
			public override string ToString()
				{
				// An empty string keeps the property grid from showing a type name beside the
				// expandable node.
				return string.Empty;
				}
			}
		}
	}
