namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVValueAggregateEncoding, as the report serializers map it.
	/// </summary>
	public class DVValueAggregateEncoding : DVAggregateEncoding
	{
	}
}
