namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's FontWeight (written from its callers).
	/// </summary>
	public enum FontWeight
	{
		Bold,
		Regular,
		Normal,
		Bolder,
		Heavy,
		Lighter,
		Thin,
		W1000,
		W900,
		W800,
		W700,
		W600,
		W500,
		W400,
		W300,
		W200,
		W100,
		W0,
		Light,
	}
}
