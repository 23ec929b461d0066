/*
 * A fixed-size toolbar combo box of preset font sizes from 6 to 72. FontSize converts between the
 * selected string item and an int, and gives 8 when nothing is selected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal class FontSizeToolBtn :
		ToolStripComboBox
	{
		private int defaultSize = 8;

		public FontSizeToolBtn()
		{
			this.AutoSize = false;
			this.Size = new Size(40, 20);
			//  Chart Designer/Preview > On run time, there is no dropdown after ActiveReport is run
			if (!(this.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime))
			{
				string[] sizes =
				{
					"6", "7", "8", "9", "10", "11",
					"12", "14", "16", "18", "20", "24",
					"28", "36", "48", "72"
				};
				// The items are strings, so the FontSize setter converts its value to a string to
				// match them.
				ComboBox.Items.AddRange(sizes);
			}
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public int FontSize
		{
			get
			{
				if (this.SelectedItem == null)
				{
					return defaultSize;
				}
				// The getter parses the selected string back to an int, so "14" gives 14.
				return int.Parse(this.SelectedItem.ToString());
			}
			set
			{
				this.SelectedItem = value.ToString();
			}
		}

		protected override void OnDropDownClosed(EventArgs e)
		{
			this.Parent.Focus();
		}
	}
}
