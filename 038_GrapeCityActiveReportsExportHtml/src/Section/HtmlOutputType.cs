namespace GrapeCity.ActiveReports.Export.Html.Section
{
	/// <summary>
	/// The kind of file the section HTML export writes, as the web viewer's default export settings offer it (written
	/// from its callers, which name no member; declared nowhere in the tree).
	/// </summary>
	public enum HtmlOutputType
	{
	}
}
