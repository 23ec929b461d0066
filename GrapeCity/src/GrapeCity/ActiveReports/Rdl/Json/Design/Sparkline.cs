namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Sparkline, as the report serializers map it.
	/// </summary>
	public class Sparkline : ReportItem
	{
		public Sparkline()
		{
			Type = "sparkline";
		}

		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleDescription { get; set; }
		public string DataSetName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ParameterCollection DataSetParameters { get; set; } = new global::GrapeCity.ActiveReports.PageReportModel.ParameterCollection();
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo FillColor { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Filter[] Filters { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo GradientEndColor { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo GradientStyle { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Group Group { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineColor { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineWidth { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MarkerColor { get; set; }
		public object MarkerVisibility { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MaximumColumnWidth { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo RangeFillColor { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo RangeGradientEndColor { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo RangeGradientStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo RangeLowerBound { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo RangeUpperBound { get; set; }
		public object RangeVisibility { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SeriesValue { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression[] SortExpressions { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SparklineType { get; set; }
	}
}
