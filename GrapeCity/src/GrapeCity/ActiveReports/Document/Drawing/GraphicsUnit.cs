namespace GrapeCity.ActiveReports.Document.Drawing
{
	/// <summary>
	/// The unit of a report <see cref="Font"/>'s size. Written for this tree from its callers: Font and its
	/// converters cast it to and from System.Drawing.GraphicsUnit, so the values are that enum's.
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
