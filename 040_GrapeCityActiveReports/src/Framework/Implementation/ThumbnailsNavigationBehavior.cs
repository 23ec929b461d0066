/*
 * Adds keyboard navigation to a thumbnails ScrollViewer by changing the current page index of the
 * viewer model's current pane. Left and Right step one page, Home and End jump to the ends, and Up
 * and Down move by the column count of the VirtualViewsControl content. The model comes from a
 * ThumbnailsViewModel data context when the behavior attaches and again whenever the DataContext
 * changes, and Detach clears it. The commands' can-execute checks keep the index within 0 to
 * PageCount-1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
    public class ThumbnailsNavigationBehavior : ScrollBehavior
    {
        /// <summary>
        /// Null until Initilalize receives a model, and again after Detach. Every command's
        /// can-execute check tests it.
        /// </summary>
        private ViewerModel _model;

        private IDelegateCommand GoToPage
        {
            get; set;
        }

        private IDelegateCommand GoPreviousPage
        {
            get; set;
        }

        private IDelegateCommand GoNextPage
        {
            get; set;
        }

        public IDelegateCommand GoFirstPage
        {
            get;
            private set;
        }

        public IDelegateCommand GoLastPage
        {
            get; private set;
        }

        public ThumbnailsNavigationBehavior()
        {
            // Accepts only a valid page. For example, with PageCount 4, page 4 or -1 is rejected,
            // which also stops Up and Down from leaving the document.
            GoToPage = new DelegateCommand<int>(page => { _model.CurrentPane.CurrentPageIndex = page; }, page => _model != null && _model.CurrentPane.CurrentPageIndex != null && page >= 0 && page < _model.Document.PageCount);

            // Previous is allowed only when the index is above 0, so the first page stays put.
            GoPreviousPage = new DelegateCommand(() => { _model.CurrentPane.CurrentPageIndex -= 1; }, () => _model != null && _model.CurrentPane.CurrentPageIndex != null && _model.CurrentPane.CurrentPageIndex > 0);

            GoNextPage = new DelegateCommand(() => { _model.CurrentPane.CurrentPageIndex += 1; }, () => _model != null && _model.CurrentPane.CurrentPageIndex != null && _model.CurrentPane.CurrentPageIndex < _model.Document.PageCount - 1);

            GoFirstPage = new DelegateCommand(() => { _model.CurrentPane.CurrentPageIndex = 0; }, () => _model != null && _model.CurrentPane.CurrentPageIndex != null && _model.CurrentPane.CurrentPageIndex.Value > 0);

            // When CurrentPageIndex is null, the lifted < comparison is false, so the command
            // stays disabled.
            GoLastPage = new DelegateCommand(() => { _model.CurrentPane.CurrentPageIndex = _model.Document.PageCount - 1; }, () => _model != null && _model.Document.PageCount != null && _model.CurrentPane.CurrentPageIndex < _model.Document.PageCount - 1);
        }

        /// <summary>
        /// A null or non-thumbnails data context keeps the model picked earlier. The PickModels
        /// callback replaces it.
        /// </summary>
        internal void Initilalize(ThumbnailsViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            viewModel.PickModels(model =>
            {
                _model = model;
            });
        }

        #region IBehaviour

        /// <summary>
        ///     Attaches the <see cref="ThumbnailsNavigationBehavior" /> to
        ///     a host instance.
        /// </summary>
        /// <param name="host">
        ///     A non-null host instance.
        /// </param>
        protected override void Attach(ScrollViewer host)
        {
            host.PreviewKeyDown += HostOnKeyDown;
            host.DataContextChanged += HostOnDataContextChanged;
            // The current DataContext is read right away, because DataContextChanged fires only
            // for later changes.
            Initilalize(HostObject.DataContext as ThumbnailsViewModel);
        }

        /// <summary>
        ///     Detaches the <see cref="ThumbnailsNavigationBehavior" />
        ///     from a host instance.
        /// </summary>
        /// <param name="host">
        ///     A non-null host instance.
        /// </param>
        protected override void Detach(ScrollViewer host)
        {
            host.PreviewKeyDown -= HostOnKeyDown;
            host.DataContextChanged -= HostOnDataContextChanged;
            // Clearing the model makes every command's can-execute false until the behavior
            // attaches again.
            _model = null;
        }

        #endregion

        private void HostOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Initilalize(HostObject.DataContext as ThumbnailsViewModel);
        }

        /// <summary>
        /// Handles navigation in the preview using keyboard keys.
        /// </summary>
        /// <param name="sender">The sender with which corresponding event is raised.</param>
        /// <param name="e">Event data container which contains information about the event.</param>
        private void HostOnKeyDown(object sender, KeyEventArgs e)
        {
            // Keys already handled by an earlier handler are left alone.
            if (e.Handled)
            {
                return;
            }

            if (!IsEnabled)
            {
                return;
            }

            // With any modifier held, movement keys are swallowed without navigating, so the
            // ScrollViewer does not scroll on them. Other keys pass through.
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                e.Handled = IsMovingKey(e.Key);
                return;
            }
            e.Handled = HandleKey(e.Key);
        }

        private static bool IsMovingKey(Key key)
        {
            return key == Key.Left
                   || key == Key.Up
                   || key == Key.Right
                   || key == Key.Down
                   || key == Key.Home
                   || key == Key.End
                   || key == Key.PageUp
                   || key == Key.PageDown
                ;
        }

        private bool HandleKey(Key key)
        {
            // Null when the content is not a VirtualViewsControl, in which case Up and Down do
            // nothing and stay unhandled.
            var page = HostObject.Content as VirtualViewsControl;
            switch (key)
            {
                case Key.Left:
                    if (GoPreviousPage.CanExecute(null))
                    {
                        GoPreviousPage.Execute(null);
                    }
                    // The key counts as handled whenever a model exists, even on the first page,
                    // so the ScrollViewer does not also scroll.
                    return _model != null;
                case Key.Up:
                    if (_model != null && page != null)
                    {
                        if (_model.CurrentPane.CurrentPageIndex != null)
                        {
                            // Moves one row up. For example, index 7 with 3 columns goes to 4;
                            // index 1 gives -2, which GoToPage rejects, so nothing moves.
                            var previousIndex = _model.CurrentPane.CurrentPageIndex.Value - page.CalculatedColumnCount;
                            if (GoToPage.CanExecute(previousIndex))
                            {
                                GoToPage.Execute(previousIndex);
                            }
                        }
                    }
                    return _model != null && page != null;
                case Key.Down:
                    if (_model != null && page != null)
                    {
                        if (_model.CurrentPane.CurrentPageIndex != null)
                        {
                            // Moves one row down. For example, index 4 with 3 columns goes to 7,
                            // which is rejected if it reaches PageCount.
                            var nextIndex = _model.CurrentPane.CurrentPageIndex.Value + page.CalculatedColumnCount;
                            if (GoToPage.CanExecute(nextIndex))
                            {
                                GoToPage.Execute(nextIndex);
                            }
                        }
                    }
                    return _model != null && page != null;
                case Key.Right:
                    if (GoNextPage.CanExecute(null))
                    {
                        GoNextPage.Execute(null);
                    }
                    return _model != null;
                case Key.Home:
                    if (GoFirstPage.CanExecute(null))
                    {
                        GoFirstPage.Execute(null);
                    }
                    return _model != null;
                case Key.End:
                    if (GoLastPage.CanExecute(null))
                    {
                        GoLastPage.Execute(null);
                    }
                    return _model != null;
                default:
                    // PageUp, PageDown and all other keys without modifiers return unhandled, so
                    // the ScrollViewer processes them.
                    return false;
            }
        }


    }
}
