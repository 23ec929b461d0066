namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Represents the types of chart palettes.
	/// </summary>
	public enum ChartPaletteType
	{
		/// <summary>
		/// Standard palette.
		/// </summary>
		Standard,

		/// <summary>
		/// User-defined colors.
		/// </summary>
		Custom,

		/// <summary>
		/// Chart theme colors.
		/// </summary>
		Theme
	}
}
