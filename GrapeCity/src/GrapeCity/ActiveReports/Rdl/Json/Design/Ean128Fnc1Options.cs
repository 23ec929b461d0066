namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Ean128Fnc1Options, as the report serializers map it.
	/// </summary>
	public class Ean128Fnc1Options
	{
		public float? BarAdjust { get; set; }
		public float? ModuleSize { get; set; }
		public int? Resolution { get; set; }
	}
}
