namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of OverflowPlaceHolder, as the report serializers map it.
	/// </summary>
	public class OverflowPlaceHolder : ReportItem
	{
		public OverflowPlaceHolder()
		{
			Type = "overflowplaceholder";
		}

		public string OverflowName { get; set; }
	}
}
