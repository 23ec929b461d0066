/*
 * Inclusive first and last page of a section; Invalid sets both to -1.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal struct PageRange
{
	public static readonly PageRange Invalid = new PageRange(-1, -1);

	public readonly int Start;

	public readonly int End;

	public PageRange(int start, int end)
	{
		Start = start;
		End = end;
	}
}
