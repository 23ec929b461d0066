namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
	/// <summary>
	/// Document information of the page PDF export (<see cref="Page.PdfSettings.DocumentInfo"/>), filled by
	/// property name from the export settings.
	/// </summary>
	public sealed class DocumentInfo
	{
		public string Title { get; set; } = "";
		public string Author { get; set; } = "";
		public string Subject { get; set; } = "";
		public string Keywords { get; set; } = "";
		/// <summary> Creator and producer of the document. </summary>
		public string Application { get; set; } = "";
		/// <summary> Revision date written for PDF/UA and PDF/A-4 output. </summary>
		public string RevisionDate { get; set; } = "";
		/// <summary> A PDF file whose pages come before the report. </summary>
		public string DocumentToAddBeforeReport { get; set; } = "";
		/// <summary> A PDF file whose pages come after the report. </summary>
		public string DocumentToAddAfterReport { get; set; } = "";
	}
}
