/*
 * A selectable tile showing a data source's icon and name, driven by a DataSourceButton view
 * model. The inner picture box and label forward their mouse, focus, click and double-click events
 * to the tile, so all interaction is handled by the tile's own overrides. A click or keyboard
 * selection runs the view model's Select command, and a double-click also runs Next. A binding on
 * the model's Selected property focuses and repaints the tile, and the selection border is painted
 * only while Selected is true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Color = global::System.Drawing.Color;
    internal class DataSourceItem : ContainerControl
    {
        public Color FocusBorderColor { get; } = SystemColors.ControlDark;
        public Color HoverColor { get; } = SystemColors.Control;
        private readonly DesignControlFactory _ui;
        private readonly DataSourceButton _viewModel;
        private Label _titleLabel;
        private PictureBox _iconBox;
        /// <summary>
        /// Holds the subscriptions returned by Bind. ClearBindings disposes and empties it so
        /// rebinding or disposal leaves no stale handlers.
        /// </summary>
        private List<IDisposable> bindings = new List<IDisposable>();

        internal DataSourceItem(DataSourceButton viewModel, DesignControlFactory ui)
        {
            _ui = ui;
            _viewModel = viewModel;
            // The accessible name comes from the data source's ToString(), while the visible title
            // uses its Name.
            AccessibleName = _viewModel.DataSource.ToString();
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// Lays out a two-column table: a fixed column of 34 for the icon and the remaining width
        /// for the title. Both children route their events to the same forwarding handlers.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            _titleLabel = DesignControlFactory.Label(_viewModel.DataSource.Name, x =>
            {
                x.Name = "_titleLabel";
                x.Dock = DockStyle.Fill;
                x.TextAlign = ContentAlignment.MiddleLeft;
                x.TabIndex = 4;
                x.MouseHover += new System.EventHandler(_iconBox_MouseHover);
                x.MouseEnter += new System.EventHandler(_iconBox_MouseEnter);
                x.MouseLeave += new System.EventHandler(_iconBox_MouseLeave);
                x.GotFocus += new System.EventHandler(_iconBox_GotFocus);
                x.Click += new System.EventHandler(_iconBox_Click);
                x.DoubleClick += new System.EventHandler(_iconBox_DoubleClick);
            });

            _iconBox = new PictureBox();
            _iconBox.Margin = new Padding(4, 3, 4, 3);
            _iconBox.Name = "_iconBox";
            _iconBox.SizeMode = PictureBoxSizeMode.CenterImage;
            _iconBox.TabIndex = 3;
            _iconBox.TabStop = false;
            _iconBox.Dock = DockStyle.Fill;
            _iconBox.Image = _viewModel.Image;
            _iconBox.MouseHover += new System.EventHandler(_iconBox_MouseHover);
            _iconBox.MouseEnter += new System.EventHandler(_iconBox_MouseEnter);
            _iconBox.MouseLeave += new System.EventHandler(_iconBox_MouseLeave);
            _iconBox.GotFocus += new System.EventHandler(_iconBox_GotFocus);
            _iconBox.Click += new System.EventHandler(_iconBox_Click);
            _iconBox.DoubleClick += new System.EventHandler(_iconBox_DoubleClick);

            var root = new TableLayoutPanel()
            {
                Padding = Padding.Empty,
                Dock = DockStyle.Fill,
                ColumnStyles =
                {
                    DesignControlFactory.Column(34), DesignControlFactory.ColumnPercent(100)
                }
            };
            root.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            root.BackColor = Color.Transparent;

            root.Controls.Add(_iconBox, 0, 0);
            root.Controls.Add(_titleLabel, 1, 0);
            Controls.Add(root);

            Name = "DataSourceItemControl";
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable, true);

            ResumeLayout(performLayout: true);
        }

        private void _iconBox_DoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick(e);
        }

        private void _iconBox_MouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);
        }

        private void _iconBox_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }

        private void _iconBox_GotFocus(object sender, EventArgs e)
        {
            OnGotFocus(e);
        }

        private void _iconBox_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        private void _iconBox_MouseHover(object sender, EventArgs e)
        {
            OnMouseHover(e);
        }

        /// <summary>
        /// Tab and arrow keys only trigger a repaint when the tile is a tab stop. The base result
        /// is returned unchanged, so these keys are not claimed as input keys.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (TabStop && (keyData == Keys.Tab || keyData == Keys.Left || keyData == Keys.Right ||
                keyData == Keys.Up || keyData == Keys.Down))
            {
                Invalidate();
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

        private void DrawBorder(Graphics g)
        {
            using (var dotPen = new Pen(FocusBorderColor, 2f) { DashStyle = DashStyle.Solid })
            {
                g.DrawRectangle(dotPen, ClientRectangle);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
            // The border follows the view model's Selected flag, not keyboard focus.
            if (_viewModel.Selected)
            {
                DrawBorder(pevent.Graphics);
            }
        }

        public void BindToModel()
        {
            // Clearing first makes BindToModel safe to call again without stacking subscriptions.
            ClearBindings();
            bindings.AddRange(
                new[]
                {
                    this.Bind(_viewModel, m => m.Selected, (rbtn, st) =>
                    {
                        // When the model becomes selected, the tile takes focus. Refresh repaints
                        // at once in both cases, so a tile that loses selection also drops its
                        // border.
                        if (_viewModel.Selected)
                        {
                            rbtn.Focus();
                            rbtn.Select();
                        }

                        rbtn.Refresh();
                    })
                });
        }

        private void ClearBindings()
        {
            bindings.ForEach(binding => binding?.Dispose());
            bindings.Clear();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // The command runs after base.OnClick, so Click subscribers see the state from before
            // selection.
            _viewModel.Select.Execute(null);
            Invalidate();
        }

        protected override void Select(bool directed, bool forward)
        {
            // Keyboard or tab navigation selects the data source in the model, just as a click
            // does.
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
            // On leave the back color is restored to the factory's Window color, not to any
            // earlier BackColor.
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
            // A double-click first selects this source, then advances with Next.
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
            // The tile disposes the view model's Image, which its picture box displays. That image
            // must not be used after the tile is disposed.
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
