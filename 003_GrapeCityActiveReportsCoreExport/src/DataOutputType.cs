namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
	/// <summary>How the HTML rendering writes a chart (HtmlSettings.OutputChart): its picture by default.</summary>
	public enum DataOutputType
	{
		Image
	}
}
