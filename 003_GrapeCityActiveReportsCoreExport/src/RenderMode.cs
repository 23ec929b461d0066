namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
	/// <summary>How the HTML rendering lays a report out: page by page (Paginated) or as one long page (Galley).</summary>
	public enum RenderMode
	{
		Paginated,
		Galley
	}
}
