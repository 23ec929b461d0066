using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

// ReSharper disable once CheckNamespace

namespace GrapeCity.ActiveReports.Framework.Implementation
{
	/// <summary>
	/// Provides page-by-page navigation through pressing <kbd>Page Up</kbd>/<kbd>Page Down</kbd> keys, <kbd>Home</kbd>/<kbd>End</kbd> keys with <kbd>Ctrl</kbd> modifier key, and history navigation through <kbd>Left</kbd>/<kbd>Right</kbd> keys with <kbd>Ctrl</kbd> modifier key.
	/// </summary>
	public class NavigationBehavior : ScrollBehavior
	{
		private ViewerModel _model;

		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationBehavior"/> class.
		/// </summary>
		public NavigationBehavior()
		{
			// Each command's CanExecute guards a null model, so HandleKey can run before a view
			// model is picked. Page indexes are zero-based and kept within 0 to PageCount - 1.
			GoPreviousPage = new DelegateCommand(() => _model.CurrentPane.CurrentPageIndex = _model.CurrentPane.CurrentPageIndex - 1, () => _model?.CurrentPane.CurrentPageIndex is int i && i > 0);
			GoNextPage = new DelegateCommand(() => _model.CurrentPane.CurrentPageIndex = _model.CurrentPane.CurrentPageIndex + 1, () => _model?.CurrentPane.CurrentPageIndex is int i && i < _model.Document.PageCount - 1);
			GoHistoryBack = new DelegateCommand(() => _model.CurrentPane.CurrentPageIndex = _model.CurrentPane.History.Previous, () => _model?.CurrentPane.History.HasPrevious == true);
			GoHistoryNext = new DelegateCommand(() => _model.CurrentPane.CurrentPageIndex = _model.CurrentPane.History.Next, () => _model?.CurrentPane.History.HasNext == true);
			GoFirstPage = new DelegateCommand(() => _model.CurrentPane.CurrentPageIndex = 0, () => _model?.CurrentPane.CurrentPageIndex is int i && i > 0);
			GoLastPage = new DelegateCommand(() => _model.CurrentPane.CurrentPageIndex = _model.Document.PageCount - 1, () => _model?.Document.PageCount is int c && _model.CurrentPane.CurrentPageIndex < c - 1);
		}

		/// <summary>
		/// Get the command of navigation to the previous <see cref="ReportDocumentViewModel"/> page.
		/// </summary>
		private IDelegateCommand GoPreviousPage { get; set; }

		/// <summary>
		/// Get the command of navigation to the next <see cref="ReportDocumentViewModel"/> page.
		/// </summary>
		private IDelegateCommand GoNextPage { get; set; }

		/// <summary>
		/// Get the command of navigation to the first <see cref="ReportDocumentViewModel"/> page.
		/// </summary>
		public IDelegateCommand GoFirstPage { get; private set; }

		/// <summary>
		/// Get the command of navigation to the last <see cref="ReportDocumentViewModel"/> page.
		/// </summary>
		public IDelegateCommand GoLastPage { get; private set; }

		/// <summary>
		/// Gets the command to go back in the history.
		/// </summary>
		private IDelegateCommand GoHistoryBack { get; set; }

		/// <summary>
		/// Gets the command to go forward in the history.
		/// </summary>
		private IDelegateCommand GoHistoryNext { get; set; }

		/// <summary>
		/// Called after the behavior is attached.
		/// </summary>
		protected override void Attach(ScrollViewer host)
		{
			host.PreviewKeyDown += HostOnKeyDown;
			host.PreviewMouseDown += HostOnMouseDown;
			host.DataContextChanged += HostOnDataContextChanged;
			Initialize(HostObject.DataContext as ViewTypeViewModel);
		}

		/// <summary>
		/// Called after the behavior is detached.
		/// </summary>
		protected override void Detach(ScrollViewer host)
		{
			host.PreviewKeyDown -= HostOnKeyDown;
			host.PreviewMouseDown -= HostOnMouseDown;
			host.DataContextChanged -= HostOnDataContextChanged;
			_model = null;
		}

		private void HostOnMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Taking focus on any click makes the keys above reach this ScrollViewer's
			// PreviewKeyDown.
			this.HostObject.Focus();
		}

		private void HostOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Initialize(HostObject.DataContext as ViewTypeViewModel);
		}

		private void Initialize(ViewTypeViewModel viewModel)
		{
			// Only the viewer model is kept; the pane model passed alongside is not used here.
			viewModel?.PickModels((model, _) =>
			{
				_model = model;
			});
		}

		internal bool HandleKey(Key key)
		{
			switch (key)
			{
				// With a model present the key is reported handled even when the command cannot
				// run, so PageDown on the last page does not fall through to default scrolling.
				// Without a model it returns false.
				case Key.PageUp: if (Keyboard.Modifiers == ModifierKeys.None && GoPreviousPage.CanExecute(null)) GoPreviousPage.Execute(null); return _model != null;
				case Key.PageDown: if (Keyboard.Modifiers == ModifierKeys.None && GoNextPage.CanExecute(null)) GoNextPage.Execute(null); return _model != null;
				// Cases with a Ctrl guard must stay above the plain Home, End, Left and Right
				// cases; C# picks the first matching case, so reordering would make the Ctrl
				// variants unreachable.
				case Key.Home when Keyboard.Modifiers == ModifierKeys.Control: if (GoFirstPage.CanExecute(null)) GoFirstPage.Execute(null); return _model != null;
				case Key.End when Keyboard.Modifiers == ModifierKeys.Control: if (GoLastPage.CanExecute(null)) GoLastPage.Execute(null); return _model != null;
				case Key.Left when Keyboard.Modifiers == ModifierKeys.Control: if (GoHistoryBack.CanExecute(null)) GoHistoryBack.Execute(null); return _model != null;
				case Key.Right when Keyboard.Modifiers == ModifierKeys.Control: if (GoHistoryNext.CanExecute(null)) GoHistoryNext.Execute(null); return _model != null;
				// Plain Home and End scroll within the current page and never change the page
				// index.
				case Key.Home: HostObject.ScrollToVerticalOffset(0); return true;
				// ExtentHeight minus ViewportHeight is the largest vertical offset; for an extent
				// of 2000 and a viewport of 600 this scrolls to 600... more exactly, to offset
				// 1400.
				case Key.End: HostObject.ScrollToVerticalOffset(HostObject.ExtentHeight - HostObject.ViewportHeight); return true;
				// Arrow keys scroll by a fixed 15 device-independent units per press.
				case Key.Left: ScrollHorizontally(-15); return true;
				case Key.Right: ScrollHorizontally(15); return true;
				case Key.Up: ScrollVertically(-15); return true;
				case Key.Down: ScrollVertically(15); return true;
				default: return false;
			}
		}

		private void HostOnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Handled)
				return;
			if (!this.IsEnabled)
				return;
			// Keys that are not handled stay unhandled so the ScrollViewer and other handlers
			// still get them.
			e.Handled = HandleKey(e.Key);
		}

		private void ScrollVertically(double delta)
		{
			HostObject.ScrollToVerticalOffset(HostObject.VerticalOffset + delta);
		}

		private void ScrollHorizontally(double delta)
		{
			HostObject.ScrollToHorizontalOffset(HostObject.HorizontalOffset + delta);
		}
	}
}
