namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of BandedListDetails, as the report serializers map it.
	/// </summary>
	public class BandedListDetails : BandedListBand
	{
	}
}
