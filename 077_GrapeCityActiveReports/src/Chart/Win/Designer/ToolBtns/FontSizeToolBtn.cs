/*
 * Provides a fixed-size toolbar combo box offering 16 point sizes from 8 to 72, stored as strings.
 * FontSize parses the selected string and returns 8 when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal class FontSizeToolBtn : ToolStripComboBox
	{
		int defaultSize = 8; // points

		#region Public Surface

		public FontSizeToolBtn ()
		{
			this.AutoSize = false;
			// AutoSize is off, so the box keeps this 40x20 size whatever its contents.
			this.Size = new Size (40, 20);

			if (!DesignMode && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				string[] fontSizes = new string[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };
				ComboBox.Items.AddRange (fontSizes);
			}

			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		#region Methods

		protected override void OnDropDownClosed (EventArgs e)
		{
			this.Parent.Focus();
		}

		#endregion

		#region Properties

		public int FontSize
		{
			get { return SelectedItem == null ? this.defaultSize : int.Parse (SelectedItem.ToString()); }
			// Selects by the string form of the number, so only values present in the list, such
			// as 14, match an item.
			set { this.SelectedItem = value.ToString(); }
		}

		#endregion

		#endregion

	}
}
