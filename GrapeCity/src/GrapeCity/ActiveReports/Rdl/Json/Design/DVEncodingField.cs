namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVEncodingField, as the report serializers map it.
	/// </summary>
	public class DVEncodingField
	{
		public string[] Captions { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType FieldType { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVSubfield[] Subfields { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo[] Value { get; set; }
	}
}
