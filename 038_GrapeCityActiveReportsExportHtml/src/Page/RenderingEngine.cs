namespace GrapeCity.ActiveReports.Export.Html.Page
{
	/// <summary>The HTML rendering extension's engine setting (Settings.RenderingEngine): HTML and images mixed, or HTML only.</summary>
	public enum RenderingEngine
	{
		Mixed,
		Html
	}
}
