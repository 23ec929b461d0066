/*
 * Provides a toolbar combo box for choosing a line style. Each entry is owner-drawn as a short
 * line in that dash style, except index 0 (None), which shows localized "none" text. A static
 * table translates LineStyle values into GDI+ DashStyle, both for drawing entries and for the
 * GdiDashStyle property. The table and the item list are filled only at run time, not inside the
 * designer.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	using System;
	using Graphics;

	internal class ChooseLineStyleToolBtn : ToolStripComboBox
	{
		/// <summary>
		/// This static table is shared by every instance and rebuilt by each constructor call at
		/// run time. LineStyle.None maps to a solid dash.
		/// </summary>
		private static Hashtable styleToDashStyleMap;

		private const int LINE_WEIGHT = 2; // pixels

		LineStyle lineStyle;
		int lineWeight = LINE_WEIGHT;

		#region Public Surface

		public ChooseLineStyleToolBtn ()
		{
			this.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;

			if (!DesignMode && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				styleToDashStyleMap = new Hashtable();

				styleToDashStyleMap[LineStyle.None] = DashStyle.Solid;
				styleToDashStyleMap[LineStyle.Solid] = DashStyle.Solid;
				styleToDashStyleMap[LineStyle.Dot] = DashStyle.Dot;
				styleToDashStyleMap[LineStyle.Dash] = DashStyle.Dash;
				styleToDashStyleMap[LineStyle.DashDot] = DashStyle.DashDot;
				styleToDashStyleMap[LineStyle.DashDotDot] = DashStyle.DashDotDot;

				// List order sets the index-to-style mapping read by lineStyleFromIndex. Index 0
				// must be None, because DrawItem renders that slot as text.
				this.ComboBox.DataSource = new LineStyle[]
				{
					LineStyle.None,
					LineStyle.Solid,
					LineStyle.Dash,
					LineStyle.DashDot,
					LineStyle.DashDotDot,
					LineStyle.Dot
				};
			}

			this.ComboBox.DrawItem += this.ComboBox_DrawItem;
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		private void ComboBox_DrawItem (object sender, DrawItemEventArgs e)
		{
			// These local variables reduce the number of method/property-invokations
			// required below...
			Rectangle bounds = e.Bounds;
			System.Drawing.Graphics g = e.Graphics;

			if (e.Index != -1)
			{
				e.DrawBackground();

				if (e.Index > 0) // 0-index == "Default" option
				{
					// The sample line is centred vertically and inset by half the row height at
					// both ends.
					int half = bounds.Height / 2;
					using (Pen pen = new Pen (SystemBrushes.ControlText, lineWeight))
					{
						pen.DashStyle = (DashStyle)styleToDashStyleMap[lineStyleFromIndex (e.Index)];

						g.DrawLine (pen,
							bounds.Left + half,
							bounds.Top + half,
							bounds.Right - half,
							bounds.Top + half);
					}
				}
				else
				{
					string text = string.Format (strings.DropDownListNoneListItem);
					g.DrawString (text,
						SystemInformation.MenuFont,
						SystemBrushes.ControlText,
						new Point (bounds.Left + 2, bounds.Top));
				}
				e.DrawFocusRectangle();
			}
		}

		/// <summary>
		/// With no selection, the getter returns the value last assigned through the setter. The
		/// setter updates both the combo selection and that cached value.
		/// </summary>
		public LineStyle LineStyle { get { return SelectedItem == null ? lineStyle : (LineStyle)SelectedItem; } set { SelectedItem = value; lineStyle = value; } }

		/// <summary>
		/// The weight is clamped to 1..ChooseLineWeightToolBtn.MAX_WEIGHT, so 0 becomes 1 and 10
		/// becomes 7. It sets the pen width used for the sample lines.
		/// </summary>
		public int LineWeight { set { lineWeight = Math.Min (ChooseLineWeightToolBtn.MAX_WEIGHT, Math.Max (1, value)); } }

		/// <summary>
		/// Reads the cached lineStyle, which only the LineStyle setter changes, not a selection
		/// made in the combo box.
		/// </summary>
		public DashStyle GdiDashStyle { get { return (DashStyle)styleToDashStyleMap[this.lineStyle]; } }

		#region Methods

		protected override void OnDropDownClosed (EventArgs e)
		{
			// Hands focus back to the parent tool strip once the list closes.
			this.Parent.Focus();
		}

		#endregion

		#endregion

		#region Implementation

		LineStyle lineStyleFromIndex (int index)
		{
			// Index 0 or less, or a missing ComboBox, maps to None. Any other index returns the
			// LineStyle stored at that position.
			return ComboBox == null || index <= 0 || index > ComboBox.Items.Count ? LineStyle.None : (LineStyle)ComboBox.Items[index];
		}

		#endregion

	}
}
