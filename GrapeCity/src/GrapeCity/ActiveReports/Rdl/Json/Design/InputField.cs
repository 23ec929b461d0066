namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of InputField, as the report serializers map it.
	/// </summary>
	public class InputField : ReportItem
	{
		public InputField()
		{
			Type = "inputfield";
		}

		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo CheckSize { get; set; }
		public object CheckStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Checked { get; set; }
		public object FieldName { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.InputType? InputType { get; set; }
		public object MaxLength { get; set; }
		public object Multiline { get; set; }
		public object Password { get; set; }
		public object Readonly { get; set; }
		public object Required { get; set; }
		public object SpellCheck { get; set; }
		public object TabIndex { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
