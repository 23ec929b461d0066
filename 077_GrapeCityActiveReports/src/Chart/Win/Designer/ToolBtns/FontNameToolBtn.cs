/*
 * Provides a toolbar combo box listing the names of the installed font families. At run time it
 * fills the list and widens the drop-down to fit the longest name plus a margin. FontName returns
 * the first family's name when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal class FontNameToolBtn : ToolStripComboBox
	{
		const float extraWidth = 0.175f;	// in inches

		string defaultName = FontFamily.Families.First().Name;

		#region Public Surface

		public FontNameToolBtn ()
		{
			this.AutoSize = true;

			if (!DesignMode && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				Func<FontFamily,string> fSel = (f) => f.Name;
				var fi = FontFamily.Families.Select (fSel);
				ComboBox.Items.AddRange (fi.ToArray ());

				// The drop-down width is the widest name in the combo's font plus 0.175 inch
				// converted to pixels through DpiX, rounded up; at 96 DPI the margin is 16.8
				// pixels.
				int w = (int)Math.Ceiling (fi.Max ((s) => TextRenderer.MeasureText (s ?? string.Empty, Font).Width + extraWidth * GrapeCity.ActiveReports.Chart.Win.Dpi.DpiHelper.DpiX));
				ComboBox.DropDownWidth = w;
			}

			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		#region Methods

		protected override void OnDropDownClosed (EventArgs e)
		{
			// Hands focus back to the parent tool strip once the list closes.
			this.Parent.Focus();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Selection is matched by name string. Reading with nothing selected gives the default
		/// family name.
		/// </summary>
		public string FontName { get { return SelectedItem == null ? this.defaultName : SelectedItem.ToString(); } set { this.SelectedItem = value.ToString(); } }

		#endregion

		#endregion

	}
}
