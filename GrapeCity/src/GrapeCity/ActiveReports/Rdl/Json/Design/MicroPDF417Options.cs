namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of MicroPDF417Options, as the report serializers map it.
	/// </summary>
	public class MicroPDF417Options
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo CompactionMode { get; set; }
		public int? FileID { get; set; }
		public int? SegmentCount { get; set; }
		public int? SegmentIndex { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Version { get; set; }
	}
}
