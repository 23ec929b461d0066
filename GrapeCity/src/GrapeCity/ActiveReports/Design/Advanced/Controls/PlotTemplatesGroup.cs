/*
 * Shows a labelled group of chart template buttons in a four-column grid and lets the user pick
 * one with the mouse or the keyboard. AddButton creates each button, wires its action and tooltip,
 * and places it in the table in the order it is added. Button_ActiveChanged deactivates every
 * other button when one becomes active and sets the button colors. Left and Right keys wrap
 * through the buttons in ProcessDialogKey, while Up and Down go through ProcessedInsideGroup,
 * which returns false when the move would leave the group. During keyboard moves BlockMouseMove
 * stops hovering from taking the selection until a 500 ms timer clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class PlotTemplatesGroup : UserControl
    {
        /// <summary>
        /// Color of the line that OnPaint draws beside the header text.
        /// </summary>
        private readonly Color SeparatorColor = Color.FromArgb(224, 224, 224);

        /// <summary>
        /// Returns a device context for this control's window; OnPaint releases it with ReleaseDC.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern IntPtr GetDCEx(IntPtr a, IntPtr b, int c);

        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        
        private string _label;
        private Timer _timer;
        /// <summary>
        /// Tooltip text for each button, stored by AddButton only when it is non-empty; it restores
        /// a tip after HideToolTip has blanked it.
        /// </summary>
        private Dictionary<Control, string> _tooltips;
        private bool _block;
        private IContainer components;
        private System.Windows.Forms.Label header;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private Panel separatorPanel;
        private ToolTip toolTip;

        public PlotTemplatesGroup()
        {
            InitializeComponent();
            // Adds one more 64-pixel row style to the three set in InitializeComponent.
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));

            // Deal with invisible line in PaintEvent
            separatorPanel.Paint += OnPaint;

            // Make the hovered button inactive when group is losing focus
            this.LostFocus += PlotTemplatesGroup_LostFocus;

            // After a keyboard move this timer runs once, 500 ms later, and clears BlockMouseMove
            // so hovering can select buttons again.
            _timer = new Timer();
            _timer.Interval = 500;
            _timer.Tick += BlockTimerEventHandler;
            _timer.Enabled = false;

            _tooltips = new Dictionary<Control, string>();
        }

        /// <summary>
        /// Disables itself after clearing the flag, so each keyboard move gets a single delay.
        /// </summary>
        private void BlockTimerEventHandler(object sender, EventArgs e)
        {
            this.BlockMouseMove = false;
            _timer.Enabled = false;
        }

        /// <summary>
        /// Setting the flag also copies it to every button; each is cast to PlotButton, the type
        /// AddButton creates.
        /// </summary>
        internal bool BlockMouseMove
        {
            get
            {
                return _block;
            }
                 
            set
            {
                _block = value;
                GetButtons().ForEach((button) => (button as PlotButton).BlockMouseMove = _block);
            }
        }

        /// <summary>
        /// Blanks the tooltip; Button_ActiveChanged sets it again from _tooltips when the button
        /// becomes active.
        /// </summary>
        public void HideToolTip(Control control)
        {
            toolTip.SetToolTip(control, "");
        }

        /// <param name="defaultTop">select default type if true, and select the last one if false</param>
        internal void SelectButton(int column, bool defaultTop)
        {
            // The row is 0 or the row of the last control. The loop then moves left from the given
            // column until it finds a button. For example, if the last row holds buttons only in
            // columns 0 and 1 and column is 3, it tries columns 3 and 2, then activates column 1.
            // If no button is found, nothing is activated.
            int row = defaultTop ? 0 : tableLayoutPanel1.GetPositionFromControl(tableLayoutPanel1.Controls[tableLayoutPanel1.Controls.Count - 1]).Row;
            HoverButton button;
            do
            {
                button = tableLayoutPanel1.GetControlFromPosition(column, row) as HoverButton;
                if (button != null)
                {
                    button.Active = true;
                    break;
                }
                column--;
            } while (column >= 0);
        }

        /// <summary>
        /// Returns the column of the first active button. It also returns 0 when no button is
        /// active.
        /// </summary>
        internal int GetActiveButtonColumn()
        {
            foreach (var button in GetButtons().AsEnumerable())
                if (button.Active)
                {
                    var pos = tableLayoutPanel1.GetPositionFromControl(button);
                    return pos.Column;
                }
            return 0;
        }

        private void PlotTemplatesGroup_LostFocus(object sender, EventArgs e)
        {
            // Each change to Active raises Button_ActiveChanged, which sets the inactive colors
            // again.
            tableLayoutPanel1.Controls.OfType<HoverButton>().ForEach((button) => button.Active = false);
        }

        /// <summary>
        /// The device context belongs to this control's window, not to separatorPanel, so the line
        /// position adds panel1's offset. With panel1 at (5, 4) and separatorPanel at Left 53,
        /// Height 17 and Width 203, the line runs at y = 0 + 8 + 4 = 12 from x = 58 to 256,
        /// stopping 5 pixels short of the right edge.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            // Create a device context associated with the whole form.
            var dcHandle = GetDCEx(this.Handle, IntPtr.Zero,
                               (int)(DeviceContextValues.Window | DeviceContextValues.Cache
                                   | DeviceContextValues.LockWindowUpdate));

            using (Graphics g = Graphics.FromHdc(dcHandle))
            {
                var rect = new Rectangle(separatorPanel.Left + panel1.Left, (separatorPanel.Top + separatorPanel.Height / 2) + panel1.Top, separatorPanel.Width, 0);
                using (Pen pen = new Pen(SeparatorColor, 1))
                {
                    g.DrawLine(pen, (rect.Left), rect.Top, rect.Right - 5, rect.Top);
                }
            }
            // Releases the device context after the Graphics object that used it has been
            // disposed.
            ReleaseDC(this.Handle, dcHandle);
        }

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                // The header shows the label in upper case; a null label stays null.
                this.header.Text = _label?.ToUpper();
            }
        }

        /// <summary>
        /// Returns the buttons in the table's Controls order, which is the order they were added.
        /// </summary>
        public IEnumerable<HoverButton> GetButtons()
        {
            return this.tableLayoutPanel1.Controls.OfType<HoverButton>();
        }

        /// <summary>
        /// The button goes into the next free cell of the four-column table. Its action passes
        /// plotType to the caller's callback and runs on a left mouse-up or when Enter is pressed.
        /// </summary>
        public void AddButton(Bitmap icon, DvChartTemplateType plotType, string tooltip, Action<DvChartTemplateType> action)
        {
            var b = new PlotButton();
            b.Image = icon.MakeTransparentCopy();
            b.Action = () => action(plotType);
            b.Dock = DockStyle.Fill;
            b.BackColor = Color.FromArgb(241, 241, 241);
            b.HoverColor = Color.FromArgb(241, 241, 241);
            b.ActiveColor = Color.FromArgb(216, 216, 216);
            b.NonActiveColor = Color.FromArgb(241, 241, 241);
            b.blockClick = true;
            b.ActiveChanged += Button_ActiveChanged;
            // The tooltip is set even when it is empty, but only a non-empty one is stored for
            // later restoring.
            toolTip.SetToolTip(b, tooltip);

            if (!string.IsNullOrEmpty(tooltip))
            {
                _tooltips[b] = tooltip;
            }

            tableLayoutPanel1.Controls.Add(b);
        }

        private void Button_ActiveChanged(object sender, EventArgs e)
        {
            HoverButton button = sender as HoverButton;
            if (button.Active)
            {
                button.BackColor = button.FlatAppearance.MouseOverBackColor = button.ActiveColor;
                if (_tooltips.TryGetValue(button, out string tip))
                {
                    toolTip.SetToolTip(button, tip);
                }
                // Taking focus lets ProcessDialogKey receive the arrow and Enter keys, and makes
                // LostFocus clear the selection later.
                this.Focus();
                // Deactivating the others raises this handler again with Active false, which only
                // sets their colors.
                tableLayoutPanel1.Controls.OfType<HoverButton>().ForEach(hb => {
                    if (hb != button)
                    {
                        hb.Active = false;
                    }
                });
            }
            else
            {
                button.BackColor = button.FlatAppearance.MouseOverBackColor = button.NonActiveColor;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter runs the active button's action and is reported as handled even when no button
            // is active.
            if (keyData == Keys.Return)
            {
                var button = tableLayoutPanel1.Controls.OfType<PlotButton>().FirstOrDefault(x => x.Active);
                button?.Action?.Invoke();
                return true;
            }

            if (keyData == Keys.Right || keyData == Keys.Left)
            {
                // active type button index
                var hoverButton = tableLayoutPanel1.Controls.OfType<HoverButton>().FirstOrDefault(x => x.Active) ?? tableLayoutPanel1.Controls[0] as HoverButton;
                BlockMouseMove = true;
                HoverButton nextButton = null;
                var index = tableLayoutPanel1.Controls.IndexOf(hoverButton);

                // Moves through the flat control list with wraparound. With six buttons, Right
                // from index 5 goes to 0, and Left from 0 goes to 5.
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

                //update
                HideToolTip(hoverButton);
                hoverButton.Active = false;
                nextButton.Active = true;
                // Starts the timer that lifts the mouse block set above.
                _timer.Enabled = true;

                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Handles only Up and Down. It returns true after moving the selection one row. It returns
        /// false for other keys, for a single-row group, at the first or last row, or when no
        /// target button exists, so the caller can move to another group.
        /// </summary>
        internal bool ProcessedInsideGroup(Keys keyData)
        {
            if (keyData != Keys.Down && keyData != Keys.Up)
                return false;

            var hoverButton = tableLayoutPanel1.Controls.OfType<HoverButton>().FirstOrDefault(x => x.Active) ?? tableLayoutPanel1.Controls[0] as HoverButton;

            // only one row a group
            if (tableLayoutPanel1.Controls.Count <= tableLayoutPanel1.ColumnCount)
                return false;

            BlockMouseMove = true;
            var buttonPos = tableLayoutPanel1.GetPositionFromControl(hoverButton);
            if (keyData == Keys.Down)
            {
                if (buttonPos.Row == tableLayoutPanel1.GetPositionFromControl(tableLayoutPanel1.Controls[tableLayoutPanel1.Controls.Count - 1]).Row)
                    return false;
            }
            if (keyData == Keys.Up)
            {
                if (buttonPos.Row == tableLayoutPanel1.GetPositionFromControl(tableLayoutPanel1.Controls[0]).Row)
                    return false;
            }

            // Searches the target row from the current column leftwards, because the last row may
            // be shorter. From column 3 into a row that holds only columns 0 and 1, it tries 3 and
            // 2, then selects column 1.
            var nextRow = keyData == Keys.Down ? buttonPos.Row + 1 : buttonPos.Row - 1;
            var nextColumn = buttonPos.Column;
            HoverButton nextButton = null;
            do
            {
                nextButton = tableLayoutPanel1.GetControlFromPosition(nextColumn, nextRow) as HoverButton;
                nextColumn--;
                if (nextButton == null && nextColumn < 0)
                    return false;
            } while (nextButton == null);

            HideToolTip(hoverButton);
            hoverButton.Active = false;
            nextButton.Active = true;
            _timer.Enabled = true;
            return true;
        }
        
        /// <summary>
        /// Hover button that runs its action on a left mouse-up and makes itself active on hover
        /// unless mouse activation is blocked.
        /// </summary>
        private class PlotButton : HoverButton
        {
            private Action _action;

            public bool BlockMouseMove { get; set; }

            public Action Action
            {
                get
                {
                    return _action;
                }
                set
                {
                    _action = value;
                    // Each time the property is set, another MouseUp handler is added; the handler
                    // reads _action when the event fires.
                    MouseUp += (sender, e) =>
                    {
                        if (e.Button == MouseButtons.Left)
                        {
                            _action?.Invoke();
                        }
                    };
                }
            }

            /// <summary>
            /// Hovering makes the button active, which through Button_ActiveChanged deactivates the
            /// others, unless a keyboard move has blocked it.
            /// </summary>
            protected override void OnMouseEnter(EventArgs e)
            {
                if (!BlockMouseMove)
                {
                    Active = true;
                }
                base.OnMouseEnter(e);
            }
            protected override void OnMouseMove(MouseEventArgs mevent)
            {
                if (!BlockMouseMove)
                {
                    Active = true;
                }
                base.OnMouseMove(mevent);
            }

            /// <summary>
            /// Leaving the button always deactivates it and clears its block, so the mouse can take
            /// over after the keyboard.
            /// </summary>
            protected override void OnMouseLeave(EventArgs e)
            {
                Active = false;
                this.BlockMouseMove = false;
                base.OnMouseLeave(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the header label and the separator panel in panel1 at the top, and below them a
        /// table with four 25% columns fixed at 256 pixels wide that grows in height as buttons are
        /// added.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.header = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.separatorPanel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // header
            // 
            this.header.AutoSize = true;
            this.header.Dock = System.Windows.Forms.DockStyle.Left;
            this.header.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.header.Location = new System.Drawing.Point(0, 0);
            this.header.Name = "header";
            this.header.Size = new System.Drawing.Size(53, 17);
            this.header.TabIndex = 0;
            this.header.Text = "header";
            this.header.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 25);
            this.tableLayoutPanel1.MaximumSize = new System.Drawing.Size(256, 0);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(256, 64);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(256, 64);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.separatorPanel);
            this.panel1.Controls.Add(this.header);
            this.panel1.Location = new System.Drawing.Point(5, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(256, 17);
            this.panel1.TabIndex = 2;
            // 
            // separatorPanel
            // 
            this.separatorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.separatorPanel.Location = new System.Drawing.Point(53, 0);
            this.separatorPanel.Name = "separatorPanel";
            this.separatorPanel.Size = new System.Drawing.Size(203, 17);
            this.separatorPanel.TabIndex = 1;
            // 
            // PlotTemplatesGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximumSize = new System.Drawing.Size(266, 0);
            this.MinimumSize = new System.Drawing.Size(266, 0);
            this.Name = "PlotTemplatesGroup";
            this.Size = new System.Drawing.Size(266, 92);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
