namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of LocalizationItem, as the report serializers map it.
	/// </summary>
	public class LocalizationItem
	{
		public string Name { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
