/*
 * Digit substitution choices, with User as 0 and the default.
 */
namespace GrapeCity.ActiveReports.Drawing
{
	public enum StringDigitSubstituteEx
	{
		User,

		None,

		National,

		Traditional
	}
}
