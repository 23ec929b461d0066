namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ThreeDPropertiesProjectionMode (written from its callers).
	/// </summary>
	public enum ThreeDPropertiesProjectionMode
	{
		Orthographic,
		Orthogonal,
		Perspective,
	}
}
