namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Values are not in angle order: 180 degrees is 1 and 90 degrees is 2, so the angle is not the
	/// value times 90.
	/// </summary>
	public enum Rotation
	{
		None,

		Rotate90Degrees = 2,

		Rotate180Degrees = 1,

		Rotate270Degrees = 3
	}
}
