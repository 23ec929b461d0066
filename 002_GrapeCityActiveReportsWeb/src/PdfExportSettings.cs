using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using GrapeCity.ActiveReports.Export.Pdf.Enums;
using GrapeCity.ActiveReports.Export.Pdf.Page;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.ActiveReports.Web.Internal;
using PdfVersion = GrapeCity.ActiveReports.Export.Pdf.Section.PdfVersion;

namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Provides settings for exporting a <see cref="PdfDocument" /> to a PDF file.
	/// </summary>
	public class PdfExportSettings : BaseExportSettings
    {
		/// <summary>
		/// Specifies the title of the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_Title")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Title { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the author of the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_Author")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Author { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the subject of the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_Subject")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Subject { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the keywords in the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_Keywords")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Keywords { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the name of the application that created the document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_Application")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Application { get; set; } = new StringDefaultExportSetting();

		/// <summary>
		/// Specifies whether to embed the fonts of the document into the exported file.
		/// </summary>
		public enum EmbedFontsMode
		{
			/// <summary>
			/// Partial fonts subset embed.
			/// </summary>
			Partial,
			/// <summary>
			/// Full embed fonts.
			/// </summary>
			All,
			/// <summary>
			/// Don't embed fonts.
			/// </summary>
			None
		}
		/// <summary>
		/// Sets a value whether the fonts are embedded into the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_EmbedFonts")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<EmbedFontsMode> EmbedFonts { get; set; } = new EnumDefaultExportSetting<EmbedFontsMode>();
		/// <summary>
		/// Specifies the fonts which are not never embedded into the exported PDF document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_NeverEmbedFonts")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting NeverEmbedFonts { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the version of the PDF file to create.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_Version")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<PdfVersion> Version { get; set; } = new EnumDefaultExportSetting<PdfVersion>();
		/// <summary>
		/// Specifies a password that must be supplied to open and view the contents of the PDF file.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_UserPassword")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting UserPassword { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies a password that must be supplied to modify the PDF file.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_OwnerPassword")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting OwnerPassword { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies whether to encrypt the document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_Encrypt")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting Encrypt { get; set; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Specifies whether or not to enable recreate metafile images as PNG with white background.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_ConvertMetaToPng")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting ConvertMetaToPng { get; set; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Specifies whether bookmarks should be exported.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_ExportBookmarks")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting ExportBookmarks { get; set; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Specifies image interpolation mode when scaling image.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_ImageInterpolation")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<ImageInterpolation> ImageInterpolation { get; set; } = new EnumDefaultExportSetting<ImageInterpolation>();
		/// <summary>
		/// Specifies whether images are compressed.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_ImageQuality")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<ImageQuality> ImageQuality { get; set; } = new EnumDefaultExportSetting<ImageQuality>();
		/// <summary>
		/// Specifies the watermark title text.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_WatermarkTitle")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting WatermarkTitle { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the font face name.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_WatermarkFontName")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting WatermarkFontName { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the font size.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_WatermarkFontSize")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting WatermarkFontSize { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the font style.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_WatermarkFontStyle")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<FontStyle> WatermarkFontStyle { get; set; } = new EnumDefaultExportSetting<FontStyle>();
		/// <summary>
		/// Specifies the watermark font color.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_WatermarkColor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting WatermarkColor { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the watermark angle.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_WatermarkAngle")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting WatermarkAngle { get; set; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies whether the watermark on is printed only.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_PdfExportSettings_WatermarkPrintOnly")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting WatermarkPrintOnly { get; set; } = new BoolDefaultExportSetting();
	}
}
