namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of FormattedText, as the report serializers map it.
	/// </summary>
	public class FormattedText : ReportItem
	{
		public FormattedText()
		{
			Type = "formattedtext";
		}

		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleDescription { get; set; }
		public object EncodeMailMergeFields { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Html { get; set; }
		public global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition> MailMergeFields { get; set; }
	}
}
