namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVBar, as the report serializers map it.
	/// </summary>
	public class DVBar
	{
		public double? BottomWidth { get; set; }
		public double? NeckHeight { get; set; }
		public double? Overlap { get; set; }
		public double? TopWidth { get; set; }
		public double? Width { get; set; }
	}
}
