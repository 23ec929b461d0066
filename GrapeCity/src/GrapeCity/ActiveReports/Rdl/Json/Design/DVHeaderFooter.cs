namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVHeaderFooter, as the report serializers map it.
	/// </summary>
	public class DVHeaderFooter
	{
		public global::GrapeCity.DataVisualization.Options.HAlign? HAlign { get; set; }
		public double? Height { get; set; }
		public object Item { get; set; }
		public object LevelCount { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style TextStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Title { get; set; }
		public global::GrapeCity.DataVisualization.Options.VAlign? VAlign { get; set; }
	}
}
