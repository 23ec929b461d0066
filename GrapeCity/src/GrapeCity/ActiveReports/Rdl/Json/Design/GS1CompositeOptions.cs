namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of GS1CompositeOptions, as the report serializers map it.
	/// </summary>
	public class GS1CompositeOptions
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo CompositeType { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
