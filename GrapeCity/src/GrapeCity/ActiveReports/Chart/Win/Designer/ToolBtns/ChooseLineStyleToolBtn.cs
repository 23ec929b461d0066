/*
 * A toolbar combo box for picking a chart LineStyle. Each item is owner-drawn as a sample line in
 * the mapped GDI+ DashStyle, at the width set through LineWeight. Item 0 (None) is drawn as a text
 * label instead. The style map and the item list are only filled outside design time. LineStyle
 * and GdiDashStyle read the selection and a stored fallback value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal class ChooseLineStyleToolBtn :
	  ToolStripComboBox
	{
		/// <summary>
		/// The map is static, so all instances share it, and each runtime construction replaces it
		/// with an equal table. None maps to Solid only so that the lookup always yields a value.
		/// </summary>
		private static Hashtable styleToDashStyleMap;
		private const int LINE_WEIGHT = 2;

		public ChooseLineStyleToolBtn()
		{
			ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
			if (!(this.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime))
			{
				styleToDashStyleMap = new Hashtable();
				styleToDashStyleMap[LineStyle.None] = DashStyle.Solid;
				styleToDashStyleMap[LineStyle.Solid] = DashStyle.Solid;
				styleToDashStyleMap[LineStyle.Dot] = DashStyle.Dot;
				styleToDashStyleMap[LineStyle.Dash] = DashStyle.Dash;
				styleToDashStyleMap[LineStyle.DashDot] = DashStyle.DashDot;
				styleToDashStyleMap[LineStyle.DashDotDot] = DashStyle.DashDotDot;
				// The list order differs from the map's insertion order. The drawing code finds
				// styles by item index, so index 0 must stay None.
				ComboBox.DataSource = new LineStyle[]
			{
				LineStyle.None,
				LineStyle.Solid,
				LineStyle.Dash,
				LineStyle.DashDot,
				LineStyle.DashDotDot,
				LineStyle.Dot
			};
			}
			ComboBox.DrawItem += new DrawItemEventHandler(this.ComboBox_DrawItem);
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			var area = e.Bounds;


			System.Drawing.Graphics graphics = e.Graphics;

			// An index of -1 means there is no item to paint, so even the background is skipped.
			if (-1 == e.Index)
			{
				return;
			}

			e.DrawBackground();
			if (e.Index <= 0)
			{
				String str = string.Format(Globalization.strings.bmqd);
				graphics.DrawString(str, SystemInformation.MenuFont, SystemBrushes.ControlText,
				  new Point(area.Left + 2, area.Top));
			}
			else
			{
				// The sample line is centred vertically and inset by half the row height at both
				// ends. For example, a 16 px row draws from Left+8 to Right-8 at Top+8.
				int half = area.Height / 2;
				using (Pen pen = new Pen(SystemBrushes.ControlText, lineWeight))
				{
					pen.DashStyle = (System.Drawing.Drawing2D.DashStyle)styleToDashStyleMap[lineStyleFromIndex(e.Index)];
					graphics.DrawLine(pen, area.Left + half, area.Top + half,
					  area.Right - half, area.Top + half);
				}
			}
			e.DrawFocusRectangle();
		}


		LineStyle lineStyle;

		/// <summary>
		/// When nothing is selected, the getter returns the value last given to the setter, which
		/// starts as LineStyle.None.
		/// </summary>
		public LineStyle LineStyle
		{
			get
			{
				if (this.SelectedItem == null)
				{
					return lineStyle;
				}
				return (LineStyle)this.SelectedItem;
			}
			set
			{
				this.SelectedItem = value;
				lineStyle = value;
			}
		}

		private int lineWeight = LINE_WEIGHT;
		public int LineWeight
		{
			set
			{
				// The value is clamped to the range 1 to MAX_WEIGHT, so 0 becomes 1 and 9 becomes
				// 7.
				this.lineWeight = Math.Min(ChooseLineWeightToolBtn.MAX_WEIGHT, Math.Max(1, value));
			}
		}

		/// <summary>
		/// This reads the field set by the LineStyle setter, not the current combo selection.
		/// </summary>
		public System.Drawing.Drawing2D.DashStyle GdiDashStyle
		{
			get
			{
				return (System.Drawing.Drawing2D.DashStyle)styleToDashStyleMap[lineStyle];
			}
		}

		/// <summary>
		/// Focus goes back to the parent toolbar once the list closes.
		/// </summary>
		protected override void OnDropDownClosed(EventArgs e)
		{
			this.Parent.Focus();
		}

		private LineStyle lineStyleFromIndex(int index)
		{
			// Indexes of 0 or below give None, so the label row and invalid indexes never reach
			// the cast.
			if (null == ComboBox || index <= 0 || index > ComboBox.Items.Count)
				return LineStyle.None;

			return (LineStyle)ComboBox.Items[index];
		}
	}
}
