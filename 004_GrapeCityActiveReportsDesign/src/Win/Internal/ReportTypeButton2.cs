/*
 * A focusable, clickable card for one report type, built from a panel with icon, caption and
 * description and driven by a NewReportButtonViewModel. Clicks on any child run the model's Select
 * command, and double-clicks also run Next. Hover on children is forwarded to the card's own hover
 * handling. A binding to the model's Selected flag focuses and repaints the card, so a two-pixel
 * border marks the selected one. Disposing clears that binding and the model's image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class ReportTypeButton2 : Control
    {
        private readonly DesignControlFactory _ui;
        /// <summary>
        /// This is the colour of the border drawn around the selected card. _hoverColor is the
        /// background while the mouse is over an enabled card.
        /// </summary>
        private Color _focusBorderColor = SystemColors.ControlDark;
        private Color _hoverColor = SystemColors.Control;
        private readonly NewReportButtonViewModel _viewModel;

        internal ReportTypeButton2(NewReportButtonViewModel viewModel, DesignControlFactory ui)
        {
            SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
            _ui = ui;
            _viewModel = viewModel;
            AccessibleName = _viewModel.ReportType.ToString();
            InitializeComponent(_viewModel.Enabled);
            BindToModel();
        }

        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set { base.AutoSize = value; }
        }

        /// <summary>
        /// The hint is passed to the panel only when the option is disabled. In that case every
        /// child except link labels is disabled, so the hint's links stay clickable. Every child is
        /// also disabled whenever the card itself is disabled.
        /// </summary>
        private void InitializeComponent(bool optionEnabled)
        {
            SuspendLayout();
            Margin = new Padding(3);
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;

            TableLayoutPanel layout = DesignControlFactory.WideClickablePanelWithIcon(
                _viewModel.Caption,
                _viewModel.Description,
                _viewModel.Image,
                optionEnabled ? null : _viewModel.Hint
            );
            Controls.Add(layout);
            SetChildrenHandlers(layout);
            foreach (Control control in layout.Controls)
            {
                SetChildrenHandlers(control);
                control.Enabled = Enabled && ((control is LinkLabel) | optionEnabled);
            }
            ResumeLayout(true);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Tab and arrow keys trigger a repaint while the card is a tab stop. Whether the key
            // counts as input is still decided by the base class.
            if (TabStop &&
                (keyData == Keys.Tab ||
                 keyData == Keys.Left ||
                 keyData == Keys.Right ||
                 keyData == Keys.Up ||
                 keyData == Keys.Down)
            )
            {
                Invalidate();
            }

            return base.IsInputKey(keyData);
        }

        protected override void OnEnter(System.EventArgs e)
        {
            Invalidate();
            base.OnEnter(e);
        }

        protected override void OnLeave(System.EventArgs e)
        {
            Invalidate();
            base.OnLeave(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // The border follows the model's Selected flag rather than focus. The Invalidate and
            // Refresh calls elsewhere exist to redraw it.
            if (_viewModel.Selected)
            {
                using (Pen pen = new Pen(_focusBorderColor, 2) { DashStyle = global::System.Drawing.Drawing2D.DashStyle.Solid })
                {
                    e.Graphics.DrawRectangle(pen, ClientRectangle);
                }
            }
        }

        private void SetChildrenHandlers(Control child)
        {
            child.Click += ChildOnClick;
            // Children cover the card, so their mouse enter and leave events are forwarded to keep
            // the hover colour.
            child.MouseEnter += (_, e) => OnMouseEnter(e);
            child.MouseLeave += (_, e) => OnMouseLeave(e);
            child.DoubleClick += ChildOnDoubleClick;
            if (child is LinkLabel linkLabel)
                linkLabel.LinkClicked += Link_LinkClicked;
        }

        private void Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the link's LinkData through the shell. Any failure to start it is swallowed.
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = e.Link.LinkData as string,
                    UseShellExecute = true
                });
            }
            catch { }
        }

        /// <summary>
        /// Holds the disposables created by BindToModel until ClearBindings disposes and empties
        /// the list.
        /// </summary>
        private List<IDisposable> bindings = new List<IDisposable>();

        public void BindToModel()
        {
            ClearBindings();
            bindings.AddRange(new IDisposable[]
            {
                this.Bind(_viewModel, m => m.Selected, (rbtn, st) =>
                {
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
            bindings.ForEach(
                binding =>
                {
                    // Null entries in the list are skipped.
                    if (binding != null)
                        binding.Dispose();
                });
            bindings.Clear();
        }

        protected override void Select(bool directed, bool forward)
        {
            // Focus arriving by Tab or arrow keys also runs Select, so keyboard navigation picks
            // the report type. When the command cannot execute, the card does not take focus.
            if (_viewModel.Select.CanExecute(null))
            {
                base.Select(directed, forward);
                _viewModel.Select.Execute(null);
                Invalidate();
            }
        }

        private void ChildOnClick(object sender, System.EventArgs e)
        {
            if (_viewModel.Select.CanExecute(null))
            {
                _viewModel.Select.Execute(null);
                Invalidate();
            }
        }

        private void ChildOnDoubleClick(object sender, System.EventArgs e)
        {
            if (_viewModel.Select.CanExecute(null))
            {
                _viewModel.Select.Execute(null);
                // After selecting, Next advances the wizard, so a double-click both chooses and
                // moves on.
                _viewModel.Next.Execute(null);
                Invalidate();
            }
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            // The hover colour changes, and the base handler runs, only when both the control and
            // the model's option are enabled.
            if (Enabled)
            {
                if (_viewModel.Enabled)
                {
                    BackColor = _hoverColor;
                    base.OnMouseEnter(e);
                }
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            if (Enabled)
            {
                if (_viewModel.Enabled)
                {
                    BackColor = _ui.Colors.Window;
                    base.OnMouseLeave(e);
                }
            }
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
            // The view model's Image is disposed together with the card.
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

        public override Size GetPreferredSize(Size proposedSize)
        {
            var controls = Controls.OfType<Control>();
            // With no children the base size is used. Otherwise the width stays as proposed and
            // the height is the tallest child's preferred height. For example, a proposed width of
            // 400 with children preferring heights of 60 and 80 gives 400×80.
            if (!controls.Any()) return base.GetPreferredSize(proposedSize);
            return new Size(proposedSize.Width, controls.Max(c => c.GetPreferredSize(proposedSize).Height));
        }
    }
}
