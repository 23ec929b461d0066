/*
 * A grouped picker of chart template buttons: a header with a painted separator line above a
 * four-column grid of image buttons, one per template type. Callers add buttons with AddButton,
 * and a click or Enter runs the caller's action with that button's type and then marks the
 * matching button as selected. Keyboard movement changes which button is active: Left and Right
 * are handled here, and Up and Down through ProcessedInsideGroup. While the keyboard is moving,
 * mouse hover is blocked on every button, and a 500 ms timer lifts the block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    internal partial class PlotTemplatesGroupControl : UserControl
    {
        /// <summary>
        /// Set only through Label; the header shows an uppercase copy of it.
        /// </summary>
        private string _label;
        private readonly Color SeparatorColor = Color.FromArgb(224, 224, 224);
        /// <summary>
        /// One-shot timer that clears BlockMouseMove 500 ms after a keyboard move, then turns
        /// itself off.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Keeps the non-empty tooltip of each button, so it can be shown again after HideToolTip
        /// has blanked it.
        /// </summary>
        private Dictionary<Control, string> _tooltips;
        private bool _block;

        [DllImport("User32.dll")]
        public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);
        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Grid button that carries a template type, a click action and a selected state; the
        /// selected state is kept apart from the hover/keyboard Active state.
        /// </summary>
        class PlotButton : HoverButton
        {
            private Action _action;

            /// <summary>
            /// While true, entering or moving over the button does not make it active, so a cursor
            /// left over the grid cannot take the highlight from keyboard navigation.
            /// </summary>
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public bool BlockMouseMove
            {
                get;
                set;
            }


            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public Action Action
            {
                get
                {
                    return _action;
                }
                set
                {
                    // The handler reads the field when the mouse is released, so it calls whatever
                    // action is current at that time; only left-button releases count.
                    _action = value;
                    MouseUp += (_, e) =>
                    {
                        if (e.Button == MouseButtons.Left)
                        {
                            _action?.Invoke();
                        }
                    };
                }
            }

            private EventHandler ep;

            public event EventHandler IsSelectedChanged
            {
                add
                {
                    // Lock-free subscribe: the combined delegate is written only if ep still holds
                    // the value that was read, and otherwise the loop retries against the newer
                    // value.
                    EventHandler eventHandler = ep;
                    EventHandler eventHandler2;
                    do
                    {
                        eventHandler2 = eventHandler;
                        EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                        eventHandler = System.Threading.Interlocked.CompareExchange(ref ep, value2, eventHandler2);
                    }
                    while (eventHandler != eventHandler2);
                }
                remove
                {
                    // Same compare-and-retry loop as add, using Delegate.Remove.
                    EventHandler eventHandler = ep;
                    EventHandler eventHandler2;
                    do
                    {
                        eventHandler2 = eventHandler;
                        EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                        eventHandler = System.Threading.Interlocked.CompareExchange(ref ep, value2, eventHandler2);
                    }
                    while (eventHandler != eventHandler2);
                }
            }

            private bool _isSelected;

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public bool IsSelected
            {
                get
                {
                    return _isSelected;
                }
                set
                {
                    // Setting the same value returns early and raises no IsSelectedChanged.
                    if (_isSelected == value)
                    {
                        return;
                    }
                    _isSelected = value;
                    // A selected button rests at LightGray and an unselected one at Transparent,
                    // replacing the NonActiveColor given in AddButton.
                    if (_isSelected == true)
                    {
                        NonActiveColor = Color.LightGray;
                    }
                    else
                    {
                        NonActiveColor = Color.Transparent;
                    }

                    ep?.Invoke(this, EventArgs.Empty);
                }
            }

            private DvChartTemplateType _type;

            public DvChartTemplateType Type
            {
                get
                {
                    return _type;
                }
                set
                {
                    _type = value;
                }
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                if (BlockMouseMove == false)
                    this.Active = true;
                base.OnMouseEnter(e);
            }

            protected override void OnMouseMove(MouseEventArgs args)
            {
                if (BlockMouseMove == false)
                    this.Active = true;
                base.OnMouseMove(args);
            }

            protected override void OnMouseLeave(EventArgs args)
            {
                // Leaving clears this button's own block, so the next hover over it works even
                // before the group timer fires.
                this.Active = false;
                BlockMouseMove = false;
                base.OnMouseLeave(args);
            }
        }

        public PlotTemplatesGroupControl()
        {
            InitializeComponent();

            // Adds a further 64-pixel row style after the rows set up in InitializeComponent.
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));
            // The separator is drawn from the separator panel's Paint event, but OnPaint draws
            // onto this control's own window.
            separatorPanel.Paint += OnPaint;
            LostFocus += PlotTemplatesGroup_LostFocus;

            _timer = new Timer();
            _timer.Interval = 500;
            _timer.Tick += BlockTimerEventHandler;
            _timer.Enabled = false;

            _tooltips = new Dictionary<Control, string>();
        }

        private void BlockTimerEventHandler(object sender, EventArgs e)
        {
            this.BlockMouseMove = false;
            _timer.Enabled = false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool BlockMouseMove
        {
            get
            {
                return _block;
            }
            set
            {
                _block = value;
                // Pushes the flag to every button, because each PlotButton checks its own copy on
                // mouse enter and move.
                this.GetButtons().ForEach(b => (b as PlotButton).BlockMouseMove = _block);
            }
        }

        public void HideToolTip(Control control)
        {
            // An empty string removes the button's tooltip; ButtonIsSelectedChanged puts it back
            // from _tooltips.
            toolTip.SetToolTip(control, "");
        }

        /// <summary>
        /// Activates a button in the first row, or in the row of the last added control when first
        /// is false. It scans leftward from the given column and stops at the first filled cell.
        /// For example, if the last row holds buttons only in columns 0 and 1, column 3 checks 3,
        /// then 2, then activates column 1. If the row is empty, nothing happens.
        /// </summary>
        internal void SelectButton(int column, bool first)
        {
            int row = first
                ? 0
                : tableLayoutPanel1.GetPositionFromControl(tableLayoutPanel1.Controls[tableLayoutPanel1.Controls.Count - 1]).Row;

            do
            {
                if (tableLayoutPanel1.GetControlFromPosition(column, row) is GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton b)
                {
                    b.Active = true;
                    return;
                }
                column--;
            }
            while (column >= 0);
            return;
        }

        /// <summary>
        /// Returns the grid column of the first active button. With no active button it returns 0,
        /// the same result as an active button in column 0.
        /// </summary>
        internal int GetActiveButtonColumn()
        {
            foreach (GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton b in GetButtons())
            {
                if (!b.Active)
                {
                    continue;
                }
                TableLayoutPanelCellPosition position = tableLayoutPanel1.GetPositionFromControl(b);
                return position.Column;
            }
            return 0;
        }

        private void PlotTemplatesGroup_LostFocus(object sender, EventArgs e)
        {
            // Clears the keyboard/hover highlight on every button once the group loses focus.
            tableLayoutPanel1.Controls
                .OfType<GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton>()
                .ForEach(b => b.Active = false);
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            IntPtr handle = Handle;
            IntPtr NULLREGION = new IntPtr(0);
            DeviceContextValues flags = DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate;

            // Gets a device context for this control's whole window, so the line is drawn in
            // control coordinates and not clipped to the separator panel.
            IntPtr hdc = PlotTemplatesGroupControl.GetDCEx(handle, NULLREGION, (int)flags);
            using (var g = System.Drawing.Graphics.FromHdc(hdc))
            {
                // Moves the separator's bounds into control coordinates by adding panel1's offset,
                // with the line at the panel's vertical middle. With the designer sizes (panel1 at
                // 5,4; separator at 53,0, size 203x17), the line runs at y = 0 + 8 + 4 = 12, from
                // x = 58.
                Rectangle elementsBounds = new Rectangle(separatorPanel.Left + panel1.Left, separatorPanel.Top + separatorPanel.Height / 2 + panel1.Top, separatorPanel.Width, 0);

                using (Pen pen = new Pen(SeparatorColor, 1))
                {
                    // The right end is pulled in 5 pixels; with the designer sizes above, the line
                    // ends at 58 + 203 - 5 = 256.
                    g.DrawLine(pen, elementsBounds.Left, elementsBounds.Top, elementsBounds.Right - 5, elementsBounds.Top);
                }
            }
            // The DC is handed back only after the Graphics built on it has been disposed.
            ReleaseDC(handle, hdc);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                // A null label leaves the header text null.
                header.Text = _label?.ToUpper();
            }
        }

        public IEnumerable<HoverButton> GetButtons()
        {
            // Returns the buttons in the grid's Controls order, which is also the order Left and
            // Right move through.
            return tableLayoutPanel1.Controls.OfType<HoverButton>();
        }

        public void AddButton(Bitmap bitmap, DvChartTemplateType plotType, string tooltip, Action<DvChartTemplateType> action)
        {
            var button = new PlotButton();

            button.Image = bitmap;
            // The wrapper runs the caller's action first and then moves the selected highlight to
            // every button of this type.
            button.Action = () =>
            {
                action.Invoke(plotType);
                this.RefreshSelectedPlotBackground(plotType);
            };
            button.Dock = DockStyle.Fill;
            // Back, hover and non-active colours are the same light gray, so only activation (216
            // gray) changes the look until IsSelected replaces NonActiveColor.
            button.BackColor = Color.FromArgb(241, 241, 241);
            button.HoverColor = Color.FromArgb(241, 241, 241);
            button.ActiveColor = Color.FromArgb(216, 216, 216);
            button.NonActiveColor = Color.FromArgb(241, 241, 241);
            button.blockClick = true;
            button.IsSelectedChanged += ButtonIsSelectedChanged;
            button.Type = plotType;
            toolTip.SetToolTip(button, tooltip);

            // Only non-empty tooltips are stored, so a button without one gets nothing back in
            // ButtonIsSelectedChanged.
            if (string.IsNullOrEmpty(tooltip) == false)
            {
                _tooltips[button] = tooltip;

            }

            // Without an explicit cell, the table puts each button in the next free cell, left to
            // right and then row by row.
            tableLayoutPanel1.Controls.Add(button);
        }

        /// <summary>
        /// Runs when IsSelected changes but branches on Active. An active button gets the active
        /// colour and its tooltip back, and it pulls focus to the group so key presses reach
        /// ProcessDialogKey. The other buttons are then deactivated, so at most one stays active.
        /// An inactive button is repainted with its current NonActiveColor.
        /// </summary>
        private void ButtonIsSelectedChanged(object sender, EventArgs e)
        {
            HoverButton b = sender as HoverButton;
            if (b.Active)
            {
                b.BackColor = b.FlatAppearance.MouseOverBackColor = b.ActiveColor;

                if (_tooltips.TryGetValue(b, out string tt))
                {
                    toolTip.SetToolTip(b, tt);
                }
                this.Focus();


                tableLayoutPanel1.Controls
                    .OfType<GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton>()
                    .ForEach(bb =>
                    {
                        if (bb != b)
                        {
                            bb.Active = false;
                        }
                    });
            }
            else
            {
                b.BackColor = b.FlatAppearance.MouseOverBackColor = b.NonActiveColor;
            }
            return;
        }

        protected override bool ProcessDialogKey(Keys key)
        {
            if (key == Keys.Enter)
            {
                // Enter runs the active button's action, just as a left click does, and the key is
                // consumed even when no button is active.
                tableLayoutPanel1.Controls.OfType<PlotButton>()
                    .FirstOrDefault(b => b.Active)?.Action?.Invoke();
                return true;
            }

            if (key != Keys.Right && key != Keys.Left)
            {
                return base.ProcessDialogKey(key);
            }

            // With no active button, movement starts from the first control.
            var activeButtons = tableLayoutPanel1.Controls.OfType<HoverButton>().FirstOrDefault(x => x.Active) ?? tableLayoutPanel1.Controls[0] as HoverButton;
            this.BlockMouseMove = true;
            HoverButton nextActive = null;

            int currentIndex = tableLayoutPanel1.Controls.IndexOf(activeButtons);
            if (key == Keys.Right)
            {
                // Wraps around: with 6 buttons and index 5 active, Right goes to index 0; with
                // index 0 active, Left goes to index 5.
                nextActive = currentIndex < tableLayoutPanel1.Controls.Count - 1 ? tableLayoutPanel1.Controls[currentIndex + 1] as HoverButton : tableLayoutPanel1.Controls[0] as HoverButton;
            }
            if (key == Keys.Left)
            {
                nextActive = currentIndex > 0 ? tableLayoutPanel1.Controls[currentIndex - 1] as HoverButton : tableLayoutPanel1.Controls[tableLayoutPanel1.Controls.Count - 1] as HoverButton;
            }

            this.HideToolTip(activeButtons);
            activeButtons.Active = false;
            nextActive.Active = true;
            // Starts the 500 ms countdown that lifts the mouse-move block.
            _timer.Enabled = true;

            return true;
        }

        /// <summary>
        /// Moves the active button one row up or down. It returns false when the key is not Up or
        /// Down, when all buttons fit in one row, when the move would go past the first or last
        /// row, or when the target row has no button at or left of the current column. A false
        /// result leaves the key for the caller to handle.
        /// </summary>
        internal bool ProcessedInsideGroup(Keys key)
        {
            if (key != Keys.Down && key != Keys.Up)
            {
                return false;
            }

            var currentButton = tableLayoutPanel1.Controls.OfType<HoverButton>().FirstOrDefault(x => x.Active) ?? tableLayoutPanel1.Controls[0] as HoverButton;

            if (tableLayoutPanel1.Controls.Count <= tableLayoutPanel1.ColumnCount)
            {
                return false;
            }
            this.BlockMouseMove = true;
            TableLayoutPanelCellPosition currentPosition = tableLayoutPanel1.GetPositionFromControl(currentButton);

            if (key == Keys.Down && currentPosition.Row == tableLayoutPanel1.GetPositionFromControl(tableLayoutPanel1.Controls[tableLayoutPanel1.Controls.Count - 1]).Row)
            {
                return false;
            }
            if (key == Keys.Up && currentPosition.Row == tableLayoutPanel1.GetPositionFromControl(tableLayoutPanel1.Controls[0]).Row)
            {
                return false;
            }

            var nextRow = key == Keys.Down ? currentPosition.Row + 1 : currentPosition.Row - 1;

            var column = currentPosition.Column;
            HoverButton nextActive = null;
            // Scans leftward in the target row for a filled cell. For example, with the active
            // button at column 3 of row 0 and row 1 holding only columns 0 and 1, Down checks
            // (3,1), then (2,1), and lands on (1,1).
            do
            {
                nextActive = tableLayoutPanel1.GetControlFromPosition(column, nextRow) as HoverButton;
                column--;
                if (nextActive == null && column < 0)
                {
                    return false;
                }
            }
            while (nextActive == null);

            this.HideToolTip(currentButton);
            currentButton.Active = false;
            nextActive.Active = true;
            _timer.Enabled = true;

            return true;
        }

        public void RefreshSelectedPlotBackground(DvChartTemplateType type)
        {
            // Every button whose type matches is selected and all others are cleared, so two
            // buttons with the same type would both show as selected.
            foreach (PlotButton b in GetButtons().OfType<PlotButton>())
            {
                if (type == b.Type)
                {
                    b.IsSelected = true;
                    continue;
                }
                b.IsSelected = false;
            }
        }
    }
}
