/*
 * Lists every installed font family in a drop-down-only combo box, widening the drop-down to fit
 * the longest name. FontName returns the selected name, or the first family's name when nothing is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    internal class FontNameToolBtn : ToolStripComboBox
    {
        private const float extraWidth = 0.175f;

        /// <summary>
        /// Fallback returned by FontName when nothing is selected.
        /// </summary>
        private string defaultName = FontFamily.Families.First().Name;

        public FontNameToolBtn()
            : base()
        {
            AutoSize = true;

            // Fonts are listed only at run time, not in designer mode.
            if (!DesignMode && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                IEnumerable<string> names = FontFamily.Families.Select(f => f.Name);
                ComboBox.Items.AddRange(names.ToArray<object>());
                // Drop-down width is the widest name in the control's Font plus 0.175 ×
                // DpiHelper.DpiX px, rounded up; at a DpiX of 96 that adds 16.8 px.
                ComboBox.DropDownWidth = (int)Math.Ceiling(names.Max(s => TextRenderer.MeasureText(s ?? string.Empty, Font).Width + extraWidth * DpiHelper.DpiX));
            }

            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public string FontName
        {
            get
            {
                if (SelectedItem == null)
                {
                    return defaultName;
                }
                return SelectedItem.ToString();
            }
            set
            {
                // Selection is by string match against the listed family names.
                SelectedItem = value.ToString();
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            ((Control)Parent).Focus();
        }
    }
}
