/*
 * Exposes the annotations on each section-document page as observable viewer annotation items and
 * keeps both sides in step. For each page, NativeAnnotationsPage wraps every native Annotation in
 * a NativeAnnotationItem. It listens to the page's native added, removed and cleared events and
 * mirrors them into an AnnotationItemCollection. That collection's overrides in turn push
 * viewer-side appends, removals and clears back into the native collection, and a duplicate check
 * on each side stops an echoed change from being applied twice. Pages are built through a factory
 * keyed by page index, and the book's page count is read from the document on each query. Create
 * makes a new native annotation of a given kind wrapped in an item, not yet placed on a page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using Size = GrapeCity.Viewer.Common.Size;
using GrapeCity.ActiveReports.Document;
using Page = GrapeCity.ActiveReports.Document.Section.Page;
using Annotation = GrapeCity.ActiveReports.Document.Section.Annotations.Annotation;
using AnnotationCollection = GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationCollection;
using AnnotationArrow = GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationArrow;
using AnnotationImage = GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationImage;
using AnnotationLine = GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationLine;
using AnnotationRect = GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationRectangle;
using AnnotationText = GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationText;
using AnnotationCircle = GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationCircle;
using AnnotationBalloon = GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationBalloon;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class RdfAnnotationBook : AnnotationBook
    {
        /// <summary>
        /// Item list for one page that forwards viewer edits to the page's native
        /// AnnotationCollection; only appends, removals and clears are supported.
        /// </summary>
        private sealed class AnnotationItemCollection : ObservableCollection<AnnotationItem>, IDisposable
        {
            private readonly AnnotationCollection _annotations;
            public AnnotationItemCollection(Page page, IList<AnnotationItem> items)
                : base(items)
            {
                _annotations = page.Annotations;
            }

            /// <summary>
            /// Unlike Clear, this empties the list through base.ClearItems, so the native
            /// annotations stay on the page.
            /// </summary>
            public void Dispose()
            {
                DisposeItems();
                base.ClearItems();
            }

            private void DisposeItems()
            {
                // The typed foreach casts every item, so any item that is not a
                // NativeAnnotationItem throws InvalidCastException here.
                foreach (NativeAnnotationItem item in this.Items)
                {
                    item.Dispose();
                }
            }

            /// <summary>
            /// Reached through Clear(). The native clear comes last; the CollectionCleared event it
            /// raises finds this list already empty and does nothing more.
            /// </summary>
            protected override void ClearItems()
            {
                DisposeItems();
                base.ClearItems();
                _annotations.Clear();
            }

            protected override void SetItem(int index, AnnotationItem item)
            {
                throw new System.NotImplementedException("Not allowed for Rdf document");
            }

            /// <summary>
            /// Add calls InsertItem with index equal to Count, so Add works while Insert at any
            /// other position throws. The item must be a NativeAnnotationItem for the cast below.
            /// </summary>
            protected override void InsertItem(int index, AnnotationItem item)
            {
                if (index != Count)
                {
                    throw new System.NotImplementedException("Rdf document only allows adding annotations (no insertions)");
                }
                base.InsertItem(index, item);
                var nativeItem = ((NativeAnnotationItem)item).NativeItem;
                // When the insertion echoes a native AnnotationAdded event, the annotation is
                // already in the native list and is not added again.
                if (!_annotations.Cast<Annotation>().Contains(nativeItem))
                {
                    _annotations.Add(nativeItem);
                }
            }

            protected override void RemoveItem(int index)
            {
                // Native removal relies on positions matching, which holds while both lists are
                // appended in the same order. When the removal echoes a native AnnotationRemoved,
                // that entry is already gone, so the check normally fails and the native list is
                // not touched again.
                bool sync = index < _annotations.Count && this.Items[index].NativeItem == _annotations[index];
                if (sync)
                {
                    ((NativeAnnotationItem)this.Items[index]).Dispose();
                }
                base.RemoveItem(index);
                if (sync)
                {
                    _annotations.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Per-page view that owns the item list and subscribes to the native collection's events
        /// until disposed.
        /// </summary>
        private class NativeAnnotationsPage : AnnotationsPage, IDisposable
        {
            private readonly AnnotationItemCollection _items;
            private readonly AnnotationCollection _annotations;
            public NativeAnnotationsPage(Page page)
            {
                if (page == null)
                {
                    throw new ArgumentNullException("page");
                }
                // Existing annotations are wrapped in native order, so item positions match native
                // positions as RemoveItem expects.
                var nativeItems = page.Annotations.Cast<Annotation>()
                    .Select(a => new NativeAnnotationItem(a));
                _items = new AnnotationItemCollection(page,
                    nativeItems
                        .Cast<AnnotationItem>()
                        .ToList());
                _annotations = page.Annotations;
                page.Annotations.AnnotationAdded -= OnNativeAnnotationAdded;
                page.Annotations.AnnotationRemoved -= OnNativeAnnotationRemoved;
                page.Annotations.CollectionCleared -= OnAnnotationsCollectionCleared;
                page.Annotations.AnnotationAdded += OnNativeAnnotationAdded;
                page.Annotations.AnnotationRemoved += OnNativeAnnotationRemoved;
                page.Annotations.CollectionCleared += OnAnnotationsCollectionCleared;
            }

            /// <summary>
            /// Detaches from the native events first, then disposes the items without clearing the
            /// native annotations.
            /// </summary>
            public void Dispose()
            {
                _annotations.AnnotationAdded -= OnNativeAnnotationAdded;
                _annotations.AnnotationRemoved -= OnNativeAnnotationRemoved;
                _annotations.CollectionCleared -= OnAnnotationsCollectionCleared;
                _items.Dispose();
            }

            private void OnAnnotationsCollectionCleared()
            {
                // Clearing an empty list is skipped; ClearItems would otherwise clear the already
                // empty native collection again.
                if (_items.Count > 0)
                {
                    _items.Clear();
                }
            }

            private void OnNativeAnnotationAdded(AnnotationCollection c, Annotation a)
            {
                // An item already wrapping the annotation means the add started on the viewer side
                // through InsertItem, so no second wrapper is made.
                var existing = _items.FirstOrDefault(ai => ai.NativeItem == a);
                if (existing == null)
                {
                    var item = new NativeAnnotationItem(a);
                    _items.Add(item);
                }
            }

            private void OnNativeAnnotationRemoved(AnnotationCollection c, Annotation a)
            {
                var existing = _items.FirstOrDefault(ai => ai.NativeItem == a);
                if (existing != null)
                {
                    // Remove goes through RemoveItem, whose position check decides whether the
                    // native list is touched.
                    _items.Remove(existing);
                }
            }

            public override ObservableCollection<AnnotationItem> Items
            {
                get
                {
                    return _items;
                }
            }
        }

        /// <summary>
        /// Viewer item backed by one native annotation; geometry reads and writes pass straight
        /// through, and native property changes are re-raised as viewer notifications.
        /// </summary>
        private class NativeAnnotationItem : AnnotationItem, IDisposable
        {
            private readonly Annotation _nativeItem;
            /// <summary>
            /// Builds a fresh native annotation of type T at the given bounds; it is not on any
            /// page until added to a page's Items.
            /// </summary>
            public static AnnotationItem Create<T>(Rect bounds)
                where T : Annotation, new()
            {
                var r = new T();
                r.Bounds = GraphicsConversionExtensions.ToSystem(bounds);
                return new NativeAnnotationItem(r);
            }

            /// <summary>
            /// Subscribes to the native PropertyChanged, so Dispose must be called to release the
            /// handler.
            /// </summary>
            public NativeAnnotationItem(Annotation nativeItem)
                : base(Caps.Move | Caps.Resize | Caps.PropertiesAndDelete, nativeItem)
            {
                if (nativeItem == null)
                {
                    throw new ArgumentNullException(nameof(nativeItem));
                }
                _nativeItem = nativeItem;
                _nativeItem.PropertyChanged += NativeItemOnPropertyChanged;
            }

            public void Dispose()
            {
                _nativeItem.PropertyChanged -= NativeItemOnPropertyChanged;
            }

            private void NativeItemOnPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                // Any geometry property raises both Bounds and PaintBounds, since both derive from
                // the native bounds.
                if (__boundProps.Contains(args.PropertyName))
                {
                    RaisePropertyChanged(() => Bounds);
                    RaisePropertyChanged(() => PaintBounds);
                }
                else
                {
                    RaisePropertyChanged(args.PropertyName);
                    if (_nativeItem is AnnotationLine)
                    {
                        RaisePropertyChanged(() => PaintBounds); // bounds for line (including arrow caps) are different to the physical paint bounds
                    }
                }
            }

            /// <summary>
            /// Native property names treated as geometry changes.
            /// </summary>
            private static readonly HashSet<string> __boundProps = new HashSet<string>(new[]
                {
                    nameof(Bounds),
                    "X",
                    "Y",
                    "Width",
                    "Height"
                });
            public Annotation NativeItem
            {
                get
                {
                    return _nativeItem;
                }
            }
            public override Rect Bounds
            {
                get
                {
                    return GraphicsConversionExtensions.ToRect(this.NativeItem.Bounds);
                }
                set
                {
                    // Nothing is raised here; any notification depends on the native annotation
                    // raising PropertyChanged for Bounds.
                    this.NativeItem.Bounds = GraphicsConversionExtensions.ToSystem(value);
                }
            }

            public override Rect PaintBounds
            {
                get
                {
                    var result = base.PaintBounds;
                    var line = _nativeItem as AnnotationLine;
                    if (line != null)
                    { //bounds for line (including arrow caps) are different to the physical paint bounds
                        if (line.ShowArrowCaps != AnnotationLine.ShowArrowCap.None)
                        {
                            // Height added for arrow caps, in the same units as the bounds. For
                            // example, cap width 3, line width 2 and screen resolution 96 give h =
                            // 0.0625.
                            float h = line.ArrowCapWidth * line.LineWidth / GrapeCity.ActiveReports.Viewer.Common.Internal.GraphicsPageView.ScreenResolution.X;
                            result = result.Inflate(0, h);
                        }
                        // Text wider than the line widens the paint area by the excess: TextWidth
                        // 2.5 over a width of 2 gives w = 0.5.
                        double w = line.TextWidth - Bounds.Width;
                        if (w > 0)
                        {
                            result = result.Inflate(w, 0);
                        }
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// The same factory instance is shared with the pages collection passed to the base, so
        /// disposing it here covers the pages it built.
        /// </summary>
        private readonly WeakReferenceCache<int, AnnotationsPage> _pagesFactory;

        public RdfAnnotationBook(SectionDocumentModel document)
            : this(CreateFactory(document), document)
        {
        }

        /// <summary>
        /// Two-step construction lets one factory be handed to the base collection and also kept
        /// for disposal.
        /// </summary>
        private RdfAnnotationBook(WeakReferenceCache<int, AnnotationsPage> pagesFactory, SectionDocumentModel document)
            : base(CreatePagesCollection(pagesFactory, document))
        {
            _pagesFactory = pagesFactory;
        }

        private static WeakReferenceCache<int, AnnotationsPage> CreateFactory(SectionDocumentModel document)
        {
            return new WeakReferenceCache<int, AnnotationsPage>(
                i => new NativeAnnotationsPage(document.Document.Pages[i])
                );
        }

        protected override void Dispose(bool disposing)
        {
            // Nothing is released on the finalizer path.
            if (!disposing)
                return;
            _pagesFactory.Dispose();
            base.Dispose(disposing);
        }

        private static IItemCollection<AnnotationsPage> CreatePagesCollection(WeakReferenceCache<int, AnnotationsPage> factory, SectionDocumentModel document)
        {
            // Page count is read from the document on every query, so pages added later by
            // DocumentAdapter appear; page i is built through the factory when first accessed.
            return ItemCollectionExtensions.FromLambda(() => document.Document.Pages.Count, i => factory[i]);
        }

        /// <summary>
        /// The returned item is not attached to any page; adding it to a page's Items pushes its
        /// native annotation into that page. Kinds other than the seven handled throw.
        /// </summary>
        public override AnnotationItem Create(AnnotationKind type, GrapeCity.Viewer.Common.Rect bounds)
        {
            switch (type)
            {
                case AnnotationKind.Arrow:
                    return NativeAnnotationItem.Create<AnnotationArrow>(bounds);
                case AnnotationKind.Balloon:
                    return NativeAnnotationItem.Create<AnnotationBalloon>(bounds);
                case AnnotationKind.Circle:
                    return NativeAnnotationItem.Create<AnnotationCircle>(bounds);
                case AnnotationKind.Image:
                    return NativeAnnotationItem.Create<AnnotationImage>(bounds);
                case AnnotationKind.Line:
                    return NativeAnnotationItem.Create<AnnotationLine>(bounds);
                case AnnotationKind.Square:
                    return NativeAnnotationItem.Create<AnnotationRect>(bounds);
                case AnnotationKind.Text:
                    return NativeAnnotationItem.Create<AnnotationText>(bounds);
                default:
                    throw new NotImplementedException();
            }
        }

        public override bool CanCreate(AnnotationKind type)
        {
            // Must list the same kinds Create handles, or Create throws for a kind reported as
            // creatable.
            switch (type)
            {
                case AnnotationKind.Arrow:
                case AnnotationKind.Balloon:
                case AnnotationKind.Circle:
                case AnnotationKind.Image:
                case AnnotationKind.Line:
                case AnnotationKind.Square:
                case AnnotationKind.Text:
                    return true;
                default:
                    return false;
            }
        }
    }
}
