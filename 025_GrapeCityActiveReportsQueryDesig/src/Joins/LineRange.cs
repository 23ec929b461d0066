/*
 * Start offset and length of one line inside a byte buffer.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal struct LineRange
{
    public readonly int Start;
    public readonly int Length;
    public LineRange(int start, int length)
    {
        Start = start;
        Length = length;
    }
}
