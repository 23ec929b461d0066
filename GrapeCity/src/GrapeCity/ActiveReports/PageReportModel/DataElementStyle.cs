namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's DataElementStyle (written from its callers).
	/// </summary>
	public enum DataElementStyle
	{
		Auto,
		Element,
		Attribute,
		ElementNormal,
		AttributeNormal,
	}
}
