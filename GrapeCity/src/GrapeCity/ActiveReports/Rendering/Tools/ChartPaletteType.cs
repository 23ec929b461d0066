namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Specifies the kind of palette used by a chart.
	/// </summary>
	public enum ChartPaletteType
	{
		/// <summary>
		/// Standard palette.
		/// </summary>
		Standard = 0,

		/// <summary>
		/// Custom palette.
		/// </summary>
		Custom = 1,

		/// <summary>
		/// Theme palette.
		/// </summary>
		Theme = 2
	}
}
