/*
 * A toolbar combo box listing the installed font family names, with its drop-down widened to fit
 * the longest name. FontName reads and sets the selection, and falls back to the first family's
 * name when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal class FontNameToolBtn :
		System.Windows.Forms.ToolStripComboBox
	{

		private const float extraWidth = 0.175f;

		/// <summary>
		/// The fallback name is the first entry of FontFamily.Families.
		/// </summary>
		private string defaultName = FontFamily.Families.First().Name;

		public FontNameToolBtn()
		{
			this.AutoSize = true;
			if (!(this.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime))
			{
				var names = FontFamily.Families.Select(f => f.Name);
				ComboBox.Items.AddRange(names.ToArray());

				// The width is the widest measured name plus extraWidth times DpiX, rounded up.
				// For example, a DpiX of 96 adds 16.8 px.
				ComboBox.DropDownWidth =
					(int)Math.Ceiling(names.Max(s => TextRenderer.MeasureText(s ?? string.Empty, this.Font).Width + extraWidth * DpiHelper.DpiX));
			}
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public string FontName
		{
			get
			{
				if (this.SelectedItem == null)
				{
					return defaultName;
				}
				return this.SelectedItem.ToString();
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
