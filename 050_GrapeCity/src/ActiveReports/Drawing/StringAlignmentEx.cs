/*
 * Horizontal alignments; Justify is 4, so the value 3 is unused.
 */
namespace GrapeCity.ActiveReports.Drawing
{
	public enum StringAlignmentEx
	{
		Near,

		Center,

		Far,

		Justify = 4,
	}
}
