namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ImageSizing (written from its callers).
	/// </summary>
	public enum ImageSizing
	{
		Fit,
		FitProportional,
		AutoSize,
		Clip,
	}
}
