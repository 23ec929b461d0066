namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVRule, as the report serializers map it.
	/// </summary>
	public class DVRule
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Condition { get; set; }
		public string Name { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVRuleProperty[] RuleProperties { get; set; }
	}
}
