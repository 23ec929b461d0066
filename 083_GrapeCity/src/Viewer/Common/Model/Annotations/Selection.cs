/*
 * Unchanging pair of a page index and the annotation items selected on it. Empty stands for no
 * selection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.Viewer.Common.Model.Annotations
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class Selection
    {
        internal Selection(int pageIndex, IEnumerable<AnnotationItem> items)
        {
            this._pageIndex = pageIndex;
            // The sequence is stored without being copied. AnnotationBook passes a read-only list.
            this._items = items;
        }

        public int PageIndex => this._pageIndex;

        /// <summary>
        /// Calls Any on each access, so a lazy source would be enumerated again every time.
        /// </summary>
        public bool IsEmpty => !this._items.Any();

        public IEnumerable<AnnotationItem> Items => this._items;

        public static Selection Empty = new Selection(0, new AnnotationItem[] {});
        private readonly int _pageIndex;
        private readonly IEnumerable<AnnotationItem> _items;
    }
}
