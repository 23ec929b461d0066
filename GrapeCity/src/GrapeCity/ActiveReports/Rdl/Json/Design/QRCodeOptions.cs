namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of QRCodeOptions, as the report serializers map it.
	/// </summary>
	public class QRCodeOptions
	{
		public bool? Connection { get; set; }
		public int? ConnectionNumber { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Encoding { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ErrorLevel { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Mask { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Model { get; set; }
		public int? Version { get; set; }
	}
}
