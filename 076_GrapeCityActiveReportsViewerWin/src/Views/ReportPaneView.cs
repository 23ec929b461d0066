/*
 * Hosts the single-page and multi-page report views as two fill-docked children. Their click, key
 * and mouse events, together with the pane's own, are forwarded to an optional IUserInputConsumer.
 * Only a click on a child view marks the view model active. FocusVisibleView focuses whichever
 * child is visible, checking single-page first. Dispose detaches exactly the handlers the
 * constructor attached, then disposes each child.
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
        /// <summary>
        /// May be null. Every forwarding handler checks it before use.
        /// </summary>
        private readonly IUserInputConsumer _inputConsumer;

        public ReportPaneView(IApplicationContext context, ReportPaneViewModel viewModel, IUserInputConsumer consumer)
        {
            // The following lines disable the default mirroring on
            // Right-To-Left(RTL) languages.
            this.RightToLeft = RightToLeft.No; 
            // ResizeRedraw repaints the whole control on any resize.
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            // Only viewModel is checked. The context and consumer are stored or passed on as
            // given.
            if (viewModel == null)
                throw new System.ArgumentNullException("viewModel");
            this._viewModel = viewModel;
            this._inputConsumer = consumer;

            _singlePageView = new SinglePageView(context, _viewModel.SinglePageViewModel)
            {
                Dock = DockStyle.Fill
            };

            // Both children get the same handler set, so input reaches the consumer whichever view
            // is showing.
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

            // Both children fill the pane. Which one shows depends on their Visible state, which
            // is not set here.
            this.Controls.Add(_singlePageView);
            this.Controls.Add(_multiPageView);
        }

        private void OnViewDoubleClick(object sender, EventArgs e)
        {
            // Each forwarding handler ignores sender and passes the event args through unchanged.
            // The pane's own overrides call these handlers with a null sender.
            if (_inputConsumer != null)
                _inputConsumer.ConsumeDoubleClick(e);
        }

        private void OnViewMouseUp(object sender, MouseEventArgs e)
        {
            if (_inputConsumer != null)
                _inputConsumer.ConsumeMouseUp(e);
        }

        private void OnViewMouseMove(object sender, MouseEventArgs e)
        {
            if (_inputConsumer != null)
                _inputConsumer.ConsumeMouseMove(e);
        }

        private void OnViewMouseDown(object sender, MouseEventArgs e)
        {
            if (_inputConsumer != null)
                _inputConsumer.ConsumeMouseDown(e);
        }

        private void OnViewKeyUp(object sender, KeyEventArgs e)
        {
            if (_inputConsumer != null)
                _inputConsumer.ConsumeKeyUp(e);
        }

        private void OnViewKeyPress(object sender, KeyPressEventArgs e)
        {
            if (_inputConsumer != null)
                _inputConsumer.ConsumeKeyPress(e);
        }

        private void OnViewKeyDown(object sender, KeyEventArgs e)
        {
            if (_inputConsumer != null)
                _inputConsumer.ConsumeKeyDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, then the children are unhooked and disposed explicitly.
            base.Dispose(disposing);

            if (disposing)
            {
                if (_singlePageView != null)
                {
                    // Handlers are removed in the same set the constructor added, so the child
                    // views keep no delegate pointing back at this pane.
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
        }

        internal void FocusVisibleView()
        {
            // Single-page wins if both views are visible. If neither is, focus is left unchanged.
            if (_singlePageView.Visible)
            {
                _singlePageView.Focus();
            }
            else if (_multiPageView.Visible)
            {
                _multiPageView.Focus();
            }
        }

        private void OnViewClicked(object sender, EventArgs e)
        {
            // A click on either child view marks the view model active. A click on the pane
            // itself, in OnClick, does not.
            _viewModel.IsActive = true;

            if (_inputConsumer != null)
                _inputConsumer.ConsumeClick(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Forwards directly instead of going through OnViewClicked, so IsActive is left alone.
            if (_inputConsumer != null)
                _inputConsumer.ConsumeClick(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            // This and the remaining overrides raise the base event first, then forward to the
            // consumer through the same handlers the children use.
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

        internal Control GetSinglePageView()
        {
            // Returns the single-page child typed as a plain Control.
            return _singlePageView;
        }
    }
}
