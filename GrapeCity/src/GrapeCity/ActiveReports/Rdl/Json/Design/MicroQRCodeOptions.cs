namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of MicroQRCodeOptions, as the report serializers map it.
	/// </summary>
	public class MicroQRCodeOptions
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Encoding { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ErrorLevel { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Mask { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Version { get; set; }
	}
}
