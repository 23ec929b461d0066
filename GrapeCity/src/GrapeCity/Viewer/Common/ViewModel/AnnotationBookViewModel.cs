using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;

namespace GrapeCity.Viewer.Common.ViewModel
{
    /// <summary>
    /// Represents view model for <see cref="AnnotationBook"/>.
    /// Contains view models for annotation of each page.
    /// </summary>
	public sealed class AnnotationBookViewModel : ActiveModel, IItemCollection<AnnotationLayerViewModel>
    {
        private readonly AnnotationBook _book;
        private readonly Func<int, AnnotationLayerViewModel> _layerFactory;
        private readonly Dictionary<int, AnnotationLayerViewModel> _cachedViews;
        private bool _subscribed;

        internal AnnotationBookViewModel(AnnotationBook book) : this (book, null)
        {}

        private readonly DisposablesCollection _disposables = new DisposablesCollection();

        /// <summary>
        /// Creates new instance of <see cref="AnnotationBookViewModel"/>.
        /// </summary>
        /// <param name="book"><see cref="AnnotationBook"/> associated with this instance.<see cref="AnnotationBook"/> is changed through this class.</param>
        /// <param name="reportPaneModel"><see cref="ReportPaneModel"/> which transfers document reload request to viewer control from annotation object.</param>
        public AnnotationBookViewModel(AnnotationBook book, ReportPaneModel reportPaneModel)
        {
            if (book == null)
                throw new ArgumentNullException("book");

            _book = book;
            _cachedViews = new Dictionary<int, AnnotationLayerViewModel>();
            // Creates a new layer per call; the caching happens in callers.
            _layerFactory = pageIndex => new AnnotationLayerViewModel(book, pageIndex, reportPaneModel);

            _disposables.Add(() =>
            {
                // Disposes only views still cached; views removed when a subscription ended are
                // not disposed here.
                _cachedViews.Values.Where(v => v != null).ForEach(v => v.Dispose());
                _cachedViews.Clear();
            });
        }

        /// <summary>
        /// Observe range of annotation layers.
        /// </summary>
        /// <param name="range">Range of page layers to observe</param>
        /// <param name="subscribeItem">Callback when annotation layer is subscribed</param>
        /// <returns>Subscription as disposable object</returns>
        public IDisposable ObserveRange(Observable<Range> range, Func<AnnotationLayerViewModel, int, IDisposable> subscribeItem)
        {
            // Only one range subscriber at a time; the flag clears when the returned subscription
            // is disposed.
            if (_subscribed)
                throw new InvalidOperationException("View already has a subscriber");
            _subscribed = true;

            var disposables = new DisposablesCollection();

            disposables.Add(_book.Pages.ObserveRangeOnStaticCollection(range, (page, i) =>
            {
                var view = _layerFactory(i);
                // Overwrites any view the indexer cached earlier for this page without disposing
                // it.
                _cachedViews[i] = view;

                var viewDisposables = new DisposablesCollection();
                viewDisposables.Add(subscribeItem(view, i));
                // Ending the page subscription drops the view from the cache and disposes it.
                viewDisposables.Add(() =>
                {
                    _cachedViews.Remove(i);
                    view.Dispose();
                });

                return viewDisposables;
            }));

            disposables.Add(() => _subscribed = false);
            return disposables;
        }

        /// <summary>
        /// Overall page count in document
        /// </summary>
        public int PageCount
        {
            get { return _book.Pages.Count; }
        }

        /// <summary>
		/// Count of annotation layers.
		/// </summary>
		public int Count
        {
            get { return _book.Pages.Count; }
        }

        /// <summary>
        /// Get view for specific page
        /// </summary>
        /// <param name="pageIndex">Page index to get view</param>
        /// <returns>Instance of <see cref="AnnotationBookViewModel"/></returns>
        public AnnotationLayerViewModel this[int pageIndex]
        {
            get
            {
                // Valid indexes are 0 to PageCount - 1.
                if (pageIndex < 0 || pageIndex >= PageCount)
                    throw new ArgumentOutOfRangeException("pageIndex");

                AnnotationLayerViewModel result;
                // Creates the layer on first access and reuses it until a subscription removes it
                // or Dispose runs.
                if (!_cachedViews.TryGetValue(pageIndex, out result))
                    _cachedViews[pageIndex] = result = _layerFactory(pageIndex);

                return result;
            }
        }

        /// <summary>
        /// Annotation source from model.
        /// </summary>
        [Obsolete("For internal use only")]
		public AnnotationBook Book
		{
			get { return _book; }
		}

		public void Dispose()
		{
            _disposables.Dispose();
        }
    }
}
