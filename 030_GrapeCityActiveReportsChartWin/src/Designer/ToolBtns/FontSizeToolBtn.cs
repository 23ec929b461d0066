/*
 * Offers a fixed list of font sizes in a narrow drop-down-only combo box. The sizes are stored as
 * strings, so FontSize converts between int and the item text in both directions and returns 8
 * when nothing is selected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    internal class FontSizeToolBtn : ToolStripComboBox
    {
        /// <summary>
        /// Returned by FontSize while no item is selected.
        /// </summary>
        private int defaultSize = 8;

        public FontSizeToolBtn()
            : base()
        {
            AutoSize = false;
            // AutoSize is turned off first so this fixed 40 x 20 size holds.
            Size = new Size(40, 20);

            if (!DesignMode && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                // Sizes are strings so that value.ToString() in the setter matches an item; a size
                // such as 13 has no entry.
                ComboBox.Items.AddRange(new object[] {
                                                         "8",
                                                         "9",
                                                         "10",
                                                         "11",
                                                         "12",
                                                         "14",
                                                         "16",
                                                         "18",
                                                         "20",
                                                         "22",
                                                         "24",
                                                         "26",
                                                         "28",
                                                         "36",
                                                         "48",
                                                         "72"});
            }

            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public int FontSize
        {
            get
            {
                if (SelectedItem == null)
                {
                    return defaultSize;
                }
                // Parses the selected text back to an int, so "14" gives 14.
                return int.Parse(SelectedItem.ToString());
            }
            set
            {
                SelectedItem = value.ToString();
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            ((Control)Parent).Focus();
        }
    }
}
