/*
 * Supplies an ITextSpanList backed by a generic list, routing the interface's Sort to List's
 * comparer-based sort.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TextSpanList : List<ITextSpan>, ITextSpanList
    {
        public TextSpanList()
        {
        }

        void ITextSpanList.Sort(IComparer<ITextSpan> comparer)
        {
            Sort(comparer);
        }
    }
}
