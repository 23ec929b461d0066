/*
 * Builds the view model for one page of an annotation book: item view models for the page's
 * annotations and selection adorners. It listens to the book's selection, to the page's item
 * collection and, when a pane is given, to the pane's active state. On each change it disposes the
 * affected list and rebuilds it. HitTest checks adorners before item bounds, so a handle on a
 * selected item wins over an item beneath it. Dispose detaches the listeners and then disposes
 * items and adorners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using DesignToolDetector = GrapeCity.Viewer.Common.DesignModeDetector;

namespace GrapeCity.Viewer.Common.ViewModel
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class AnnotationLayerViewModel: ActiveModel, IDisposable
    {
        /// <summary>
        /// Placeholder with no items or adorners, backed by the null page; it registers no
        /// listeners.
        /// </summary>
        public static readonly AnnotationLayerViewModel EmptyPage = new AnnotationLayerViewModel();

        private readonly AnnotationsPage _page;

        private IList<BorderedAdornerViewModel> _adorners;
        private IList<AnnotationItemViewModel> _items;

        private AnnotationLayerViewModel()
        {
            _adorners = new BorderedAdornerViewModel[0];
            _items = new AnnotationItemViewModel[0];
            _page = AnnotationsPage.NullInstance;
        }

        private readonly DisposablesCollection _disposables = new DisposablesCollection(); 
        internal AnnotationLayerViewModel(AnnotationBook book, int pageIndex)
            : this(book, pageIndex, null)
        {
        }

        internal AnnotationLayerViewModel(AnnotationBook book, int pageIndex, ReportPaneModel reportPaneModel)
        {
            _page = book.Pages[pageIndex];
            // Without a pane the view counts as always active; otherwise adorners follow the
            // pane's IsActive.
            Func<bool> isViewActive = () => reportPaneModel == null || reportPaneModel.IsActive;

            if (DesignToolDetector.NotInDesignTool)
            {
                // A selection change rebuilds the adorners; a change to the page's items disposes
                // the current item view models and replaces the list.
                _disposables.Add(
                    book.Listen(b => b.Selection, () => CreateAdorners(book, pageIndex, isViewActive())),
                    _page.ListenCollection(p => p.Items, args =>
                    {
                        Items.ForEach(i => i.Dispose());
                        Items = _page.Items.Select(item => new AnnotationItemViewModel(item)).ToList().AsReadOnly();
                    }));

                if (reportPaneModel != null)
                {
                    _disposables.Add(reportPaneModel
                        .Listen(p => p.IsActive, () => CreateAdorners(book, pageIndex, reportPaneModel.IsActive)));
                }
            }

            // The initial build also runs in a design tool, where no listeners exist, so the lists
            // are filled once there and never refreshed.
            CreateAdorners(book, pageIndex, isViewActive());
            _items = _page.Items.Select(item => new AnnotationItemViewModel(item)).ToList().AsReadOnly();
        }

        private void CreateAdorners(AnnotationBook book, int pageIndex, bool isPaneActive)
        {
            // Adorners is null on the first call, made from the constructor, hence the check
            // before disposing.
            if (Adorners != null)
            {
                Adorners.ForEach(a => a.Dispose());
            }
            // Adorners exist only when the selection is on this page and the pane is active;
            // otherwise the list is empty.
            if (book.Selection.IsEmpty || book.Selection.PageIndex != pageIndex || !isPaneActive)
            {
                // Reassigns only when the list is not already empty, avoiding a redundant change
                // notification; the old adorners were disposed above either way.
                if (Adorners == null || Adorners.Count != 0)
                {
                    Adorners = new BorderedAdornerViewModel[0];
                }
            }
            else
            {
                Adorners = book.Selection.Items
                    .Select(item => new BorderedAdornerViewModel(item))
                    .ToList()
                    .AsReadOnly();
            }
        }

        public IList<BorderedAdornerViewModel> Adorners
        {
            get { return _adorners; }
            private set { SetProperty(() => Adorners, ref _adorners, value); }
        }

        public IList<AnnotationItemViewModel> Items
        {
            get { return _items; }
            private set { SetProperty(() => Items, ref _items, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed class HitTestInfo
        {
            public static HitTestInfo CreateEmpty()
            {
                return new HitTestInfo
                {
                    Handle = AdornerHandleType.None
                };
            }

            public bool IsEmpty
            {
                get { return Handle == AdornerHandleType.None; }
            }

            public AnnotationItem Item { get; internal set; }

            public AdornerHandleType Handle { get; internal set; }
        }

        public HitTestInfo HitTest(double x, double y)
        {
            AdornerHandleType handle;
            // Adorners come first, and the first one reporting a handle wins.
            foreach (var adorner in _adorners)
            {
                handle = adorner.HitTest(x, y);
                if (handle != AdornerHandleType.None)
                    return new HitTestInfo{Item = adorner.HostItem, Handle = handle};
            }

            foreach (var item in _page.Items)
            {
                // Otherwise the first item in page order whose bounds contain the point is hit for
                // moving; Rect.Contains excludes right and bottom edges.
                if(item.Bounds.Contains(x, y))
                    return new HitTestInfo {Item = item, Handle = AdornerHandleType.Move};
            }

            return new HitTestInfo {Handle = AdornerHandleType.None};
        }

        public void Dispose()
        {
            _disposables.Dispose();
            // The listeners are released first, so no change callback can replace the lists while
            // they are being disposed.
            _items.ForEach(i => i.Dispose());
            _adorners.ForEach(a => a.Dispose());
        }
    }
}
