namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// TOC And Image
	/// </summary>
	public enum PictureAlignment
	{
		/// <summary>
		/// TopLeft is value 0; Center sits between the top and bottom pairs at 2.
		/// </summary>
		TopLeft,

		TopRight,

		Center,

		BottomLeft,

		BottomRight
	}
}
