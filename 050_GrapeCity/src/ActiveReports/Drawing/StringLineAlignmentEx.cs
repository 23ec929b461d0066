/*
 * Line alignments Near, Center and Far, numbered 0 to 2.
 */
namespace GrapeCity.ActiveReports.Drawing
{
	public enum StringLineAlignmentEx
	{
		Near,

		Center,

		Far
	}
}
