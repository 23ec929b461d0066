/*
 * Whether a matrix operation goes before (Prepend) or after (Append) the existing transform.
 */
namespace GrapeCity.ActiveReports.Drawing;

public enum MatrixOrderEx
{
	Prepend,
	Append
}
