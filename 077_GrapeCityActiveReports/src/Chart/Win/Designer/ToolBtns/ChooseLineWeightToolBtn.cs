/*
 * Provides a toolbar combo box for choosing a line weight from 1 to MAX_WEIGHT pixels. Each entry
 * is drawn as a line that many pixels thick, in the current GdiDashStyle, followed by an "n px"
 * label. List index i stands for weight i + 1 throughout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal sealed class ChooseLineWeightToolBtn : ToolStripComboBox
	{
		public const int MAX_WEIGHT = 7;

		DashStyle gdiDashStyle;
		int weight = 1;	// Not actually used for rendering; property value caching.

		public ChooseLineWeightToolBtn ()
		{
			this.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;

			if (!DesignMode && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				// Seven items, 1 through 7, matching MAX_WEIGHT, so index + 1 equals the item's
				// value.
				this.ComboBox.Items.AddRange (new System.Object[] { 1, 2, 3, 4, 5, 6, 7 });
				SelectedIndex = 0;
			}

			this.ComboBox.DrawItem += this.ComboBox_DrawItem;
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		void ComboBox_DrawItem (object sender, DrawItemEventArgs e)
		{
			// These local variables reduce the number of method/property-invokations
			// required below...
			Rectangle bounds = e.Bounds;
			System.Drawing.Graphics g = e.Graphics;

			e.DrawBackground();

			if (e.Index >= 0)
			{
				// calc size of weights.
				SizeF szWeights = g.MeasureString ((MAX_WEIGHT).ToString() + " px  -",
					SystemInformation.MenuFont);

				int nWeightWidth = (int)szWeights.Width;
				// Despite the name, this is half the row height; it centres the line vertically
				// and insets its left end.
				int quarter = bounds.Height / 2;
				// Pen width comes from the index: row 2 draws a 3-pixel line labelled "3 px".
				using (Pen pen = new Pen (SystemBrushes.ControlText, e.Index + 1))
				{
					pen.DashStyle = GdiDashStyle;
					g.DrawLine (pen,
						bounds.Left + quarter,
						bounds.Top + quarter,
						bounds.Right - quarter - nWeightWidth,
						bounds.Top + quarter);
				}
				g.DrawString ((e.Index + 1).ToString() + " px",
					SystemInformation.MenuFont,
					SystemBrushes.ControlText,
					new Point (bounds.Right - nWeightWidth + 4, bounds.Top));
				e.DrawFocusRectangle();
			}
			else // We are drawing the cue portion of the combo box...
			{
				string text = string.Format (strings.DropDownListNoneListItem);
				g.DrawString (text,
					SystemInformation.MenuFont,
					SystemBrushes.ControlText,
					new Point (bounds.Left + 2, bounds.Top));
			}
		}

		public DashStyle GdiDashStyle { get { return gdiDashStyle; } set { gdiDashStyle = value; } }

		/// <summary>
		/// The getter parses the selected item, or returns the cached weight when nothing is
		/// selected. The setter selects index value - 1, so Weight = 3 selects index 2.
		/// </summary>
		public int Weight { get { return SelectedItem == null ? weight : int.Parse (SelectedItem.ToString()); } set { this.SelectedIndex = value - 1; weight = value; } }

		protected override void OnDropDownClosed (EventArgs e)
				{
						// Hands focus back to the parent tool strip once the list closes.
						this.Parent.Focus();
				}
	}
}
