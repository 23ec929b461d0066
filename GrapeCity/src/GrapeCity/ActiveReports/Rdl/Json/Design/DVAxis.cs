namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVAxis, as the report serializers map it.
	/// </summary>
	public class DVAxis
	{
		public bool? AxisLine { get; set; }
		public global::GrapeCity.DataVisualization.Options.AxisType? AxisType { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.AxisDateMode? DateMode { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Format { get; set; }
		public double? Height { get; set; }
		public int? LabelAngle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LabelField { get; set; }
		public int? LabelRowCount { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style LabelStyle { get; set; }
		public bool? Labels { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style LineStyle { get; set; }
		public double? LogBase { get; set; }
		public bool? MajorGrid { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style MajorGridStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MajorTickSize { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style MajorTickStyle { get; set; }
		public global::GrapeCity.DataVisualization.Options.TickMark? MajorTicks { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MajorUnit { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Max { get; set; }
		public double? MaxHeight { get; set; }
		public double? MaxWidth { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Min { get; set; }
		public bool? MinorGrid { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style MinorGridStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MinorTickSize { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style MinorTickStyle { get; set; }
		public global::GrapeCity.DataVisualization.Options.TickMark? MinorTicks { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MinorUnit { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Origin { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.AxisOverlappingLabels? OverlappingLabels { get; set; }
		public string[] Plots { get; set; }
		public global::GrapeCity.DataVisualization.Options.AxisPosition? Position { get; set; }
		public bool? Reversed { get; set; }
		public global::GrapeCity.DataVisualization.Options.ValueScaleType? Scale { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style TextStyle { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Title { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style TitleStyle { get; set; }
		public double? Width { get; set; }
	}
}
