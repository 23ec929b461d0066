/*
 * Text trimming modes numbered 0 to 5, with None as the default.
 */
namespace GrapeCity.ActiveReports.Drawing
{
	public enum StringTrimmingEx
	{
		None,

		Character,

		Word,

		EllipsisCharacter,

		EllipsisWord,

		EllipsisPath
	}
}
