namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// The interactive-sort icons the viewer's link provider shows beside a sortable header (written from its caller,
	/// ViewerLinkProvider; declared nowhere in the tree): plain 8px SVG triangles in the style of its collapse/expand icons.
	/// </summary>
	internal static class SvgConstants
	{
		public const string None = "<svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" width=\"8px\" height=\"8px\" viewBox=\"0 0 140 140\"><path d=\"M 70 10 L 120 60 H 20 z M 70 130 L 120 80 H 20 z\" fill=\"Gray\"/></svg>";

		public const string Ascending = "<svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" width=\"8px\" height=\"8px\" viewBox=\"0 0 140 140\"><path d=\"M 70 20 L 130 120 H 10 z\" fill=\"Black\"/></svg>";

		public const string Descending = "<svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" width=\"8px\" height=\"8px\" viewBox=\"0 0 140 140\"><path d=\"M 70 120 L 130 20 H 10 z\" fill=\"Black\"/></svg>";
	}
}
