namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Table, as the report serializers map it.
	/// </summary>
	public class Table : DataRegion
	{
		public Table()
		{
			Type = "table";
		}

		public string DetailDataCollectionName { get; set; }
		public string DetailDataElementName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput? DetailDataElementOutput { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableDetails Details { get; set; }
		public bool? FillPage { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length FixedHeight { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length FixedWidth { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableFooter Footer { get; set; }
		public int? FrozenColumns { get; set; }
		public int? FrozenRows { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableHeader Header { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MaxDetailsPerPage { get; set; }
		public string OverflowName { get; set; }
		public bool? PreventOrphanedFooter { get; set; }
		public bool? PreventOrphanedHeader { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.RepeatBlankRows? RepeatBlankRows { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableColumn[] TableColumns { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TableGroup[] TableGroups { get; set; }
	}
}
