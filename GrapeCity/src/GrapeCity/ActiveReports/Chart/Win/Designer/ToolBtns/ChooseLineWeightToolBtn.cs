/*
 * A toolbar combo box listing line weights 1 to 7. Each row is owner-drawn as a sample line whose
 * pen width equals its weight, with a text label to its right. The sample lines use the dash style
 * set through GdiDashStyle, so the preview follows whatever style the caller assigns. Weight maps
 * between a weight and its item index.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal sealed class ChooseLineWeightToolBtn : ToolStripComboBox
	{
		public ChooseLineWeightToolBtn()
		{
			ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
			if (!(this.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime))
			{
				// Item i holds weight i+1, which the drawing code and the Weight setter both rely
				// on.
				ComboBox.Items.AddRange(new object[] { 1, 2, 3, 4, 5, 6, MAX_WEIGHT });
				this.SelectedIndex = 0;
			}
			ComboBox.DrawItem += new DrawItemEventHandler(this.ComboBox_DrawItem);
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public const int MAX_WEIGHT = 7;
		private System.Drawing.Drawing2D.DashStyle gdiDashStyle;

		private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			Rectangle area = e.Bounds;


			System.Drawing.Graphics graphics = e.Graphics;

			e.DrawBackground();
			if (e.Index < 0)
			{
				string s = string.Format(Globalization.strings.bmqd);
				graphics.DrawString(s, SystemInformation.MenuFont, SystemBrushes.ControlText,
					new Point(area.Left + 2, area.Top));
			}
			else
			{
				// The label for the largest weight is measured to reserve a fixed right-hand
				// column, so every row's line ends at the same x.
				SizeF sizeMax = graphics.MeasureString(MAX_WEIGHT.ToString() + Globalization.strings.bmqe, SystemInformation.MenuFont);
				int widthMax = (int)sizeMax.Width;

				int half = area.Height / 2;

				// The pen width is index+1, so index 2 draws a 3 px line.
				using (Pen pen = new Pen(SystemBrushes.ControlText, e.Index + 1))
				{
					pen.DashStyle = GdiDashStyle;
					graphics.DrawLine(pen, area.Left + half, area.Top + half, area.Right - half - widthMax, area.Top + half);
				}

				graphics.DrawString((e.Index + 1).ToString() + Globalization.strings.bmqf, SystemInformation.MenuFont, SystemBrushes.ControlText,
					new Point(area.Right - widthMax + 4, area.Top));
				e.DrawFocusRectangle();
			}
		}

		


		public System.Drawing.Drawing2D.DashStyle GdiDashStyle
		{
			get => gdiDashStyle;
			set => gdiDashStyle = value;
		}

		int weight = 1;
		/// <summary>
		/// The setter selects index value-1, so Weight = 3 selects item "3". The getter parses the
		/// selected item, or returns the stored weight when nothing is selected.
		/// </summary>
		public int Weight
		{
			get
			{
				if (this.SelectedItem == null)
				{
					return weight;
				}
				return int.Parse(this.SelectedItem.ToString());
			}
			set
			{
				this.SelectedIndex = value - 1;
				this.weight = value;
			}
		}

		protected override void OnDropDownClosed(System.EventArgs e)
		{
			this.Parent.Focus();
		}
	}
}
