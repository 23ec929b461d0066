/*
 * A group of plot-type buttons laid out in a four-column table under an upper-cased header with a
 * separator line drawn beside it. AddButton places each button in the table and wraps its callback
 * so that clicking a button, or pressing Enter while it is active, runs the callback and then
 * marks that plot type as selected. Hovering or keyboard navigation makes at most one button
 * active at a time. Left and Right wrap around the buttons in add order, and ProcessedInsideGroup
 * moves between rows for Up and Down. After a key press, mouse hover is ignored until a timer
 * clears BlockMouseMove.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    /// <summary>
    /// This is the group of buttons used in Chart Plot options as a group of plot types choice.
    /// </summary>
    internal class PlotTemplatesGroup : UserControl
    {
        /// <summary>
        /// Win32 GetDCEx flags DCX_WINDOW, DCX_CACHE and DCX_LOCKWINDOWUPDATE, combined in OnPaint.
        /// </summary>
        private const int DcxWindow = 0x1;
        private const int DcxCache = 0x2;
        private const int DcxLockWindowUpdate = 0x400;

        private string _label;
        private Timer _timer;
        /// <summary>
        /// Holds only non-empty tooltips, so Button_ActiveChanged can restore a tooltip that
        /// HideToolTip cleared during keyboard navigation.
        /// </summary>
        private Dictionary<Control, string> _tooltips;

        private IContainer components;
        private Label header;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private Panel separatorPanel;
        private ToolTip toolTip;

        [DllImport("User32.dll", EntryPoint = "GetDCEx")]
        public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);
        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        
        private readonly Color SeparatorColor = Color.FromArgb(224, 224, 224);

        public PlotTemplatesGroup()
        {
            InitializeComponent();
            // Adds a fourth fixed 64-pixel row after the three row styles set up by
            // InitializeComponent.
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));
            separatorPanel.Paint += OnPaint;
            LostFocus += PlotTemplatesGroup_LostFocus;
            // A one-shot 500 ms timer started by keyboard navigation; its tick re-enables mouse
            // hover and then stops the timer.
            _timer = new Timer();
            _timer.Interval = 500;
            _timer.Tick += BlockTimerEventHandler;
            _timer.Enabled = false;

            _tooltips = new Dictionary<Control, string>();
        }

        private void BlockTimerEventHandler(object sender, EventArgs e)
        {
            BlockMouseMove = false;
            _timer.Enabled = false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool BlockMouseMove
        {
            // While this is true, PlotButton ignores mouse enter and move, so the pointer resting
            // over a button cannot take the active state back from the keyboard.
            get => _block;
            set
            {
                _block = value;
                // The flag is pushed to every button, because each PlotButton checks its own copy
                // in its mouse handlers.
                GetButtons().ForEach(c => (c as PlotButton).BlockMouseMove = _block);
            }
        }

        private bool _block;

        /// <summary>
        /// Sets an empty tooltip so it does not linger over a button that the keyboard has just
        /// left.
        /// </summary>
        public void HideToolTip(Control control) => toolTip.SetToolTip(control, "");

        internal void SelectButton(int column, bool firstRow)
        {
            // Targets either the top row or the row of the last added button. Starting at the
            // given column, it steps left until a cell holds a button. For example, if column 3 is
            // requested and the last row has buttons only in columns 0 and 1, the button in column
            // 1 is activated. If the row is empty, nothing is activated.
            int row = firstRow ? 0 : this.tableLayoutPanel1.GetPositionFromControl(this.tableLayoutPanel1.Controls[this.tableLayoutPanel1.Controls.Count - 1]).Row;
            HoverButton hoverButton;
            do
            {
                hoverButton = this.tableLayoutPanel1.GetControlFromPosition(column, row) as HoverButton;
                if (hoverButton != null)
                {
                    hoverButton.Active = true;
                    return;
                }
                --column;
            }
            while (column >= 0);
        }

        internal int GetActiveButtonColumn()
        {
            foreach (HoverButton c in GetButtons())
            {
                if (c.Active)
                    return this.tableLayoutPanel1.GetPositionFromControl(c).Column;
            }
            // Also returns 0 when no button is active, which the caller cannot tell apart from an
            // active button in column 0.
            return 0;
        }

        private void PlotTemplatesGroup_LostFocus(object sender, EventArgs e)
        {
            // Deactivating every button on focus loss leaves no highlighted button when the user
            // moves to another group.
            this.tableLayoutPanel1.Controls.OfType<HoverButton>().ForEach(c => c.Active = false);
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            // Draws through a window DC of the whole group rather than the separator panel's own
            // DC. The rectangle is therefore moved by panel1's offset into group coordinates, and
            // the line sits at half the separator's height. The line stops 5 pixels short of the
            // separator's right edge.
            var hdc = GetDCEx(Handle, IntPtr.Zero, DcxWindow | DcxCache | DcxLockWindowUpdate);
            using (var graph = Graphics.FromHdc(hdc))
            {
                var rect = new Rectangle(separatorPanel.Left + this.panel1.Left, separatorPanel.Top + separatorPanel.Height / 2 + this.panel1.Top, this.separatorPanel.Width, 0);
                using (var SeparatorPen = new Pen(SeparatorColor, 1))
                {
                    graph.DrawLine(SeparatorPen, rect.Left, rect.Top, rect.Right - 5, rect.Top);
                }
            }
            ReleaseDC(Handle, hdc);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Label
        {
            get => _label;
            set
            {
                _label = value;
                // The header shows the text in upper case, and a null label passes null through.
                header.Text = _label?.ToUpper();
            }
        }

        public IEnumerable<HoverButton> GetButtons()
        {
            return this.tableLayoutPanel1.Controls.OfType<HoverButton>();
        }

        public void AddButton(Bitmap image, DvChartTemplateType type, string tooltip, Action<DvChartTemplateType> action)
        {
            // The callback and the type are copied into locals that the button's Action closure
            // captures.
            var act = action;
            var plotType = type;
            var button = new PlotButton();
            button.Image = image.MakeTransparentCopy();
            button.Action = () =>
            {
                act(plotType);
                // After the callback runs, the clicked type's background is marked as selected,
                // and every other button is unmarked.
                RefreshSelectedPlotBackground(plotType);
            };
            button.Dock = DockStyle.Fill;
            // Background, hover and non-active colours are the same light grey, so only the darker
            // active colour, or a selection colour set through IsSelected, stands out.
            button.BackColor = Color.FromArgb(241, 241, 241);
            button.HoverColor = Color.FromArgb(241, 241, 241);
            button.ActiveColor = Color.FromArgb(216, 216, 216);
            button.NonActiveColor = Color.FromArgb(241, 241, 241);
            button.blockClick = true;
            // Subscribes to the event that PlotButton declares, which its IsSelected setter
            // raises.
            button.ActiveChanged += Button_ActiveChanged;
            button.Type = plotType;
            this.toolTip.SetToolTip(button, tooltip);
            if (!string.IsNullOrEmpty(tooltip))
            {
                _tooltips[button] = tooltip;
            }

            this.tableLayoutPanel1.Controls.Add(button);
        }

        private void Button_ActiveChanged(object sender, EventArgs e)
        {
            var button = sender as HoverButton;
            if (button.Active)
            {
                // The active colour is also copied into the flat mouse-over colour so that
                // hovering does not override it.
                button.BackColor = button.FlatAppearance.MouseOverBackColor = button.ActiveColor;
                if (_tooltips.TryGetValue(button, out string text))
                {
                    toolTip.SetToolTip(button, text);
                }

                // Taking focus lets this group receive arrow keys in ProcessDialogKey, and later
                // lets LostFocus clear the highlight.
                Focus();

                // Deactivating every other button keeps at most one button active in the group.
                this.tableLayoutPanel1.Controls.OfType<HoverButton>().ForEach(c =>
                {
                    if (c != button)
                    {
                        c.Active = false;
                    }
                });
            }
            else
            {
                // Reapplying NonActiveColor here picks up the LightGray or Transparent value set
                // by IsSelected.
                button.BackColor = button.FlatAppearance.MouseOverBackColor = button.NonActiveColor;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                // Enter runs the active button's wrapped action. The key is reported as handled
                // even when no button is active.
                var button = tableLayoutPanel1.Controls.OfType<PlotButton>().FirstOrDefault(h => h.Active);
                button?.Action?.Invoke();

                return true;
            }

            if (keyData != Keys.Right && keyData != Keys.Left)
            {
                return base.ProcessDialogKey(keyData);
            }

            // With no active button, navigation starts from the first control in the table.
            var currentButton = (tableLayoutPanel1.Controls.OfType<HoverButton>().FirstOrDefault(h => h.Active) ?? tableLayoutPanel1.Controls[0] as HoverButton);
            BlockMouseMove = true;
            HoverButton nextButton = null;
            var index = tableLayoutPanel1.Controls.IndexOf(currentButton);
            // Moving by Controls index follows add order and wraps at both ends. For example, with
            // five buttons, Right from index 4 goes to index 0, and Left from index 0 goes to
            // index 4.
            if (keyData == Keys.Right)
            {
                if (index < (tableLayoutPanel1.Controls.Count - 1))
                {
                    nextButton = tableLayoutPanel1.Controls[index + 1] as HoverButton;
                }
                else
                {
                    nextButton = tableLayoutPanel1.Controls[0] as HoverButton;
                }
            }

            if (keyData == Keys.Left)
            {
                if (index > 0)
                {
                    nextButton = tableLayoutPanel1.Controls[index - 1] as HoverButton;
                }
                else
                {
                    nextButton = tableLayoutPanel1.Controls[tableLayoutPanel1.Controls.Count - 1] as HoverButton;
                }
            }

            HideToolTip(currentButton);
            currentButton.Active = false;
            nextButton.Active = true;
            // Mouse hover is re-enabled when the 500 ms timer ticks.
            _timer.Enabled = true;
            return true;
        }

        /// <summary>
        /// Returns false when the move cannot happen inside this group, so the caller can handle Up
        /// or Down elsewhere. This covers other keys, a single row, Down on the last row and Up on
        /// the first row.
        /// </summary>
        internal bool ProcessedInsideGroup(Keys keyData)
        {
            if (keyData != Keys.Down && keyData != Keys.Up)
            {
                return false;
            }

            var currentButton = (tableLayoutPanel1.Controls.OfType<HoverButton>().FirstOrDefault(h => h.Active)
                ?? tableLayoutPanel1.Controls[0] as HoverButton);
            // With four columns, four or fewer buttons fit in one row, so there is no other row to
            // move to.
            if (tableLayoutPanel1.Controls.Count <= tableLayoutPanel1.ColumnCount)
            {
                return false;
            }

            BlockMouseMove = true;
            var cur = this.tableLayoutPanel1.GetPositionFromControl(currentButton);
            if (keyData == Keys.Down && cur.Row == this.tableLayoutPanel1.GetPositionFromControl(this.tableLayoutPanel1.Controls[this.tableLayoutPanel1.Controls.Count - 1]).Row)
            {
                return false;
            }

            if (keyData == Keys.Up && cur.Row == this.tableLayoutPanel1.GetPositionFromControl(this.tableLayoutPanel1.Controls[0]).Row)
            {
                return false;
            }

            int row = keyData == Keys.Down ? cur.Row + 1 : cur.Row - 1;
            int column = cur.Column;
            HoverButton hoverButton;

            // The search starts at the same column in the adjacent row and steps left until it
            // finds a button. For example, with six buttons, Down from (3,0) checks (3,1) and
            // (2,1), both empty, and then activates (1,1).
            do
            {
                hoverButton = this.tableLayoutPanel1.GetControlFromPosition(column, row) as HoverButton;
                column--;
                // The column was already decremented, so this gives up only after column 0 has
                // been checked.
                if (hoverButton == null && column < 0)
                {
                    return false;
                }
            }
            while (hoverButton == null);
            HideToolTip(currentButton);
            currentButton.Active = false;
            hoverButton.Active = true;
            _timer.Enabled = true;
            return true;
        }

        /// <summary>
        /// Every button whose Type equals the given type is marked as selected, and all others are
        /// cleared.
        /// </summary>
        public void RefreshSelectedPlotBackground(DvChartTemplateType type)
        {
            foreach (var pb in GetButtons().OfType<PlotButton>())
            {
                if (type == pb.Type)
                {
                    pb.IsSelected = true;
                }
                else
                {
                    pb.IsSelected = false;
                }
            }
        }

        class PlotButton : HoverButton
        {
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public bool BlockMouseMove { get; set; }

            private Action _action;

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public Action Action
            {
                get
                {
                    return _action;
                }

                set
                {
                    _action = value;
                    // A left mouse-up runs the current action. The handler reads _action when it
                    // runs, not when it is attached.
                    this.MouseUp += (sender, e) => { if (e.Button == MouseButtons.Left) _action?.Invoke(); };
                }
            }


            public event EventHandler ActiveChanged;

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
                    // Returning when the value is unchanged avoids recolouring and raising
                    // ActiveChanged without need.
                    if (_isSelected == value)
                    {
                        return;
                    }

                    _isSelected = value;
                    if (_isSelected)
                    {
                        // Selected buttons get LightGray as their resting colour, and unselected
                        // buttons get Transparent. Raising ActiveChanged lets the group's handler
                        // apply the new colour right away.
                        NonActiveColor = Color.LightGray;
                    }
                    else
                    {
                        NonActiveColor = Color.Transparent;
                    }

                    ActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            private DvChartTemplateType _type;

            public DvChartTemplateType Type
            {
                get => _type;
                set => _type = value;
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                if (!BlockMouseMove)
                {
                    Active = true;
                }

                base.OnMouseEnter(e);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                if (!BlockMouseMove)
                {
                    Active = true;
                }

                base.OnMouseMove(e);
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                // Leaving a button deactivates it and clears its block, so the next pointer entry
                // activates buttons again even before the group's timer ticks.
                Active = false;
                BlockMouseMove = false;
                base.OnMouseLeave(e);
            }
        }


        /// <summary>
        /// Disposes the designer container, which owns the tooltip component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Four 25% columns in a table fixed at 256 pixels wide give 64-pixel cells that match the
        /// 64-pixel rows. The header docks left and the separator fills the rest of panel1, so the
        /// separator line begins just after the header text.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.toolTip = new ToolTip(this.components);
            this.header = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.panel1 = new Panel();
            this.separatorPanel = new Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // header
            // 
            this.header.AutoSize = true;
            this.header.Dock = DockStyle.Left;
            this.header.Font = new Font("Microsoft Sans Serif", 10F);
            this.header.Location = new Point(0, 0);
            this.header.Name = "header";
            this.header.Size = new Size(53, 17);
            this.header.TabIndex = 0;
            this.header.Text = "header";
            this.header.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.tableLayoutPanel1.Location = new Point(5, 25);
            this.tableLayoutPanel1.MaximumSize = new Size(256, 0);
            this.tableLayoutPanel1.MinimumSize = new Size(256, 64);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 64F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 64F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 64F));
            this.tableLayoutPanel1.Size = new Size(256, 64);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Controls.Add(this.separatorPanel);
            this.panel1.Controls.Add(this.header);
            this.panel1.Location = new Point(5, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(256, 17);
            this.panel1.TabIndex = 2;
            // 
            // separatorPanel
            // 
            this.separatorPanel.Dock = DockStyle.Fill;
            this.separatorPanel.Location = new Point(53, 0);
            this.separatorPanel.Name = "separatorPanel";
            this.separatorPanel.Size = new Size(203, 17);
            this.separatorPanel.TabIndex = 1;
            // 
            // PlotTemplatesGroup
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximumSize = new Size(266, 0);
            this.MinimumSize = new Size(266, 0);
            this.Name = "PlotTemplatesGroup";
            this.Size = new Size(266, 92);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
