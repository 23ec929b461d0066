namespace GrapeCity.ActiveReports.Export.Excel.Section
{
	/// <summary>The orientation the section Excel export gives its sheets' print setup; Unspecified takes each page's own.</summary>
	public enum PageOrientation
	{
		Unspecified,
		Portrait,
		Landscape
	}
}
