/*
 * Holds the annotation pages and the current annotation selection for one viewer, and leaves item
 * creation to subclasses through Create and CanCreate. Pages are supplied at construction, and
 * Dispose swaps them for an empty collection. GetPageSafe turns an out-of-range index into the
 * null page instead of indexing. ReplaceSelection and ClearSelection both assign through the
 * Selection setter, so each change goes through SetProperty. NullInstance is a book with no pages
 * that creates nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.Viewer.Common.Model.Annotations
{
    /// <summary>
    /// Represents a logical volume of annotations pages for a viewer instance.
    /// </summary>
    public abstract class AnnotationBook : ActiveModel, IDisposable
    {
        /// <summary>
        /// Never null: the Selection setter substitutes Selection.Empty for a null value.
        /// </summary>
        private Selection _selection = Selection.Empty;
        private IItemCollection<AnnotationsPage> _pages;

        public static readonly AnnotationBook NullInstance = new NullAnnotationBook();

        private class NullAnnotationBook : AnnotationBook
        {
            public NullAnnotationBook()
                :base(ItemCollectionExtensions.FromLambda<AnnotationsPage>(() => 0, i => null))
            {
            }

            public override AnnotationItem Create(AnnotationKind type, Rect bounds)
            {
                // The null book creates no items, and CanCreate reports false for every kind.
                return null;
            }

            public override bool CanCreate(AnnotationKind type)
            {
                return false;
            }

            /// <summary>
            /// Both overrides have empty bodies, so handlers passed to them are not stored.
            /// </summary>
            protected override void AddPropertyChanged(System.ComponentModel.PropertyChangedEventHandler value) { }
            protected override void RemovePropertyChanged(System.ComponentModel.PropertyChangedEventHandler value) { }
        }

        /// <summary>
        /// Creates a default instance of the annotation object model.
        /// </summary>
        protected AnnotationBook(IItemCollection<AnnotationsPage> pages)
        {
            if(pages == null) throw new ArgumentNullException(nameof(pages));
            _pages = pages;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Nothing is changed when disposing is false.
            if (!disposing)
            {
                return;
            }
            // An empty collection rather than null keeps Pages non-null after disposal, and
            // GetPageSafe then returns the null page for any index.
            _pages = ItemCollectionExtensions.FromLambda<AnnotationsPage>(() => 0, i => null);
        }

        /// <inheritdoc/>
        public IItemCollection<AnnotationsPage> Pages
        {
            get { return _pages; }
        }

        /// <inheritdoc />
        public IDisposable ObserveRange(Observable<Range> range, Func<AnnotationsPage, int, IDisposable> subscribeItem)
        {
            return Pages.ObserveRangeOnStaticCollection(range, subscribeItem);
        }

        public Selection Selection
        {
            get { return _selection; }
            // Assigning null stores Selection.Empty.
            set { SetProperty(() => Selection, ref _selection, value ?? Selection.Empty); }
        }

        /// <inheritdoc/>
        public AnnotationsPage GetPageSafe(int pageIndex)
        {
            // With 3 pages, index 2 returns the last page, while -1 or 3 returns
            // AnnotationsPage.NullInstance.
            if (pageIndex < 0 || pageIndex >= Pages.Count)
            {
                return AnnotationsPage.NullInstance;
            }
            return Pages[pageIndex];
        }

        public void ReplaceSelection(int pageIndex, AnnotationItem item)
        {
            // Wraps the single item in a one-element sequence.
            ReplaceSelection(pageIndex, new[] { item });
        }

        public void ReplaceSelection(int pageIndex, IEnumerable<AnnotationItem> items)
        {
            // ToList enumerates the items immediately and copies them, so later changes to the
            // caller's collection do not alter the stored selection. A null items argument makes
            // ToList throw ArgumentNullException.
            Selection = new Selection(pageIndex, items.ToList().AsReadOnly());
        }

        public void ClearSelection()
        {
            Selection = Selection.Empty;
        }

        public abstract AnnotationItem Create(AnnotationKind type, Rect bounds);
        public abstract bool CanCreate(AnnotationKind type);
    }
}
