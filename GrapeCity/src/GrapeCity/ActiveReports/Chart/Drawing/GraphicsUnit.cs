namespace GrapeCity.ActiveReports.Chart.Drawing
{
	/// <summary>
	/// The unit of a chart <see cref="Font"/>'s size; the values are those of System.Drawing.GraphicsUnit.
	/// </summary>
	public enum GraphicsUnit
	{
		World = 0,
		Display = 1,
		Pixel = 2,
		Point = 3,
		Inch = 4,
		Document = 5,
		Millimeter = 6
	}
}
