namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ReportParameter, as the report serializers map it.
	/// </summary>
	public class ReportParameter
	{
		public bool AllowBlank { get; set; }
		public ReportParameterDataType DataType { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DefaultValue DefaultValue { get; set; }
		public string DisplayFormat { get; set; }
		public bool Hidden { get; set; }
		public bool MultiValue { get; set; }
		public bool Multiline { get; set; }
		public string Name { get; set; }
		public bool Nullable { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Prompt { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SelectAllValue { get; set; }
		public object Type { get; set; }
		public bool UsedInQuery { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.ValidValues ValidValues { get; set; }
	}
}
