namespace GrapeCity.ActiveReports.Drawing.Gdi;

/// <summary>
/// How text drawn on a canvas from <see cref="GraphicsCanvasFactory"/> is hinted: the designer
/// passes <see cref="TrueType"/> when the configuration turns TrueType font hinting on.
/// </summary>
public enum FontHinting
{
	/// <summary>
	/// The canvas's usual anti-aliased, grid-fitted text.
	/// </summary>
	Default,

	/// <summary>
	/// TrueType hinting: glyphs are fitted to the pixel grid with ClearType.
	/// </summary>
	TrueType,
}
