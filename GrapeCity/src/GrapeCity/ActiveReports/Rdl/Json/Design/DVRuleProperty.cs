namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVRuleProperty, as the report serializers map it.
	/// </summary>
	public class DVRuleProperty
	{
		public global::GrapeCity.ActiveReports.PageReportModel.DV.TargetProperty? TargetProperty { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
