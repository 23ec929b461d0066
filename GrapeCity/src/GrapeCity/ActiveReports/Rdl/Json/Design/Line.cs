namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Line, as the report serializers map it.
	/// </summary>
	public class Line : ReportItem
	{
		public Line()
		{
			Type = "line";
		}

		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleDescription { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Point EndPoint { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineColor { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineWidth { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Point StartPoint { get; set; }
	}
}
