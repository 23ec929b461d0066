namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ThreeDPropertiesDrawingStyle (written from its callers).
	/// </summary>
	public enum ThreeDPropertiesDrawingStyle
	{
		Default,
		Cylinder,
		Cube,
	}
}
