/*
 * Offers line weights 1 to 7 pixels in an owner-drawn combo box. Each row draws a sample line of
 * that width in the current dash style, followed by a "N px" label. Weight reads the selected
 * number, and setting it selects the matching row.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    internal sealed class ChooseLineWeightToolBtn : ToolStripComboBox
    {
        /// <summary>
        /// Upper bound for weights; the list holds 1 through this value, and ChooseLineStyleToolBtn
        /// clamps its LineWeight to it.
        /// </summary>
        public const int MAX_WEIGHT = 7;

        private DashStyle gdiDashStyle;
        private int weight = 1; //the Default Value is 1pix

        public ChooseLineWeightToolBtn()
            :base()
        {
            ComboBox.DrawMode = DrawMode.OwnerDrawFixed;


            // Items are filled and the first one selected only at run time, not when hosted in a
            // designer.
            if (!DesignMode && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                ComboBox.Items.AddRange(new Object[] {
                                                         1,
                                                         2,
                                                         3,
                                                         4,
                                                         5,
                                                         6,
                                                         7});
                SelectedIndex = 0;
            }

            // Hooked after the items are added; DrawMode was set to OwnerDrawFixed above so this
            // handler paints every row.
            ComboBox.DrawItem += new DrawItemEventHandler(ComboBox_DrawItem);

            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Draw an entry for a drop down item.
        /// Implements the System.Windows.Forms.DrawItemEventHandler delegate
        /// </summary>
        /// <param name="e">The event arguments</param>
        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            Rectangle r = e.Bounds;
            System.Drawing.Graphics g = e.Graphics;

            e.DrawBackground();

            if (e.Index >= 0)
            {
                // Measures the widest label, using MAX_WEIGHT, so every row reserves the same
                // space on the right and the lines end at a common x.
                SizeF lenSize = g.MeasureString(MAX_WEIGHT.ToString() + " px  -",
                   SystemInformation.MenuFont);  // longest string to display
                int len = (int)lenSize.Width;    // number of pixel to reserve at end of line
                int y0 = r.Height / 2;
                // Row index i holds weight i+1, so the pen width equals the item's value; row 2
                // draws a 3 px line.
                using (Pen pen = new Pen(SystemBrushes.ControlText, e.Index + 1))
                {
                    pen.DashStyle = GdiDashStyle;
                    g.DrawLine(pen, r.Left + y0, r.Top + y0, r.Right - y0 - len, r.Top + y0);
                }
                g.DrawString((e.Index + 1).ToString() + " px", SystemInformation.MenuFont, SystemBrushes.ControlText, new Point(r.Right - len + 4, r.Top));
                e.DrawFocusRectangle();
            } 
            else
            {
                // Index -1 (no item) shows the default-value text and draws no focus rectangle.
                string text = string.Format(ResourceStrings.LineStyleDefValue);
                g.DrawString(text, SystemInformation.MenuFont, SystemBrushes.ControlText, new Point(r.Left + 2, r.Top));
            }
        }

        public DashStyle GdiDashStyle
        {
            get { return gdiDashStyle; }
            set { gdiDashStyle = value; }
        }

        public int Weight
        {
            get
            {
                if (SelectedItem == null)
                {
                    return weight;
                }
                else
                {
                    // Items are stored as ints, so parsing their text gives back the weight.
                    return int.Parse(SelectedItem.ToString());
                }
            }
            set
            {
                // Depends on the list holding 1 to MAX_WEIGHT in order, so weight 3 selects index
                // 2.
                SelectedIndex = value - 1;
                weight = value;
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            ((Control)Parent).Focus();
        }
    
        }
}
