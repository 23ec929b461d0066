using GrapeCity.ActiveReports.Export.Pdf.Enums;

// Written for this tree from its callers (074 Page/Settings.cs and Internal/SettingNames.cs, 002 PdfExportOptions,
// 041 IPdfDocumentOptions/PdfDocumentOptions, CalroRenamics PdfRender): the print dialog presets that a PDF
// carries in its viewer preferences.
namespace GrapeCity.ActiveReports.Export.Pdf
{
	/// <summary>
	/// Print dialog presets written to the PDF viewer preferences.
	/// </summary>
	public sealed class PrintPresets
	{
		/// <summary>Gets or sets the page scaling of the print dialog.</summary>
		public PageScaling PageScaling { get; set; }

		/// <summary>Gets or sets the paper handling of the print dialog.</summary>
		public DuplexMode DuplexMode { get; set; }

		/// <summary>Gets or sets whether the paper tray is chosen by the PDF page size.</summary>
		public bool PaperSourceByPageSize { get; set; }

		/// <summary>Gets or sets the pages to print, for example "1-3, 5".</summary>
		public string PrintPageRange { get; set; }

		/// <summary>Gets or sets the number of copies.</summary>
		public NumberOfCopies NumberOfCopies { get; set; } = NumberOfCopies.Default;
	}
}
