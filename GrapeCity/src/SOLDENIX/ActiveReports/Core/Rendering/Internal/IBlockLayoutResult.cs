/*
 * Describes the outcome of laying out one block: its size, the laid-out body, a leftover tail
 * group, and flags for failure, splitting, completion and page breaks.
 */
using GrapeCity.ActiveReports.Layout;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IBlockLayoutResult<out T>
	{
		int Size { get; }

		T Body { get; }

		ILayoutGroup<T> Tail { get; }

		bool IsFailed { get; }

		bool IsSplit { get; }

		bool IsCompleted { get; }

		bool IsPageBreak { get; }

		bool IsPageBreakAfter { get; }

		EndSection EndSection { get; }
	}
}
