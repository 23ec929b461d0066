/*
 * A focusable tile for one report type that wraps a clickable panel showing the caption,
 * description and image. Clicking the panel or its direct children runs the view model's Select
 * command. A double-click runs Select and then Next. Keyboard selection also runs Select. A
 * binding on the model's Selected flag gives the tile focus and repaints it. The background draws
 * a border for as long as Selected is true, and hovering swaps the background colour.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportTypeButton : Control
    {
        private readonly ReportTypeItemViewModel _viewModel;
        private readonly ControlFactory _ui;
        private readonly Color _focusBorderColor = SystemColors.ControlDark;
        private readonly Color _hoverColor = SystemColors.Control;
        private readonly System.Collections.Generic.List<IDisposable> bindings;

        internal ReportTypeButton(ReportTypeItemViewModel viewModel, ControlFactory ui)
        {
            bindings = new System.Collections.Generic.List<IDisposable>();
            _ui = ui;
            _viewModel = viewModel;
            // Screen readers get the report type's string form as the tile's name.
            AccessibleName = _viewModel.ReportType.ToString();
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// Handlers are set on the panel and on each of its direct children; deeper descendants are
        /// not walked.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = new Padding(3);
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
            var panel = ControlFactory.WideClickablePanelWithIcon(_viewModel.Caption, _viewModel.Description, _viewModel.Image);
            Controls.Add(panel);
            SetChildrenHandlers(panel);
            foreach(Control child in panel.Controls)
            {
                SetChildrenHandlers(child);
            }
            ResumeLayout(true);
        }

        /// <summary>
        /// For Tab and the arrow keys the tile only repaints so the border tracks navigation. The
        /// keys are not claimed as input, because the base result is still returned.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (TabStop)
            {
                switch (keyData)
                {
                    case Keys.Tab:
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Up:
                    case Keys.Down:
                        Invalidate();
                        break;
                }
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnEnter(EventArgs e)
        {
            Invalidate();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            Invalidate();
            base.OnLeave(e);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
            // The border follows the model's Selected flag rather than keyboard focus, so an
            // unfocused tile can still show it.
            if (_viewModel.Selected)
            {
                using (var focusPen = new Pen(_focusBorderColor, 2) { DashStyle = DashStyle.Solid })
                {
                    pevent.Graphics.DrawRectangle(focusPen, ClientRectangle);
                }
            }
        }

        public void BindToModel()
        {
            ClearBindings();
            bindings.AddRange(
                new IDisposable[]
                {
                    this.Bind(_viewModel, m => m.Selected, (c, v) =>
                    {
                        // Only the tile whose model is selected takes focus. Every bound tile
                        // refreshes, so a tile that was just deselected loses its border.
                        if (_viewModel.Selected)
                        {
                            c.Focus();
                            c.Select();
                        }

                        c.Refresh();
                    })
                }
            );
        }

        private void ClearBindings()
        {
            // Entries are null-checked before disposal, and the list is emptied so the next
            // BindToModel starts clean.
            bindings.ForEach(b => b?.Dispose());
            bindings.Clear();
        }

        /// <summary>
        /// Tab or arrow navigation into the tile marks its report type as selected. The base
        /// selection runs first, then the command.
        /// </summary>
        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);
            ((ICommand)_viewModel.Select).Execute(null);
            Invalidate();
        }

        private void ChildOnClick(object sender, EventArgs e)
        {
            ((ICommand)_viewModel.Select).Execute(null);
            Invalidate();
        }

        /// <summary>
        /// Select runs before Next, so Next acts on this tile's report type.
        /// </summary>
        private void ChildOnDoubleClick(object sender, EventArgs e)
        {
            ((ICommand)_viewModel.Select).Execute(null);
            ((ICommand)_viewModel.Next).Execute(null);
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            BackColor = _hoverColor;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Restores the theme's window colour rather than whatever BackColor held before the
            // hover.
            BackColor = _ui.Colors.Window;
            base.OnMouseLeave(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Refresh();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Refresh();
            base.OnLostFocus(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The tile disposes the view model's image, which leaves the model holding a disposed
            // image once the tile is gone.
            if (disposing && _viewModel.Image != null)
            {
                _viewModel.Image.Dispose();
            }
            if (disposing)
            {
                ClearBindings();
            }

            base.Dispose(disposing);
        }
    }
}
