/*
 * Provides a drop-down tool button for choosing a shadow weight from 0 to MAX_WEIGHT pixels. A
 * hidden, owner-drawn list holds the texts "0" to "7", so each index equals its weight. DrawItem
 * paints index 0 as localized "none" text and every other index as a sample rectangle with a
 * shadow that many pixels wide, plus a label. Picked stores the chosen index in ShadowWeight,
 * which IButtonPainter.Draw uses for the button face. Sample colors and line weight come in
 * through write-only properties; sampleBackColor has no setter and stays white.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	using Internal2;

	internal class ChooseShadowWeightToolBtn : ToolStripDropDown, Dpi.IDrawableItem, IButtonPainter
	{
		DropDownListBox control;

		public const int RECT_SIZE = 14;
		public const int MAX_WEIGHT = 7;

		// These are actually values associated w/ the "parent" control's state, but they need to be distributed this way
		// because the state that blocks the BG-color rendering details is associated with the component that only gets
		// activated when the button is clicked, however, we need the color info to render in both instances, so the
		// inbound and uncommitted information is registered here...
		public int ShadowWeight;	// This should get set externally.
		int sampleLineWeight = 1;					// These should get set externally.
		Color sampleRectColor = Color.Black;
		Color sampleShadowColor = Color.DarkGray;
		Color sampleBackColor = Color.White;

		#region Public Surface

		public ChooseShadowWeightToolBtn ()
		{
			this.control = new DropDownListBox (this);
			this.control.Visible = false;
			this.control.IntegralHeight = false;
			this.control.DrawMode = DrawMode.OwnerDrawFixed;
			this.control.ItemHeight = System.Windows.Forms.SystemInformation.MenuFont.Height + 2;
			int cw = Dpi.DpiHelper.ScaleXFromBase (130);

			this.control.Items.Clear();
			// Eight entries, 0 to MAX_WEIGHT inclusive, so an entry's index equals its weight.
			for (int i = 0; i <= MAX_WEIGHT; ++i)
				this.control.Items.Add (i.ToString());

			// The host is tall enough for all eight rows plus 4 pixels, so the list never scrolls.
			this.Items.Add (
				new ToolStripControlHost (this.control) { AutoSize = false, Size = new Size (cw, control.Items.Count * control.ItemHeight + 4) }
				);
		}

		#region Properties

		public int SampleLineWeight { set { sampleLineWeight = value; } }

		public Color SampleShadowColor { set { sampleShadowColor = value; } }

		public Color SampleRectColor { set { sampleRectColor = value; } }

		internal DropDownListBox Control { get { return control; } }

		#endregion

		#endregion

		#region IButtonPainter Members

		void IButtonPainter.Draw (System.Drawing.Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			// The rightmost 12 pixels of the button are excluded from the sample.
			bounds = new Rectangle (bounds.X, bounds.Y, bounds.Width - 12, bounds.Height);

			// Hide default appearance from mouse-down interaction until drop-down is open.
			if (this.ShadowWeight >= 0)
			{
				int weight = this.ShadowWeight;

				// The rectangle is made shorter by the shadow weight and narrower by 11 pixels,
				// leaving room for the shadow below and to the right.
				Rectangle rect = new Rectangle (bounds.Left + 2, bounds.Top + 2, bounds.Width - 7 - 4, bounds.Height - weight - 4);

				using (Pen pen = new Pen (sampleRectColor))
				{
					// The white background is filled only while the button is hot.
					if (hot)
						using (Brush brush = new SolidBrush (sampleBackColor))
							g.FillRectangle (brush, rect);
					g.DrawRectangle (pen, rect);
				}
				if (weight > 0)
					using (Pen pen = new Pen (sampleShadowColor, weight))
					{
						// The shadow is two lines as thick as the weight, placed weight/2 + 1 past
						// the bottom and right edges so they sit just outside the outline. With
						// weight 4, the bottom line runs at rect.Bottom + 3 from Left + 4 to Right
						// + 4.
						g.DrawLine (pen, rect.Left + weight, rect.Bottom + weight / 2 + 1, rect.Right + weight, rect.Bottom + weight / 2 + 1);
						g.DrawLine (pen, rect.Right + weight / 2 + 1, rect.Top + weight, rect.Right + weight / 2 + 1, rect.Bottom + weight + (weight > 1 ? 1 : 0));
					}
				// The disabled hatch lies inside this branch, so a negative ShadowWeight draws no
				// hatch either.
				if (!enabled) GraphicsHelper.FillHatchBackground (g, bounds);
			}
		}

		#endregion

		#region IDrawableItem Members

		void Dpi.IDrawableItem.DrawItem (System.Drawing.Graphics g, System.Drawing.Rectangle bounds, int index, bool selected)
		{
			if (index == -1) return;
			if (control == null) return;

			using (Brush brush = new SolidBrush (selected ? SystemColors.Highlight : control.BackColor))
				g.FillRectangle (brush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);

			if (index > 0) // 0-index == "Default" option
			{
				// calc size of style sample
				SizeF szWeights = g.MeasureString ((MAX_WEIGHT).ToString() + " px  -", SystemInformation.MenuFont);
				int nWeightWidth = (int)szWeights.Width;
				// The row index is the shadow weight, because item i holds the text of i.
				int weight = index;

				// The sample height shrinks with the outline width: sampleLineWeight 3 gives 14 -
				// 1 = 13 pixels.
				Rectangle rect = new Rectangle (bounds.Left + 4, bounds.Top + 2,
						bounds.Width - 7 - nWeightWidth - 4, RECT_SIZE - sampleLineWeight / 2);
				using (Pen pen = new Pen (sampleRectColor, sampleLineWeight))
				{
					g.FillRectangle (new SolidBrush (sampleBackColor), rect);
					g.DrawRectangle (pen, rect);
				}
				using (Pen pen = new Pen (sampleShadowColor, weight))
				{
					g.DrawLine (pen, rect.Left + weight, rect.Bottom + weight / 2 + (sampleLineWeight + 1) / 2,
							rect.Right + weight + (sampleLineWeight - 1) / 2, rect.Bottom + weight / 2 + (sampleLineWeight + 1) / 2);
					g.DrawLine (pen, rect.Right + weight / 2 + (1 + sampleLineWeight) / 2, rect.Top + weight,
							rect.Right + weight / 2 + (1 + sampleLineWeight) / 2,
							rect.Bottom + weight + (sampleLineWeight + 1) / 2 + (weight > 1 ? 0 : -1));
				}

				// The label moves down by the outline weight so it stays level with the taller
				// sample.
				g.DrawString (weight.ToString() + " px",
					SystemInformation.MenuFont,
					SystemBrushes.ControlText,
					new Point (bounds.Right - nWeightWidth + 4, bounds.Top + sampleLineWeight));
			}
			else
			{
				// default:
				string text = string.Format (strings.DropDownListNoneListItem);
				g.DrawString (text,
					SystemInformation.MenuFont,
					SystemBrushes.ControlText,
					new Point (bounds.Left + 2, bounds.Top));
			}
		}

		void Dpi.IDrawableItem.Picked ()
		{
			// With no selection, SelectedIndex is -1; clamping turns that into weight 0.
			if (this.control != null)
				this.ShadowWeight = Math.Max (0, this.control.SelectedIndex);
		}

		#endregion
	}
}
