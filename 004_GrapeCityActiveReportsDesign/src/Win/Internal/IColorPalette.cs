/*
 * Contract for a color palette: default color strings plus a settable integer color.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IColorPalette
	{
		string[] DefaultPalette { get; }
		string DefaultColor { get; }
		int Color { get; set; }
	}
}
