using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Gives the fonts of a family in the asked style, for a report whose fonts the host program supplies.
	/// </summary>
	public interface IFontResolver
	{
		FontCollection GetFonts(string familyName, bool isBold, bool isItalic);
	}
}
