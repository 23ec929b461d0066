/*
 * Declares three internal values: actnSpec, actnByte and actnWord.
 */
namespace GrapeCity.ActiveReports.Win.DDWord
{
	internal enum ACTN
	{
		actnSpec,
		actnByte,
		actnWord
	}
}
