/*
 * Exposes the page thumbnails of the viewer's current document, their zoom and the selected page.
 * When the document changes, the constructor's initializer builds a renderer and resets Pages to
 * an empty collection. The PageCount listener then appends one item per new page, and each item
 * renders through that shared renderer at ZoomValue. Selection follows the current pane's page
 * index: UpdateSelectedPageIndex tracks the highlighted index and notifies only the items whose
 * IsSelected changed. In a design tool no model listeners are attached, so Pages stays empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.Viewer.Common.ViewModel
{
    public sealed class ThumbnailsViewModel : ActiveModel
    {
        private readonly ViewerModel _model;

        /// <summary>
        /// These bounds clamp ZoomValue and decide when the zoom commands are enabled; the
        /// increment is the step of one command.
        /// </summary>
        public const double MinZoomFactor = 0.06;
        public const double MaxZoomFactor = 0.25;
        public const double ZoomCommandIncrement = 0.02;

        public ObservableCollection<ThumbnailItemViewModel> Pages { get; private set; }

        public double ZoomValue
        {
            get
            {
                return _model.ThumbZoomValue;
            }
            set
            {
                // Clamps into [0.06, 0.25]; for example, 0.3 is stored as 0.25 and 0.01 as 0.06.
                _model.ThumbZoomValue = Math.Min(Math.Max(value, MinZoomFactor), MaxZoomFactor);
            }
        }

        public int CurrentPageIndex
        {
            get
            {
                // A null pane page index is reported as -1, and any negative value written back is
                // stored as null.
                return _model.CurrentPane.CurrentPageIndex ?? -1;
            }
            set
            {
                _model.CurrentPane.CurrentPageIndex = value < 0 ? (int?) null : value;
            }
        }

        public Size MaxPageSize
        {
            get
            {
                return _model.Document.MaxPageSize;
            }
        }

        public Color PaperColor
        {
            get
            {
                return _model.PaperColor;
            }
        }

        public IDelegateCommand ZoomIn { get; private set; }
        public IDelegateCommand ZoomOut { get; private set; }

        public System.Drawing.Color GetSectionPaperColor(int index)
        {
            return _model.GetSectionPaperColor(index);
        }

        private IRasteredRenderer _renderer;
        private int _selectedPageIndex = -1;

        /// <summary>
        /// Wraps a renderer that is not rastered so thumbnails can call the two-argument
        /// RenderPage; the zoom factor is ignored and the page renders as the wrapped renderer
        /// would.
        /// </summary>
        private class RasteredRendererAdapter : IRasteredRenderer, IDocumentRenderer
        {
            private readonly IDocumentRenderer _renderer;
            public RasteredRendererAdapter(IDocumentRenderer renderer)
            {
                _renderer = renderer;
            }

            public PageView RenderPage(int index)
            {
                return _renderer.RenderPage(index);
            }

            public PageView RenderPage(int index, double screenDpiFactor)
            {
                return _renderer.RenderPage(index);
            }
        }

        internal ThumbnailsViewModel(ViewerModel model, IApplicationContext context)
        {
            if (model == null) throw new ArgumentNullException("model");
            if (context == null) throw new ArgumentNullException("context");
            _model = model;
            // Runs once at construction and again on each document change: it replaces the
            // renderer, clears the highlighted index while the old Pages are still present, and
            // starts an empty collection that the PageCount listener fills.
            Action initializePagesCollection = () =>
            {
                IDocumentRenderer renderer = context.CreateRenderer(model.Document);
                _renderer = renderer as IRasteredRenderer ?? 
                                        new RasteredRendererAdapter(renderer);
                UpdateSelectedPageIndex(-1);
                Pages = new ObservableCollection<ThumbnailItemViewModel>();
                RaisePropertyChanged(() => Pages);
            };

            if (DesignToolState.NotInDesignTool)
            {
                SubscribeToModelChanges(initializePagesCollection);
            }
            // With ZoomValue at 0.24, ZoomIn computes 0.26, which the setter clamps to 0.25;
            // CanExecute is then false until the value drops again.
            ZoomIn = new DelegateCommand(() => ZoomValue += ZoomCommandIncrement, () => ZoomValue < MaxZoomFactor);
            ZoomOut = new DelegateCommand(() => ZoomValue -= ZoomCommandIncrement, () => ZoomValue > MinZoomFactor);
            initializePagesCollection();
        }

        private void SubscribeToModelChanges(Action initializePagesCollection)
        {
            // ZoomIn and ZoomOut are assigned after this subscription but before the constructor
            // returns, so they exist when the model's zoom changes later.
            _model.Listen(m => m.ThumbZoomValue, () =>
                                                     {
                                                         RaisePropertyChanged(() => ZoomValue);
                                                         ZoomIn.RaiseCanExecuteChanged();
                                                         ZoomOut.RaiseCanExecuteChanged();
                                                     });
            _model.Listen(m => m.Document, initializePagesCollection);
            _model.Listen(m => m.Document, d => d.MaxPageSize,
                          () => RaisePropertyChanged(() => MaxPageSize));
            _model.Listen(m => m.PaperColor, () => RaisePropertyChanged(() => PaperColor));
            _model.Listen(m => m.Report,
                d => d.LoadState,
                () =>
                {
                    if (_model.Report.LoadState == LoadState.Cancelled || _model.Report.LoadState == LoadState.Completed)
                    {
                        RaisePropertyChanged(() => PaperColor);
                        RaisePropertyChanged(() => Pages);
                    }
                });
            _model.Listen(m => m.Document, d => d.PageCount, () =>
                                                                 {
                                                                     // Appends items only for indices from Pages.Count up
                                                                     // to the new count, so existing items are kept; with
                                                                     // 3 items and a count of 5, indices 3 and 4 are
                                                                     // added. A null count makes the comparison false and
                                                                     // adds nothing.
                                                                     int? count = _model.Document.PageCount;
                                                                     for (int i = Pages.Count; i < count; i++)
                                                                     {
                                                                         // The render delegate reads _renderer and ZoomValue
                                                                         // at call time, not when the item is created.
                                                                         var item = new ThumbnailItemViewModel(i, this, i1 => _renderer.RenderPage(i1, ZoomValue));
                                                                         Pages.Add(item);
                                                                         if (Pages.Count == 1 && count == 1 && CurrentPageIndex == -1)
                                                                         {
                                                                             // Initial load; currentPageIndex not yet set.
                                                                             // If count is 1, load right here, because
                                                                             // thumbnail page collection does not trigger an update in CurrentPageIndex.
                                                                             CurrentPageIndex = 0;
                                                                         }
                                                                     }
                                                                 });
            _model.Listen(m => m.CurrentPane, p => p.CurrentPageIndex, () =>
                                                                           {
                                                                               // Updates the highlight before notifying, so items
                                                                               // already show the new selection when
                                                                               // CurrentPageIndex listeners run.
                                                                               UpdateSelectedPageIndex(CurrentPageIndex);
                                                                               RaisePropertyChanged(() => CurrentPageIndex);
                                                                           });
        }

        /// <summary>
        /// Stores the new index even while Pages is null. It notifies the old and the new item only
        /// when each index lies inside Pages; moving from 2 to 5 with four items notifies item 2
        /// and skips 5.
        /// </summary>
        internal void UpdateSelectedPageIndex(int newSelection)
        {
            if (_selectedPageIndex == newSelection)
            {
                return;
            }
            int oldSelection = _selectedPageIndex;
            _selectedPageIndex = newSelection;
            if (Pages == null)
            {
                return;
            }
            if (oldSelection >= 0)
            {
                if (oldSelection < Pages.Count)
                {
                    Pages[oldSelection].RaiseIsSelectedChange();
                }
            }
            if (newSelection >= 0 && newSelection < Pages.Count)
            {
                Pages[newSelection].RaiseIsSelectedChange();
            }

        }

        private object _contextMenu;
        /// <summary>
        /// Holds whatever the view assigns and raises a change on each set, even if the value is
        /// the same.
        /// </summary>
        public object ContextMenu
        {
            get
            {
                return _contextMenu;
            }
            set
            {
                _contextMenu = value;
                RaisePropertyChanged(() => ContextMenu);
            }
        }

        private string _text;
        /// <summary>
        /// Raises a change on each set, even if the value is the same.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        /// <summary>
        /// Hands the underlying viewer model to the callback.
        /// </summary>
        public void PickModels(Action<ViewerModel> picker)
        {
            picker(_model);
        }
    }
}
