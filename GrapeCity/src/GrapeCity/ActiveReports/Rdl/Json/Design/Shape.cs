namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Shape, as the report serializers map it.
	/// </summary>
	public class Shape : ReportItem
	{
		public Shape()
		{
			Type = "shape";
		}

		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleDescription { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.RoundingRadius RoundingRadius { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ShapeStyle { get; set; }
	}
}
