/*
 * Has the same parameters and return type as Stream.Read(byte[], int, int): a buffer, an offset
 * and a count.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal delegate int ReadDelegate(byte[] buffer, int offset, int count);
}
