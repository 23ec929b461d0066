using System.ComponentModel;
using System.Web.UI;
using GrapeCity.ActiveReports.Web.Internal;

namespace GrapeCity.ActiveReports.Web
{
    /// <summary>
    /// Provides settings for exporting a <see cref="Export.Pdf.Page.PdfDocument" /> to a JSON file (*.json), which can then be used to render an HTML version of the document.
    /// </summary>
    public class JsonExportSettings: BaseExportSettings
	{
		/// <summary>
		/// Creates a formatted JSON file.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_JsonExportSettings_Formatted")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting Formatted { set; get; } = new BoolDefaultExportSetting();

		/// <summary>
		/// Specifies whether to double quote all property names in exported JSON document.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_JsonExportSettings_QuotePropertyNames")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting QuotePropertyNames { set; get; } = new BoolDefaultExportSetting();
	}
}
