namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DataMatrixOptions, as the report serializers map it.
	/// </summary>
	public class DataMatrixOptions
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Ecc000_140SymbolSize { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Ecc200EncodingMode { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Ecc200SymbolSize { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo EccMode { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Encoding { get; set; }
		public int? FileIdentifier { get; set; }
		public int? StructureNumber { get; set; }
		public bool? StructuredAppend { get; set; }
	}
}
