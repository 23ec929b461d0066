namespace GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel
{
	/// <summary>
	/// The RTF drawing shape types (the shapeType property of a \shp group) that the export writes.
	/// </summary>
	internal enum ShapeType
	{
		Rectangle = 1,
		RoundRect = 2,
		Ellisp = 3,
		CrossLine = 20,
		/// <summary>A picture frame: the shape that holds an image.</summary>
		Line = 75,
		TextBox = 202
	}
}
