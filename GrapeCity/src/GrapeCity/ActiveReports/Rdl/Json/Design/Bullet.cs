namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Bullet, as the report serializers map it.
	/// </summary>
	public class Bullet : ReportItem
	{
		public Bullet()
		{
			Type = "bullet";
		}

		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleDescription { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BestValue { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Interval { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LabelFontColor { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LabelFontFamily { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LabelFontSize { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LabelFontStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LabelFormat { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Orientation { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Range1Boundary { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Range2Boundary { get; set; }
		public bool ShowLabels { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TargetLineColor { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TargetLineWidth { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TargetShape { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TargetValue { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TickMarks { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TicksLineColor { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TicksLineWidth { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ValueColor { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo WorstValue { get; set; }
	}
}
