namespace GrapeCity.ActiveReports.Export.Html.Section
{
	/// <summary>
	/// Where the section HTML export places the document's bookmarks (written from its callers: the web viewer sets
	/// Top and lists the bookmarks in its own panel; declared nowhere in the tree).
	/// </summary>
	public enum BookmarkStyle
	{
		Top
	}
}
