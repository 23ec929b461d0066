namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVSubfield, as the report serializers map it.
	/// </summary>
	public class DVSubfield
	{
		public string Caption { get; set; }
		public string Key { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
