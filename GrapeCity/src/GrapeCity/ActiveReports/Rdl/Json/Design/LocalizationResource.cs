namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of LocalizationResource, as the report serializers map it.
	/// </summary>
	public class LocalizationResource
	{
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.LocalizationItem[] Data { get; set; }
		public string Language { get; set; }
	}
}
