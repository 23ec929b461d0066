/*
 * Holds the per-page annotation collections of a document, together with the current selection,
 * which is a page index plus a read-only snapshot of items. Selection raises property-change
 * notifications through SetProperty, and setting it to null stores Selection.Empty instead.
 * Dispose replaces the page collection with an empty one, so later lookups act as if the book had
 * no pages. NullInstance is a do-nothing book: it has no pages, creates nothing and never delivers
 * PropertyChanged events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.Viewer.Common.Model.Annotations
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class AnnotationBook : ActiveModel, IDisposable
    {
        protected AnnotationBook(IItemCollection<AnnotationsPage> pages)
        {
            // Pages is never null: the constructor rejects null, and Dispose swaps in an empty
            // collection.
            if (pages == null) throw new ArgumentNullException(nameof(pages));
            this._pages = pages;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            // After this, Pages.Count is 0, so GetPageSafe returns AnnotationsPage.NullInstance
            // for every index.
            this._pages = ItemCollectionExtensions.FromLambda<AnnotationsPage>(() => 0, i => null);
        }

        public IItemCollection<AnnotationsPage> Pages => this._pages;

        public IDisposable ObserveRange(Observable<Range> range, Func<AnnotationsPage, int, IDisposable> subscribeItem)
        {
            return this.Pages.ObserveRangeOnStaticCollection(range, subscribeItem);
        }

        public Selection Selection
        {
            get => this._selection;
            set => this.SetProperty(() => this.Selection, ref this._selection, value ?? Selection.Empty);
        }

        /// <summary>
        /// Bounds check: with 3 pages, indexes 0 to 2 return the real page, while -1 or 3 return
        /// the shared null page instead of throwing.
        /// </summary>
        public AnnotationsPage GetPageSafe(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= this.Pages.Count)
            {
                return AnnotationsPage.NullInstance;
            }
            return this.Pages[pageIndex];
        }

        public void ReplaceSelection(int pageIndex, AnnotationItem item)
        {
            this.ReplaceSelection(pageIndex, new[] {item});
        }

        public void ReplaceSelection(int pageIndex, IEnumerable<AnnotationItem> items)
        {
            // ToList copies the items, so later changes to the source sequence do not change the
            // stored selection.
            this.Selection = new Selection(pageIndex, items.ToList().AsReadOnly());
        }

        public void ClearSelection()
        {
            this.Selection = Selection.Empty;
        }

        public abstract AnnotationItem Create(AnnotationKind type, Rect bounds);

        public abstract bool CanCreate(AnnotationKind type);

        private IItemCollection<AnnotationsPage> _pages;

        private Selection _selection = Selection.Empty;

        /// <summary>
        /// Shared empty book. Create returns null and CanCreate returns false for every kind.
        /// </summary>
        public static readonly AnnotationBook NullInstance = new NullAnnotationBook();

        private class NullAnnotationBook : AnnotationBook
        {
            public NullAnnotationBook() : base(ItemCollectionExtensions.FromLambda<AnnotationsPage>(() => 0, i => null))
            {
            }
            public override AnnotationItem Create(AnnotationKind type, Rect bounds)
            {
                return null;
            }
            public override bool CanCreate(AnnotationKind type)
            {
                return false;
            }
            /// <summary>
            /// Empty add and remove handlers mean subscribers are never attached, so this instance
            /// never reports property changes.
            /// </summary>
            protected override void AddPropertyChanged(PropertyChangedEventHandler value)
            {
            }
            protected override void RemovePropertyChanged(PropertyChangedEventHandler value)
            {
            }
        }
    }
}
