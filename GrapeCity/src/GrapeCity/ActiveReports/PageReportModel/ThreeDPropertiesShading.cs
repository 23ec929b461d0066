namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ThreeDPropertiesShading (written from its callers).
	/// </summary>
	public enum ThreeDPropertiesShading
	{
		None,
		Simple,
		Real,
	}
}
