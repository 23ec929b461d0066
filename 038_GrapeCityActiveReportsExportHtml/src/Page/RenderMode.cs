namespace GrapeCity.ActiveReports.Export.Html.Page
{
	/// <summary>The HTML rendering extension's output mode (Settings.Mode): page by page, or the document as one page.</summary>
	public enum RenderMode
	{
		Paginated,
		Galley
	}
}
