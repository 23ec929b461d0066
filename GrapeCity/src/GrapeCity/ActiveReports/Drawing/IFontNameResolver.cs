/*
 * Maps a requested font family name to the family name to use.
 */
namespace GrapeCity.ActiveReports.Drawing;

public interface IFontNameResolver
{
	string GetFontFamily(string fontFamily);
}
