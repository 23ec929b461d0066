/*
 * A drop-down listing every System.Drawing.Drawing2D.HatchStyle constant in an owner-drawn list
 * box, which also paints a toolbar button face showing the pattern held in HatchStyle. The
 * constructor fills the list and hosts it in a ToolStripControlHost tall enough for all items.
 * DrawItem paints each row as a square hatch swatch plus its name, and Picked copies the selected
 * row into HatchStyle. The button face and the rows both use the colors set through the write-only
 * BackColor and ForeColor. Values are cast between the chart's HatchStyle enum and the GDI+ one,
 * so those casts rely on the two sharing numeric values.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    internal class PatternStyleToolBtn : System.Windows.Forms.ToolStripDropDown, IButtonPainter, Dpi.IDrawableItem
    {
        DropDownListBox control;
        private Color backColor = Color.Transparent;
        private Color foreColor = Color.Black;
        private const int LINE_WEIGHT = 2;

        /// <summary>
        /// Written by Picked and read by Draw on every repaint.
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle HatchStyle;

        public PatternStyleToolBtn()
        {
            control = new DropDownListBox(this);
            control.Visible = false;
            control.BorderStyle = BorderStyle.None;
            // List width is 150 pixels at base DPI, scaled to the current DPI.
            int controlWidth = Dpi.DpiHelper.ScaleXFromBase(150);
            control.DrawMode = DrawMode.OwnerDrawFixed;
            // Row height is the menu font height plus one, never less than 5 pixels.
            control.ItemHeight = Math.Max(4, SystemInformation.MenuFont.Height) + 1;
            control.Items.Clear();
            control.Items.AddRange(GridSelection.ChartCollectionHelper.GetEnumConstants(typeof(System.Drawing.Drawing2D.HatchStyle)));

            // The host height is item count times row height plus 4 pixels, so it grows with the
            // number of hatch styles.
            Items.Add(new ToolStripControlHost(control)
            {
                AutoSize = false,
                Size = new Size(controlWidth, control.Items.Count * control.ItemHeight + 4)
            });
        }
        /////////////////////////////////////////////////////////////////////////////  
        //// Public Properties
        /////////////////////////////////////////////////////////////////////////////
        public Color BackColor
        {
            set
            {
                backColor = value;
            }
        }

        public Color ForeColor
        {
            set
            {
                foreColor = value;
            }
        }

        internal DropDownListBox Control
        {
            get
            {
                return control;
            }
        }
        /////////////////////////////////////////////////////////////////////////////  
        //// Public methods
        /////////////////////////////////////////////////////////////////////////////
        void IButtonPainter.Draw(System.Drawing.Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
        {
            // Drops the rightmost 12 pixels, then insets 3 on each side; 40x22 bounds become a
            // 22x16 swatch at (X+3, Y+3).
            bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width - 12, bounds.Height);
            bounds.Inflate(-3, -3);
            using (HatchBrush hBrush = new HatchBrush((System.Drawing.Drawing2D.HatchStyle)HatchStyle, foreColor, backColor))
            {
                g.FillRectangle(hBrush, bounds);
                g.DrawRectangle(SystemPens.ControlText, bounds);
            }
            if (!enabled)
            {	// show button is disabled
                // Inflating by 3 restores the area before the inset, so the disabled hatch covers
                // it but not the 12 trimmed pixels.
                GraphicsHelper.FillHatchBackground(g, Rectangle.Inflate(bounds, 3, 3));
            }
        }

        void Dpi.IDrawableItem.DrawItem(System.Drawing.Graphics g, Rectangle bounds, int index, bool selected)
        {
            if (control == null)
                return;

            // Index -1 draws nothing.
            if (index != -1)
            {
                // The item background is filled first, then the swatch and label are drawn over it.
                using (Brush brush = new SolidBrush(selected ? SystemColors.Highlight : control.BackColor))
                {
                    g.FillRectangle(brush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
                }

                GridSelection.EnumValueInfo patternStyle = (GridSelection.EnumValueInfo)(control.Items[index]);
                using (HatchBrush hBrush = new HatchBrush((System.Drawing.Drawing2D.HatchStyle)patternStyle.Value, foreColor, backColor))
                {
                    Rectangle bounds1 = bounds;
                    // The swatch is a square with the row's height, shrunk one pixel per side; the
                    // name starts 2 pixels past that square.
                    bounds1.Width = bounds1.Height;
                    bounds1.Inflate(-1, -1);
                    g.FillRectangle(hBrush, bounds1);
                }
                g.DrawString(patternStyle.Name,
                    SystemInformation.MenuFont, SystemBrushes.ControlText, new Point(bounds.Left + bounds.Height + 2, bounds.Top));
            }
        }

        void Dpi.IDrawableItem.Picked()
        {
            if (control != null)
            {
                // Reads the list's current selection; with no selection the lookup below returns
                // Cross.
                HatchStyle = hatchStyle(control.SelectedIndex);
            }
        }

        /////////////////////////////////////////////////////////////////////////////  
        //// Private methods
        /////////////////////////////////////////////////////////////////////////////
        private GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle hatchStyle(int index)
        {
            // A missing list or a negative index falls back to Cross.
            if ((control == null) ||
                (index < 0) || (index > control.Items.Count))
            {
                return GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Cross;
            }

            return (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle)((GridSelection.EnumValueInfo)control.Items[index]).Value;
        }
    }
}
