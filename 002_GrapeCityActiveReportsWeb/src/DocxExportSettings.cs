using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using GrapeCity.ActiveReports.Export.Word.Page;
using GrapeCity.ActiveReports.Web.Internal;

namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Provides settings for exporting a <see cref="Export.Word.Page.PageDocument" /> to a DOCX Open XML format (*.docx).
	/// </summary>
	public class DocxExportSettings : BaseExportSettings
	{
		/// <summary>
		/// Specifies the author of the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_Author")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Author { set; get; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the categories of the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_Categories")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Categories { set; get; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the company name of the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_CompanyName")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting CompanyName { set; get; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the compatibility version of the document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_DocumentCompatibilityVersion")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<DocumentCompatibilityVersion> DocumentCompatibilityVersion { get; set; } = new EnumDefaultExportSetting<DocumentCompatibilityVersion>();
		/// <summary>
		/// Specifies the horizontal resolution of the generated images.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_DpiX")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public IntDefaultExportSetting DpiX { set; get; } = new IntDefaultExportSetting();
		/// <summary>
		/// Specifies the vertical resolution of the generated images.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_DpiY")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public IntDefaultExportSetting DpiY { set; get; } = new IntDefaultExportSetting();
		/// <summary>
		/// Sets a value whether the fonts are embedded into the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_FontEmbeddingMode")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<FontEmbeddingMode> FontEmbeddingMode { get; set; } = new EnumDefaultExportSetting<FontEmbeddingMode>();
		/// <summary>
		/// Specifies the page orientation.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_Orientation")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<WordPageSettings.PageOrientation> Orientation { set; get; } = new EnumDefaultExportSetting<WordPageSettings.PageOrientation>();
		/// <summary>
		/// Specifies the paper size.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_PaperSize")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<PaperSize> PaperSize { set; get; } = new EnumDefaultExportSetting<PaperSize>();
		/// <summary>
		/// Specifies the password which used to open and read the document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_Password")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Password { set; get; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies whether the document is opened as read-only.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_ReadOnlyRecommended")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting ReadOnlyRecommended { set; get; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Specifies the write password which is required to write to the document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_WritePassword")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting WritePassword { set; get; } = new StringDefaultExportSetting();
		/// <summary>
		/// Specifies the title of the exported document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_Title")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Title { set; get; } = new StringDefaultExportSetting();
		/// <summary>
		/// Gets or sets whether to alert the document viewer to refresh the exported document if the document has a table of contents when the document is first loaded.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_DocxExportSettings_TOCAutoUpdate")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting TOCAutoUpdate { set; get; } = new BoolDefaultExportSetting();
	}
}
