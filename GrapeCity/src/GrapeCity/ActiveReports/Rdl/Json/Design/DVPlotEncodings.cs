namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVPlotEncodings, as the report serializers map it.
	/// </summary>
	public class DVPlotEncodings
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVCategoryEncoding Category { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVAggregateEncoding Color { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVDetailEncoding[] Details { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVAggregateEncoding Shape { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVAggregateEncoding Size { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVTextEncoding[] Texts { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVValueAggregateEncoding[] Values { get; set; }
	}
}
