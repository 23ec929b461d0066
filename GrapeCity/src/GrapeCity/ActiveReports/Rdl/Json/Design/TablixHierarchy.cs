namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of TablixHierarchy, as the report serializers map it.
	/// </summary>
	public class TablixHierarchy
	{
		public TablixHierarchy(global::GrapeCity.ActiveReports.PageReportModel.Length[] levelSizes, global::System.Collections.Generic.IEnumerable<TablixMember> members)
		{
			LevelSizes = levelSizes;
			Members = global::System.Linq.Enumerable.ToArray(members);
		}

		public global::GrapeCity.ActiveReports.PageReportModel.Length[] LevelSizes { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.TablixMember[] Members { get; set; }
	}
}
