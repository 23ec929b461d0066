/*
 * Keeps SyntaxError entries in position order and keeps their ranges in step with text edits. Each
 * entry's start and end points are shifted through UpdatePos. Entries lying inside a deleted block
 * are removed. Overloads that take a comparer use FindLast to jump near the affected entries
 * instead of scanning from the start. FindErrorAt finds the error at a point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class RangeCollection2 : PositionedListBase<SyntaxError>, IBlockItemCollection, ISortedList<SyntaxError>
    {
		public virtual bool PositionChanged(int start, int line, int delta, int deltaY)
		{
			bool result = false;

			foreach (SyntaxError data in this)
			{
                ITextRange range = data.Range;
				Point p = range.StartPoint;
				
				if (deltaY == 0 && p.Y > line)
					break;

                if (TextRange.UpdatePos(start, line, delta, deltaY, ref p, false))
				{
					range.StartPoint = p;
					result = true;
				}

				p = range.EndPoint;

				if (TextRange.UpdatePos(start, line, delta, deltaY, ref p, true))
				{
					range.EndPoint = p;
					result = true;
				}
			}

			return result;
		}

		public virtual bool BlockDeleting(Rectangle rect)
		{
			bool result = false;

			for (int i = Count - 1; i >= 0; i--)
			{
				ITextRange range = this[i].Range;

                if (InsideRange(range.StartPoint, rect))
					if (InsideRange(new Point(Math.Max(range.EndPoint.X-1,0), range.EndPoint.Y), rect))
				{
					RemoveAt(i);
					result = true;
				}
			}

			return result;
		}

		public virtual bool PositionChanged(
				int start, 
				int line, 
				int delta, 
				int deltaY, 
				IComparer<SyntaxError> comparer)
		{
			bool any_result = false;
			int index;
            // When FindLast reports no match, index moves back one so the scan also covers the
            // preceding entry; Math.Max below keeps it from going negative.
            if (!FindLast(new PositionKey(new Point(start, line)), out index, comparer))
				index--;

            for (int i = Math.Max(index, 0); i < Count; i++)
			{
                SyntaxError data = this[i];

                Point p = data.Position;
                Point ep= data.Range.EndPoint;
				
				// With no line change, entries starting on later lines are unaffected, so the scan
				// stops there.
				if (deltaY == 0 && p.Y > line)
					break;

                bool result = UpdatePos(start, line, delta, deltaY, ref p, false);

				if (result)
				{
                    data.Position = p;
					any_result = true;
				}

                result = UpdatePos(start, line, delta, deltaY, ref ep, true);

                if (result)
                {
                    data.Range.EndPoint = ep;
                    any_result = true;
                }
			}

			return any_result;
		}

        public virtual bool BlockDeleting(Rectangle rect, IComparer<SyntaxError> comparer)
		{
			bool result = false;
			int index;
			// On a match the index moves one past it, and Math.Min below caps it at the last
			// entry, so the backward scan starts no earlier than the found entry.
			if (FindLast(new PositionKey(new Point(rect.Right, rect.Bottom)),out index, comparer))
				index++;

			for (int i = Math.Min(index, this.Count-1); i >= 0; i--)
			{
                SyntaxError data = this[i];
                
                // Scanning backwards in position order, once an entry starts above the block's top
                // line, all earlier ones do too, so the loop stops.
                if (data.Position.Y < rect.Top)
                    break;

                if (InsideRange(data.Position, rect))
                    if (InsideRange(data.Range.EndPoint, rect, true))
                    {
                        RemoveAt(i);
                        result = true;
                    }
			}

			return result;
		}

        public virtual bool FindErrorAt(Point pos, bool includeAdjacent, out int index, IComparer<SyntaxError> comparer)
        {
            bool result = FindLast(new PositionKey(pos), out index, comparer);

            // With includeAdjacent false and no exact match, the entry before index is checked for
            // a range that holds pos inclusively at both ends. For example, a range (2,5)-(8,5)
            // holds pos (4,5), so the method returns true with index on that entry. If the check
            // fails, index is still left one lower than FindLast gave.
            if (!includeAdjacent)
                if (!result)
                {
                    index = index-1;
                    if (index >= 0 && index < Count)
                    {
                        SyntaxError data = this[index];
                        Point p0 = data.Position;
                        Point p1 = data.Range.EndPoint;
                        if (p0.Y < pos.Y || p0.Y == pos.Y && p0.X <= pos.X)
                            if (p1.Y > pos.Y || p1.Y == pos.Y && p1.X >= pos.X)
                                return true;
                    }
                }

            return result;
        }

        void ISortedList<SyntaxError>.Sort(IComparer<SyntaxError> comparer)
        {
            base.Sort(comparer);
        }
	}
}
