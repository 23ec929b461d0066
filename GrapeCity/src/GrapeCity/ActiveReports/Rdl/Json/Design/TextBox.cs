namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TextBox, as the report serializers map it.
	/// </summary>
	public class TextBox : ReportItem
	{
		public TextBox()
		{
			Type = "textbox";
		}

		public bool? CanGrow { get; set; }
		public bool? CanShrink { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementStyle? DataElementStyle { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.ToggleImage ToggleImage { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.UserSort UserSort { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get; set; }
	}
}
