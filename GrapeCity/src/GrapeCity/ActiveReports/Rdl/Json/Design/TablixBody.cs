namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TablixBody, as the report serializers map it.
	/// </summary>
	public class TablixBody
	{
		public TablixBody(global::System.Collections.Generic.IEnumerable<global::GrapeCity.ActiveReports.PageReportModel.Length> columns, global::System.Collections.Generic.IEnumerable<TablixRow> rows)
		{
			Columns = global::System.Linq.Enumerable.ToArray(columns);
			Rows = global::System.Linq.Enumerable.ToArray(rows);
		}

		public global::GrapeCity.ActiveReports.PageReportModel.Length[] Columns { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TablixRow[] Rows { get; set; }
	}
}
