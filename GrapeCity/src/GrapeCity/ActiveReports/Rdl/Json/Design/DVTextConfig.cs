namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVTextConfig, as the report serializers map it.
	/// </summary>
	public class DVTextConfig
	{
		public global::GrapeCity.ActiveReports.PageReportModel.Style ConnectingLine { get; set; }
		public global::GrapeCity.DataVisualization.Options.LinePosition? LinePosition { get; set; }
		public double? Offset { get; set; }
		public global::GrapeCity.DataVisualization.Options.OverlappingLabels? OverlappingLabels { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public string Template { get; set; }
		public global::GrapeCity.DataVisualization.Options.TextPosition? TextPosition { get; set; }
	}
}
