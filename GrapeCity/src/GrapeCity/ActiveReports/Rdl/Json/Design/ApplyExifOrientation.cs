namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ApplyExifOrientation, as the report serializers map it.
	/// </summary>
	public enum ApplyExifOrientation
	{
		Auto,
	}
}
