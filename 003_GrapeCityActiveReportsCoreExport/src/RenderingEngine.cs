namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
	/// <summary>What the HTML rendering writes its items with: HTML and images mixed, or HTML only.</summary>
	public enum RenderingEngine
	{
		Mixed,
		Html
	}
}
