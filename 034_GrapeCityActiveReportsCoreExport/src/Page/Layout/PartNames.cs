namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	/// <summary>
	/// Relationship id prefixes of the parts a page adds; the page's base name follows them.
	/// </summary>
	internal static class PartNames
	{
		public const string HeaderId = "rIdHeader";
		public const string FooterId = "rIdFooter";
	}
}
