namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// A named set of colors given to series or points in turn. PaletteManager reads each set
	/// (but None, which has no colors) from the resource entry "color-" plus its name.
	/// </summary>
	public enum ColorPalette
	{
		None,
		Default,
		Each,
		FruitPunch,
		Iceburg
	}
}
