/*
 * A clickable, focusable tile that stands for one data source choice in a selection grid. Events
 * from the icon box are re-raised on the tile itself, so a click, double-click or hover on the
 * icon acts the same as one on the tile. Clicking, double-clicking or keyboard selection runs the
 * view model's Select command, and a double-click also runs Next. A binding on the model's
 * Selected flag moves focus to the tile and repaints it, and the paint code draws a border only
 * while the model is selected. Hover swaps the background colour, and disposal releases the
 * bindings and the model's image.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
    using GrapeCity.ActiveReports.Viewer.Common.Internal;

    /// <exclude/>
    internal partial class DataSourceTile : ContainerControl
    {
    #region Fields (1)

        /// <summary>
        /// Holds the subscriptions returned by Bind; ClearBindings disposes and empties them, so
        /// binding again does not stack handlers.
        /// </summary>
        private List<IDisposable> bindings = new List<IDisposable>();

    #endregion Fields

    #region Constructors (1)

        internal DataSourceTile(DataSourceButtonViewModel viewModel, ControlFactory ui)
        {
            // These colours are get-only properties, so they can only be set here, before any
            // painting or hover handling uses them.
            FocusBorderColor = SystemColors.ControlDark;
            HoverColor = SystemColors.Control;
            this._ui = ui;
            this._viewModel = viewModel;
            AccessibleName = _viewModel.DataSource.ToString();
            this.InitializeComponent();
            this.BindToModel();
        }

    #endregion Constructors

    #region Methods (22)

        /// <summary>
        /// The icon handlers forward to the tile's own On* methods, so the overrides below
        /// (selection, hover colour, repaint) also run for input that lands on the icon.
        /// </summary>
        private void _iconBox_DoubleClick(object sender, EventArgs e)
        {
            this.OnDoubleClick(e);
        }

        private void _iconBox_MouseEnter(object sender, EventArgs e)
        {
            this.OnMouseEnter(e);
        }

        private void _iconBox_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }

        private void _iconBox_GotFocus(object sender, EventArgs e)
        {
            this.OnGotFocus(e);
        }

        private void _iconBox_MouseLeave(object sender, EventArgs e)
        {
            this.OnMouseLeave(e);
        }

        private void _iconBox_MouseHover(object sender, EventArgs e)
        {
            this.OnMouseHover(e);
        }

        /// <summary>This function determines what keys should result in a OnPaint event
        /// by queuing up an invalidate paint method in the Window's message loop.</summary>
        /// <param name="key">The key pressed</param>
        /// <returns>true if the key is an input key, false otherwise.</returns>
        protected override bool IsInputKey(Keys key)
        {
            // Only tab-stop tiles react; listed navigation keys just schedule a repaint so the
            // border can update, and the value returned is still the base class's.
            if (TabStop)
            {
                switch (key)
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
            return base.IsInputKey(key);
        }

        /// <summary>The focus is entering this control. The focus selection rectangle needs
        /// to be drawn.</summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnEnter(EventArgs e)
        {
            Invalidate();
            base.OnEnter(e);
        }

        /// <summary>The control is losing focus so redraw the control to remove
        /// the focus selection rectangle.</summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnLeave(EventArgs e)
        {
            Invalidate();
            base.OnLeave(e);
        }

        /// <summary>
        /// Paints a focus rect 
        /// </summary>
        /// <param name="g">Graphics context.</param>
        private void DrawBorder(Graphics g)
        {
            using (var focusRectPen = new Pen(FocusBorderColor, 2) { DashStyle = DashStyle.Solid })
            {
                g.DrawRectangle(focusRectPen, ClientRectangle);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // The border follows the view model's Selected flag, not keyboard focus, so a selected
            // tile keeps its border after focus leaves it.
            if (_viewModel.Selected)
            {
                DrawBorder(e.Graphics);
            }
        }

        public Color FocusBorderColor { get; }
        public Color HoverColor { get; }

        /// <summary>
        /// Copies data from bound model to the UI
        /// </summary>
        public void BindToModel()
        {
            // Clearing first means repeated calls replace the existing Selected subscription
            // instead of adding another.
            ClearBindings();
            bindings.AddRange(new[]
            {
                this.Bind(_viewModel, m => m.Selected, (a, b) =>
                {
                    // When the model becomes selected the tile takes focus, and Refresh repaints
                    // at once so the border appears or disappears in the same step.
                    if (_viewModel.Selected)
                    {
                        a.Focus();
                        a.Select();
                    }
                    a.Refresh();
                }),
            });
        }

        private void ClearBindings()
        {
            // The null-conditional call skips any null entry instead of throwing.
            bindings.ForEach(a => a?.Dispose());
            bindings.Clear();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // A click marks this data source as chosen in the view model and then repaints.
            _viewModel.Select.Execute(null);
            Invalidate();
        }

        /// <summary>
        /// Tab or arrow navigation reaches this override as well, so moving focus onto a tile also
        /// selects its data source.
        /// </summary>
        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);
            _viewModel.Select.Execute(null);
            Invalidate();
        }

        protected override void OnMouseHover(EventArgs e)
        {
            Invalidate();
            base.OnMouseHover(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            BackColor = HoverColor;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving restores the factory's window colour, matching the background the containing
            // panel uses.
            BackColor = _ui.Colors.Window;
            base.OnMouseLeave(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Refresh();
            base.OnGotFocus(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // Select runs before Next so that the following step works with this tile's data
            // source.
            _viewModel.Select.Execute(null);
            _viewModel.Next.Execute(null);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Refresh();
            base.OnLostFocus(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The tile disposes the view model's image along with itself, so that image must not
            // be used after the tile is disposed.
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

    #endregion Methods
    }
}
