namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Action, as the report serializers map it.
	/// </summary>
	public class Action
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.ApplyParameters ApplyParameters { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BookmarkLink { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Drillthrough Drillthrough { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Hyperlink { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Slice Slice { get; set; }
	}
}
