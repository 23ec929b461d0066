/*
 * Hosts a single-page view and a multi-page view, both docked to fill the pane. Click, key and
 * mouse events from either child, and from the pane itself, are forwarded to an optional input
 * consumer. A click on a child view also marks the pane's view model active before it is
 * forwarded. Dispose unhooks every handler and disposes both children, and FocusVisibleView moves
 * focus to whichever child is visible, checking the single-page view first.
 */
using System;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal sealed class ReportPaneView : Control
	{
		private readonly ReportPaneViewModel _viewModel;

		private readonly SinglePageView _singlePageView;

		private readonly MultiPageView _multiPageView;

		private readonly IUserInputConsumer _inputConsumer;

		/// <summary>
		/// The view model is required, but inputConsumer may be null; every handler then ignores
		/// the input.
		/// </summary>
		public ReportPaneView(IApplicationContext context, ReportPaneViewModel viewModel, IUserInputConsumer inputConsumer)
		{
			base.RightToLeft = RightToLeft.No;
			// Selectable lets the pane itself take focus and receive key events when no child has
			// focus.
			SetStyle(ControlStyles.Selectable, value: true);
			if (viewModel == null)
			{
				throw new ArgumentNullException("viewModel");
			}
			_viewModel = viewModel;
			_inputConsumer = inputConsumer;
			_singlePageView = new SinglePageView(context, _viewModel.SinglePageViewModel)
			{
				Dock = DockStyle.Fill
			};
			// Both child views get the same eight handlers, so input from either one reaches the
			// consumer the same way.
			_singlePageView.Click += OnViewClicked;
			_singlePageView.KeyDown += OnViewKeyDown;
			_singlePageView.KeyPress += OnViewKeyPress;
			_singlePageView.KeyUp += OnViewKeyUp;
			_singlePageView.MouseDown += OnViewMouseDown;
			_singlePageView.MouseMove += OnViewMouseMove;
			_singlePageView.MouseUp += OnViewMouseUp;
			_singlePageView.DoubleClick += OnViewDoubleClick;
			_multiPageView = new MultiPageView(context, _viewModel.MultiPageViewModel)
			{
				Dock = DockStyle.Fill
			};
			_multiPageView.Click += OnViewClicked;
			_multiPageView.KeyDown += OnViewKeyDown;
			_multiPageView.KeyPress += OnViewKeyPress;
			_multiPageView.KeyUp += OnViewKeyUp;
			_multiPageView.MouseDown += OnViewMouseDown;
			_multiPageView.MouseMove += OnViewMouseMove;
			_multiPageView.MouseUp += OnViewMouseUp;
			_multiPageView.DoubleClick += OnViewDoubleClick;
			// Both children fill the same area, so which one the user sees depends on their
			// Visible state.
			base.Controls.Add(_singlePageView);
			base.Controls.Add(_multiPageView);
		}

		private void OnViewDoubleClick(object sender, EventArgs e)
		{
			if (_inputConsumer != null)
			{
				_inputConsumer.ConsumeDoubleClick(e);
			}
		}

		private void OnViewMouseUp(object sender, MouseEventArgs e)
		{
			if (_inputConsumer != null)
			{
				_inputConsumer.ConsumeMouseUp(e);
			}
		}

		private void OnViewMouseMove(object sender, MouseEventArgs e)
		{
			if (_inputConsumer != null)
			{
				_inputConsumer.ConsumeMouseMove(e);
			}
		}

		private void OnViewMouseDown(object sender, MouseEventArgs e)
		{
			if (_inputConsumer != null)
			{
				_inputConsumer.ConsumeMouseDown(e);
			}
		}

		private void OnViewKeyUp(object sender, KeyEventArgs e)
		{
			if (_inputConsumer != null)
			{
				_inputConsumer.ConsumeKeyUp(e);
			}
		}

		private void OnViewKeyPress(object sender, KeyPressEventArgs e)
		{
			if (_inputConsumer != null)
			{
				_inputConsumer.ConsumeKeyPress(e);
			}
		}

		private void OnViewKeyDown(object sender, KeyEventArgs e)
		{
			if (_inputConsumer != null)
			{
				_inputConsumer.ConsumeKeyDown(e);
			}
		}

		/// <summary>
		/// Base disposal runs first; when disposing is false, nothing else is touched.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!disposing)
			{
				return;
			}
			// Handlers are removed before each child is disposed, so the child keeps no delegates
			// pointing back to this pane.
			if (_singlePageView != null)
			{
				_singlePageView.Click -= OnViewClicked;
				_singlePageView.KeyDown -= OnViewKeyDown;
				_singlePageView.KeyPress -= OnViewKeyPress;
				_singlePageView.KeyUp -= OnViewKeyUp;
				_singlePageView.MouseDown -= OnViewMouseDown;
				_singlePageView.MouseMove -= OnViewMouseMove;
				_singlePageView.MouseUp -= OnViewMouseUp;
				_singlePageView.DoubleClick -= OnViewDoubleClick;
				_singlePageView.Dispose();
			}
			if (_multiPageView != null)
			{
				_multiPageView.Click -= OnViewClicked;
				_multiPageView.KeyDown -= OnViewKeyDown;
				_multiPageView.KeyPress -= OnViewKeyPress;
				_multiPageView.KeyUp -= OnViewKeyUp;
				_multiPageView.MouseDown -= OnViewMouseDown;
				_multiPageView.MouseMove -= OnViewMouseMove;
				_multiPageView.MouseUp -= OnViewMouseUp;
				_multiPageView.DoubleClick -= OnViewDoubleClick;
				_multiPageView.Dispose();
			}
		}

		/// <summary>
		/// If neither child is visible, focus is left where it is.
		/// </summary>
		internal void FocusVisibleView()
		{
			if (_singlePageView.Visible)
			{
				_singlePageView.Focus();
			}
			else if (_multiPageView.Visible)
			{
				_multiPageView.Focus();
			}
		}

		/// <summary>
		/// Only clicks coming from a child view set IsActive; OnClick on the pane itself just
		/// forwards the click.
		/// </summary>
		private void OnViewClicked(object sender, EventArgs e)
		{
			_viewModel.IsActive = true;
			if (_inputConsumer != null)
			{
				_inputConsumer.ConsumeClick(e);
			}
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (_inputConsumer != null)
			{
				_inputConsumer.ConsumeClick(e);
			}
		}

		/// <summary>
		/// The pane's own event overrides call the base first and then reuse the child handlers
		/// with a null sender, which those handlers never read.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			OnViewDoubleClick(null, e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			OnViewKeyDown(null, e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			OnViewKeyPress(null, e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			OnViewKeyUp(null, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			OnViewMouseDown(null, e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			OnViewMouseMove(null, e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			OnViewMouseUp(null, e);
		}

		/// <summary>
		/// Returned as a plain Control, so callers get the single-page view without its concrete
		/// type.
		/// </summary>
		internal Control GetSinglePageView()
		{
			return _singlePageView;
		}
	}
}
