namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of AztecOptions, as the report serializers map it.
	/// </summary>
	public class AztecOptions
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Encoding { get; set; }
		public int? ErrorCorrection { get; set; }
		public int? Layers { get; set; }
	}
}
