namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Where an Image places its picture across its width (written from its callers; Left is the
	/// value the serializer leaves unwritten).
	/// </summary>
	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right
	}
}
