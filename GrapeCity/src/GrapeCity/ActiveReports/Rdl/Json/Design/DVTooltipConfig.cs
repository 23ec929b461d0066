namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVTooltipConfig, as the report serializers map it.
	/// </summary>
	public class DVTooltipConfig
	{
		public string Template { get; set; }
	}
}
