/*
 * Keeps a list of NodeAttribute items and moves or drops them as text is edited. PositionChanged
 * shifts each item's position through TextRange.UpdatePos. BlockDeleting removes items whose
 * position falls inside a deleted rectangle. Both report whether anything changed. The explicit
 * Sort members forward to the base list sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ItemCollection2 : PositionedListBase<NodeAttribute>, IAnnotationMarkerCollection, ISortedList<NodeAttribute>
    {
		public virtual bool PositionChanged(int start, int line, int delta, int deltaY)
		{
			bool result = false;

			foreach (NodeAttribute data in this)
			{
				Point p = data.Position;
				
				// With no line change, items on later lines are unaffected, so the loop stops;
				// this relies on the items being ordered by line.
				if (deltaY == 0 && p.Y > line)
					break;

                if (TextRange.UpdatePos(start, line, delta, deltaY, ref p, data.Name == Defaults.DefinitionScopeEnd))
				{
					data.Position = p;
					result = true;
				}
			}

			return result;
		}

		public virtual bool BlockDeleting(Rectangle rect)
		{
			bool result = false;

			// Walks backwards so RemoveAt does not shift the indices still to be visited.
			for (int i = Count - 1; i >= 0; i--)
				if (InsideRange(this[i].Position, rect))
				{
					RemoveAt(i);
					result = true;
				}

			return result;
		}

		void IAnnotationMarkerCollection.Sort()
		{
			base.Sort();
		}

		void ISortedList<NodeAttribute>.Sort(IComparer<NodeAttribute> comparer)
		{
			base.Sort(comparer);
		}
	}
}
