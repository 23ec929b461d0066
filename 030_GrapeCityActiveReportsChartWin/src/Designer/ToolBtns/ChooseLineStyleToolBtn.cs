/*
 * Offers line styles in a toolbar combo box whose drop-down can draw each style as a dashed sample
 * at the current line weight. LineStyle follows the selected item and falls back to the last value
 * assigned. GdiDashStyle converts that assigned value through a static style-to-DashStyle table.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{


    internal class ChooseLineStyleToolBtn : ToolStripComboBox
    {
        /// <summary>
        /// Static lookup from LineStyle to GDI+ DashStyle, shared by all instances and used for
        /// drawing and for GdiDashStyle.
        /// </summary>
        private static Hashtable styleToDashStyleMap;
        const int LINE_WEIGHT = 2;

        private LineStyle lineStyle;
        private int lineWeight;

        #region Handlers
        /// <summary>
        /// Draw an entry for a drop down item.
        /// Implements the System.Windows.Forms.DrawItemEventHandler delegate
        /// </summary>
        /// <param name="e">The event arguments</param>
        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            Rectangle r = e.Bounds;
            System.Drawing.Graphics g = e.Graphics;

            if (e.Index != -1)// Can't use an assert here it's mouse over not selecting
            {
                e.DrawBackground();
                // Row 0 shows the default-value text instead of a line; every later row draws its
                // style as a line.
                if (e.Index > 0)
                {
                    // Half the row height is both the vertical centre and the horizontal inset; a
                    // 20 px row draws from Left+10 to Right-10 at Top+10.
                    int y0 = r.Height / 2;
                    using (Pen pen = new Pen(SystemBrushes.ControlText, lineWeight))
                    {
                        pen.DashStyle = (DashStyle)styleToDashStyleMap[lineStyleFromIndex(e.Index)];
                        g.DrawLine(pen, r.Left + y0, r.Top + y0, r.Right - y0, r.Top + y0);
                    }
                }
                else
                {
                    string text = string.Format(ResourceStrings.LineStyleDefValue);
                    g.DrawString(text, SystemInformation.MenuFont, SystemBrushes.ControlText, new Point(r.Left + 2, r.Top));
                }
                e.DrawFocusRectangle();
            }
        }
        #endregion

        #region Properties
        public LineStyle LineStyle
        {
            get
            {
                // With no selection the getter returns the last value passed to the setter.
                if (SelectedItem == null)
                {
                    return lineStyle;
                }
                return (LineStyle)SelectedItem;
            }
            set
            {
                SelectedItem = value;
                lineStyle = value;
            }
        }

        public int LineWeight
        {
            // Clamped to between 1 and ChooseLineWeightToolBtn.MAX_WEIGHT; 0 becomes 1 and 10
            // becomes 7.
            set { lineWeight = Math.Min(ChooseLineWeightToolBtn.MAX_WEIGHT, Math.Max(1, value)); }
        }

        public DashStyle GdiDashStyle
        {
            // Uses the field set by the LineStyle setter, not the current selection.
            get { return (DashStyle)styleToDashStyleMap[lineStyle]; }
        }
        #endregion

        /// <summary>
        /// Returns focus to the parent control when the list closes.
        /// </summary>
        protected override void OnDropDownClosed(EventArgs e)
        {
            ((Control)Parent).Focus();
        }

        private LineStyle lineStyleFromIndex(int index)
        {
            // Index 0 and negatives map to LineStyle.Empty, since row 0 is the default-value
            // entry.
            if (ComboBox == null || index <= 0 || index > ComboBox.Items.Count)
                return LineStyle.Empty;
            return (LineStyle)ComboBox.Items[index];
        }
    }
}
