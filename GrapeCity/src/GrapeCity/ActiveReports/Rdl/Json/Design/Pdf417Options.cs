namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Pdf417Options, as the report serializers map it.
	/// </summary>
	public class Pdf417Options
	{
		public int? Columns { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ErrorCorrectionLevel { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Pdf417Type { get; set; }
		public int? Rows { get; set; }
	}
}
