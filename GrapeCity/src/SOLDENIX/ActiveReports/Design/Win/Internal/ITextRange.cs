/*
 * Contracts for positioned text ranges and sorted collections of them. ITextRange has a start
 * point, an end point and a size, and can be cloned. ISortedList adds exact, first and last
 * lookups that each return whether a match was found and give an index, all taking the comparer to
 * use, plus a Sort by comparer. ITextRangeList adds UpdatePosition, which takes a point and an x/y
 * delta. IRangeGroup collects ranges and reacts to a deleted block rectangle or a position change
 * against a range list and comparer.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ITextRange : System.ICloneable
	{
		Point StartPoint { get; set; }
		Point EndPoint { get; set; }
		Size Size { get; set; }
		bool IsEmpty { get; }
	}

	/// <summary>
	/// Each lookup is declared for both generic and non-generic comparers, so implementers must
	/// support both kinds.
	/// </summary>
	internal interface ISortedList<T> : System.Collections.Generic.IList<T>, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable
	{
		bool FindExact(T item, out int index, System.Collections.Generic.IComparer<T> comparer);
		bool FindFirst(T item, out int index, System.Collections.Generic.IComparer<T> comparer);
		bool FindLast(T item, out int index, System.Collections.Generic.IComparer<T> comparer);
		bool FindExact(object item, out int index, System.Collections.IComparer comparer);
		bool FindFirst(object item, out int index, System.Collections.IComparer comparer);
		bool FindLast(object item, out int index, System.Collections.IComparer comparer);
		void Sort(System.Collections.Generic.IComparer<T> comparer);
	}

	internal interface ITextRangeList : ISortedList<ITextRange>, System.Collections.Generic.IList<ITextRange>, System.Collections.Generic.ICollection<ITextRange>, System.Collections.Generic.IEnumerable<ITextRange>, System.Collections.IEnumerable
	{
		bool UpdatePosition(ITextRange range, int x, int y, int deltaX, int deltaY);
	}

	/// <summary>
	/// Because a group is itself an ITextRange, it can be stored or passed wherever a single range
	/// is expected.
	/// </summary>
	internal interface IRangeGroup : ITextRange, System.ICloneable
	{
		void Clear();
		bool Contains(ITextRange range);
		int Add(IRangeGroup group);
		void GetRanges(System.Collections.Generic.IList<ITextRange> ranges);
		bool BlockDeleting(Rectangle rect, ITextRangeList ranges, System.Collections.Generic.IComparer<ITextRange> comparer);
		bool PositionChanged(int x, int y, int deltaX, int deltaY, ITextRangeList ranges, System.Collections.Generic.IComparer<ITextRange> comparer);
		ITextRange Range { get; }
		ISortedList<ITextRange> Ranges { get; }
		int Index { get; }
	}
}
