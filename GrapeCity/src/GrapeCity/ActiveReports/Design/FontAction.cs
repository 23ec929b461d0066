/*
 * Font edits: toggling bold, italic or underline, or setting the font name or size.
 */
namespace GrapeCity.ActiveReports.Design
{
	internal enum FontAction
	{
		ToggleBold,
		ToggleItalic,
		ToggleUnderline,
		SetFontName,
		SetFontSize
	}
}
