/*
 * Exposes an annotation book as an indexed collection of per-page layer view models, creating each
 * layer lazily and caching it by page index. ObserveRange lets one subscriber at a time follow a
 * range of pages: it creates a layer for each page entering the range and disposes that layer when
 * the page leaves. The optional pane model is handed to every layer, so selection adorners depend
 * on the pane's active state. Dispose releases every layer still cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.Viewer.Common.ViewModel
{    
	using Range = GrapeCity.Viewer.Common.Model.Range;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class AnnotationBookViewModel
        : ActiveModel
        , IItemCollection<AnnotationLayerViewModel>
        , IDisposable
    {
        private readonly AnnotationBook _book;
        private readonly Func<int, AnnotationLayerViewModel> _layerFactory;
        private readonly Dictionary<int, AnnotationLayerViewModel> _cachedViews;
        private readonly DisposablesCollection _disposables = new DisposablesCollection();

        private bool _subscribed;

        internal AnnotationBookViewModel(AnnotationBook book)
            : this(book, null)
        {
        }

        public AnnotationBookViewModel(AnnotationBook book, ReportPaneModel reportPaneModel)
        {
            if (book == null)
                throw new ArgumentNullException(nameof(book));
            _book = book;

            _cachedViews = new Dictionary<int, AnnotationLayerViewModel>();
            // The factory captures the book and pane model, so every layer, whether made by the
            // indexer or by ObserveRange, is built against the same pair.
            _layerFactory = pageIndex => new AnnotationLayerViewModel(book, pageIndex, reportPaneModel);

            // Cleanup disposes every cached layer, however it was created, and then empties the
            // cache.
            _disposables.Add(() =>
            {
                _cachedViews.Values
                    .Where(v => v != null)
                    .ForEach(v =>
                    {
                        v.Dispose();
                    });
                _cachedViews.Clear();
            });
        }

        public IDisposable ObserveRange(
             Observable<Range> range,
             Func<AnnotationLayerViewModel, int, IDisposable> subscribeItem)
        {
            // Only one subscriber at a time; the flag is cleared only when the returned handle is
            // disposed.
            if (_subscribed)
                throw new InvalidOperationException("View already has a subscriber");
            _subscribed = true;
            var help = new DisposablesCollection();
            // Runs for each page in the observed range: stores a fresh layer at that index,
            // subscribes the caller to it, and returns a handle whose disposal removes and
            // disposes that layer.
            help.Add(
                _book.Pages.ObserveRangeOnStaticCollection(
                        range,
                    (page, i) =>
                    {
                        var view = _layerFactory(i);
                        _cachedViews[i] = view;

                        var itemHelp = new DisposablesCollection();
                        itemHelp.Add(subscribeItem(view, i));
                        
                        itemHelp.Add(() =>
                        {
                            // Remove is false when the entry is already gone, e.g. after Dispose
                            // cleared the cache, so this path doesn't dispose the layer a second
                            // time.
                            if (_cachedViews.Remove(i))
                                view.Dispose();
                        });

                        return itemHelp;
                    }));

            help.Add(() =>
            {
                // Disposing the returned handle frees the slot for a new subscriber.
                _subscribed = false;
            });
            return help;
        }

        public int PageCount => _book.Pages.Count;

        /// <summary>
        /// Same value as PageCount, to satisfy IItemCollection.
        /// </summary>
        public int Count => _book.Pages.Count;

        public AnnotationLayerViewModel this[int pageIndex]
        {
            get
            {
                // Valid indexes run from 0 to PageCount - 1.
                if (0 > pageIndex || pageIndex >= PageCount)
                    throw new ArgumentOutOfRangeException(nameof(pageIndex));
                // The first read creates and caches the layer; later reads return the same
                // instance until it is removed or the view model is disposed.
                if(!_cachedViews.TryGetValue(pageIndex, out var view))
                    _cachedViews[pageIndex] = view = _layerFactory(pageIndex);
                return view;
            }
        }

        public AnnotationBook Book => _book;

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
