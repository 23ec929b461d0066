namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVPlotConfig, as the report serializers map it.
	/// </summary>
	public class DVPlotConfig
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Action Action { get; set; }
		public global::GrapeCity.DataVisualization.Options.AxisMode? AxisMode { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVBar Bar { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVLineStyle BarLineStyle { get; set; }
		public bool? BarLines { get; set; }
		public global::GrapeCity.DataVisualization.Options.ClippingMode? ClippingMode { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVCustomLabel[] CustomLabels { get; set; }
		public double? InnerRadius { get; set; }
		public global::GrapeCity.DataVisualization.Options.LineAspect? LineAspect { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVLineStyle LineStyle { get; set; }
		public double? Offset { get; set; }
		public double? Opacity { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVOverlay[] Overlays { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVPointer[] Pointers { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVRule[] Rules { get; set; }
		public global::GrapeCity.DataVisualization.Options.ShowNulls? ShowNulls { get; set; }
		public int? StartAngle { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style Style { get; set; }
		public bool? SwapAxes { get; set; }
		public int? Sweep { get; set; }
		public double? SymbolOpacity { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DV.SymbolShape? SymbolShape { get; set; }
		public int? SymbolSize { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Style SymbolStyle { get; set; }
		public bool? Symbols { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVTextConfig Text { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVTooltipConfig Tooltip { get; set; }
		public bool? UnpivotData { get; set; }
	}
}
