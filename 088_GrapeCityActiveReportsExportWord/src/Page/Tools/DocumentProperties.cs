namespace GrapeCity.ActiveReports.Export.Word.Page.Tools
{
	/// <summary>
	/// The document properties the Word HTML document writes in its o:DocumentProperties block (the element names).
	/// </summary>
	internal enum DocumentProperties
	{
		Author,
		LastAuthor,
		Category,
		Revision,
		Pages,
		Generator,
	}
}
