namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DVEncoding, as the report serializers map it.
	/// </summary>
	public class DVEncoding
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DVEncodingField? Field { get; set; }
	}
}
