/*
 * Maps a requested font family name to another family name.
 */
namespace GrapeCity.ActiveReports.Drawing
{
	public interface IFontNameResolver
	{
		string GetFontFamily(string fontFamily);
	}
}
