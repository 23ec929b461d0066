namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of BandedListFooter, as the report serializers map it.
	/// </summary>
	public class BandedListFooter : BandedListBand
	{
		public bool? PrintAtBottom { get; set; }
		public bool? RepeatOnNewPage { get; set; }
	}
}
