using GrapeCity.Documents.Pdf;

namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
	/// <summary>
	/// Viewer preferences of the page PDF export (<see cref="Page.PdfSettings.ViewerPreferences"/>), filled
	/// by property name from the export settings.
	/// </summary>
	public sealed class ViewerPreferences
	{
		public bool HideToolbar { get; set; }
		public bool HideMenubar { get; set; }
		public bool HideWindowUI { get; set; }
		public bool FitWindow { get; set; }
		public bool CenterWindow { get; set; }
		public bool DisplayTitle { get; set; }
		/// <summary> The page mode the document opens in. </summary>
		public PageMode DisplayMode { get; set; } = PageMode.Default;
		public DuplexMode DuplexMode { get; set; } = DuplexMode.Undefined;
		public int NumberOfCopies { get; set; } = 1;
		public PageScaling PageScaling { get; set; } = PageScaling.Default;
		public bool PaperSourceByPageSize { get; set; }
		/// <summary> Page ranges offered in the print dialog, for example "1-3,5". </summary>
		public string PrintPageRange { get; set; } = "";
	}
}
