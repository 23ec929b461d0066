namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Tablix, as the report serializers map it.
	/// </summary>
	public class Tablix : DataRegion
	{
		public Tablix()
		{
			Type = "tablix";
		}

		public Tablix(TablixHierarchy rowHierarchy, TablixHierarchy columnHierarchy, TablixCell[][] corner, TablixBody body)
			: this()
		{
			RowHierarchy = rowHierarchy;
			ColumnHierarchy = columnHierarchy;
			Corner = corner;
			Body = body;
		}

		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TablixBody Body { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TablixHierarchy ColumnHierarchy { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TablixCell[][] Corner { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? FixedHeight { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? FixedWidth { get; set; }
		public int? FrozenColumns { get; set; }
		public int? FrozenRows { get; set; }
		public int? GroupsBeforeRowHeaders { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.LayoutDirection? LayoutDirection { get; set; }
		public string OverflowName { get; set; }
		public bool? RepeatColumnHeaders { get; set; }
		public bool? RepeatRowHeaders { get; set; }
		public bool? RepeatToFill { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TablixHierarchy RowHierarchy { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression[] SortExpressions { get; set; }
	}
}
