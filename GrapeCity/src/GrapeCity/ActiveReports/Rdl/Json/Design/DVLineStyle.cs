namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVLineStyle, as the report serializers map it.
	/// </summary>
	public class DVLineStyle
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Color { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Style { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Width { get; set; }
	}
}
