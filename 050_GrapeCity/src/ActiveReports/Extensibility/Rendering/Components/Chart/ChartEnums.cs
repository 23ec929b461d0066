namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	/// <summary>
	/// Specifies how chart series are plotted.
	/// </summary>
	public enum ChartSeriesPlotType : byte
	{
		/// <summary>
		/// Depends on the chart type. For Line and Area charts draw as Line series, for the rest as Point.
		/// </summary>
		Auto,

		/// <summary>
		/// Draws series as lines.
		/// </summary>
		Line,

		/// <summary>
		/// Draws series as points.
		/// </summary>
		Point,
	}

	/// <summary>
	/// Specifies the location for the axis.
	/// </summary>
	public enum AxisLocation
	{
		/// <summary>
		/// The axis is placed on the left side of the plot area.
		/// </summary>
		Left,

		/// <summary>
		/// The axis is placed on the right side of the plot area.
		/// </summary>
		Right,
	}

	/// <summary>
	/// Specifies the orientation of the text of axis labels.
	/// </summary>
	public enum AxisTextOrientation
	{
		/// <summary>
		/// System specifies the angle.
		/// </summary>
		Auto,

		/// <summary>
		/// Labels are horizontally aligned and typically drawn across multiple lines.
		/// </summary>
		Horizontal,

		/// <summary>
		/// Labels are drawn on a single line, with each letter rotated 90 degrees clockwise from the preceding letter.
		/// </summary>
		Rotated90,

		/// <summary>
		/// Labels are drawn on a single line, with each letter rotated 90 degrees counterclockwise from the preceding letter.
		/// </summary>
		Rotated270,

		/// <summary>
		/// Labels are drawn so that there is one letter per line, and so that each letter is rotated 90 degrees clockwise from the preceding letter.
		/// </summary>
		Stacked,
	}

	/// <summary>
	/// Specifies the orientation of axis labels.
	/// </summary>
	public enum AxisLabelOrientation
	{
		/// <summary>
		/// System sets the orientation.
		/// </summary>
		Auto,

		/// <summary>
		/// Label text is drawn at an angle.
		/// </summary>
		Angled,

		/// <summary>
		/// Labels are horizontally aligned and typically drawn across multiple lines.
		/// </summary>
		Horizontal,

		/// <summary>
		/// Label text is drawn rotated 90 degrees clockwise.
		/// </summary>
		Rotated90,

		/// <summary>
		/// Label text is drawn rotated 90 degrees counter clockwise.
		/// </summary>
		Rotated270,

		/// <summary>
		/// Labels are drawn so that there is one letter per line, and so that each letter is rotated 90 degrees clockwise from the preceding letter.
		/// </summary>
		Stacked,
	}
}
