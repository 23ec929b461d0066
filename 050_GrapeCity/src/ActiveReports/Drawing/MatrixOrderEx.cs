/*
 * Whether a matrix operation is prepended (0) or appended (1).
 */
namespace GrapeCity.ActiveReports.Drawing
{
	public enum MatrixOrderEx
	{
		Prepend = 0,
		Append = 1
	}
}
