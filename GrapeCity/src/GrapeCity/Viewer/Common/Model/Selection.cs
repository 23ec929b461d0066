/*
 * Pairs a page index with a set of annotation items. Empty uses page 0 with no items.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Viewer.Common.Model
{
    namespace Annotations
    {
        public sealed class Selection
        {
            private readonly int _pageIndex;
            private readonly IEnumerable<AnnotationItem> _items;

            internal Selection(int pageIndex, IEnumerable<AnnotationItem> items)
            {
                _pageIndex = pageIndex;
                _items = items;
            }

            public int PageIndex { get { return _pageIndex; } }

            public static Selection Empty = new Selection(0, new AnnotationItem[0]);

            /// <summary>
            /// Only the items are checked: a selection with no items counts as empty whatever its
            /// PageIndex.
            /// </summary>
            public bool IsEmpty => !_items.Any();

            public IEnumerable<AnnotationItem> Items { get { return _items; } }
        }
    }
}
