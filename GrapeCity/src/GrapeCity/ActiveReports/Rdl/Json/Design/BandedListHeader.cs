namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of BandedListHeader, as the report serializers map it.
	/// </summary>
	public class BandedListHeader : BandedListBand
	{
		public bool? RepeatOnNewPage { get; set; }
	}
}
