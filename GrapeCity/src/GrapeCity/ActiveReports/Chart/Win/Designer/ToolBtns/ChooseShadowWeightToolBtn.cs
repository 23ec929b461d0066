/*
 * A toolbar drop-down for choosing a shadow weight from 0 to MAX_WEIGHT. Its hosted
 * DropDownListBox is created with this instance and paints its rows through
 * IDrawableItem.DrawItem. Row 0 is a text label, and the other rows show a sample rectangle with a
 * shadow of that width. IDrawableItem.Picked copies the list's selected index into ShadowWeight.
 * IPainter.Draw then paints a smaller preview on the button using that weight and the sample
 * colors set by the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal class ChooseShadowWeightToolBtn : ToolStripDropDown, IDrawableItem, IPainter
	{
		/// <summary>
		/// DrawItem and Picked read this list's BackColor and SelectedIndex.
		/// </summary>
		private DropDownListBox control;
		public const int RECT_SIZE = 14;
		public const int MAX_WEIGHT = 7;
		public int ShadowWeight;
		private int sampleLineWeight = 1;
		private Color sampleRectColor = Color.Black,
		  sampleShadowColor = Color.DarkGray,
		  sampleBackColor = Color.White;

		public ChooseShadowWeightToolBtn()
		{
			control = new DropDownListBox(this);
			control.Visible = false;
			control.IntegralHeight = false;
			control.DrawMode = DrawMode.OwnerDrawFixed;
			control.ItemHeight = SystemInformation.MenuFont.Height + 2;

			int width = DpiHelper.ScaleXFromBase(130);

			control.Items.Clear();
			// This creates eight items, "0" to "7", so a row's index equals its shadow weight.
			for (int i = 0; i <= MAX_WEIGHT; i++)
			{
				control.Items.Add(i.ToString());
			}

			// The host is tall enough for all eight rows plus 4 px, so the list does not need to
			// scroll.
			this.Items.Add(new ToolStripControlHost(this.control)
			{
				AutoSize = false,
				Size = new Size(width, control.Items.Count * control.ItemHeight + 4)
			});
		}

		public int SampleLineWeight
		{
			set
			{
				this.sampleLineWeight = value;
			}
		}

		public Color SampleShadowColor
		{
			set
			{
				this.sampleShadowColor = value;
			}
		}

		public Color SampleRectColor
		{
			set
			{
				this.sampleRectColor = value;
			}
		}

		internal DropDownListBox Control
		{
			get
			{
				return control;
			}
		}

		#region IPainter Members

		void IPainter.Draw(System.Drawing.Graphics g,
		  Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			// The 12 px taken off the right is kept free of the preview.
			int x = bounds.X,
			  y = bounds.Y,
			  width = bounds.Width - 12,
			  height = bounds.Height;

			bounds = new Rectangle(x, y, width, height);

			// A negative ShadowWeight leaves the button blank and skips the disabled hatch as
			// well.
			if (ShadowWeight < 0)
			{
				return;
			}

			int shadowWeight = ShadowWeight;

			// The rectangle is shortened by the shadow weight so the shadow fits below it. For
			// example, with 40x22 bounds and weight 3 it is 17x15 at (2,2).
			Rectangle rect = new Rectangle(bounds.Left + 2, bounds.Top + 2,
			  bounds.Width - 7 - 4, bounds.Height - shadowWeight - 4);

			using (Pen pen = new Pen(this.sampleRectColor, 1f))
			{
				if (hot)
				{
					using (Brush brush = new SolidBrush(this.sampleBackColor))
					{
						g.FillRectangle(brush, rect);
					}
				}
				g.DrawRectangle(pen, rect);
			}

			// The pen of width w is centred on each line, so an offset of w/2+1 places the bottom
			// and right shadow bars just outside the rectangle's border.
			if (shadowWeight > 0)
			{
				using (Pen pen = new Pen(this.sampleShadowColor, shadowWeight))
				{
					g.DrawLine(pen, rect.Left + shadowWeight, rect.Bottom + (shadowWeight / 2) + 1,
					  rect.Right + shadowWeight, rect.Bottom + (shadowWeight / 2) + 1);
					g.DrawLine(pen, rect.Right + (shadowWeight / 2) + 1, rect.Top + shadowWeight,
					  rect.Right + (shadowWeight / 2) + 1, rect.Bottom + shadowWeight + (shadowWeight > 1 ? 1 : 0));
				}
			}

			if (!enabled)
			{
				// disabled state: lighten everything
				HatchPainter.FillHatchBackground(g, bounds);
			}
		}

		#endregion

		#region IDrawableItem Members

		/// <summary>
		/// The background is the list's BackColor, or the highlight color when the row is selected.
		/// Row 0 shows a label, and any other row n shows a sample with an n px shadow.
		/// </summary>
		void IDrawableItem.DrawItem(System.Drawing.Graphics g, Rectangle bounds,
		  int index, bool selected)
		{
			if (index == -1)
			{
				return;
			}
			if (control == null)
			{
				return;
			}
			Color bgColor = control.BackColor;
			if (selected)
			{
				bgColor = SystemColors.Highlight;
			}
			using (Brush bgBrush = new SolidBrush(bgColor))
			{
				g.FillRectangle(bgBrush, bounds.Left, bounds.Top,
				  bounds.Width, bounds.Height);
			}

			if (index <= 0)
			{
				string label = string.Format(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmqd);
				g.DrawString(label, SystemInformation.MenuFont, SystemBrushes.ControlText,
				  new Point(bounds.Left + 2, bounds.Top));
			}
			else  // index > 0
			{
				// The widest label is measured to reserve a right-hand text column that the sample
				// rectangle stops short of.
				SizeF sizeMax = g.MeasureString(MAX_WEIGHT.ToString() + Globalization.strings.bmqg, SystemInformation.MenuFont);
				int widthMax = (int)sizeMax.Width;

				int n = index;

				// The sample height shrinks by half the border width. For example,
				// sampleLineWeight 3 gives 14-1 = 13 px.
				Rectangle sampleRect = new Rectangle(bounds.Left + 4, bounds.Top + 2,
				  bounds.Width - 7 - widthMax - 4, RECT_SIZE - sampleLineWeight / 2);
				using (Pen pen = new Pen(this.sampleRectColor, (float)sampleLineWeight))
				{
					g.FillRectangle(new SolidBrush(sampleBackColor), sampleRect);
					g.DrawRectangle(pen, sampleRect);
				}

				using (Pen pen = new Pen(this.sampleShadowColor, n))
				{
					// The (sampleLineWeight+1)/2 terms push the shadow past the outer half of the
					// thicker border, so the shadow does not overlap it.
					g.DrawLine(pen, sampleRect.Left + n,
					  sampleRect.Bottom + (n / 2) + (sampleLineWeight + 1) / 2,
					  sampleRect.Right + n + (sampleLineWeight - 1) / 2,
					  sampleRect.Bottom + (n / 2) + (sampleLineWeight + 1) / 2);
					g.DrawLine(pen, sampleRect.Right + n / 2 + (1 + sampleLineWeight) / 2, sampleRect.Top + n,
					  sampleRect.Right + n / 2 + (1 + sampleLineWeight) / 2,
					  sampleRect.Bottom + n + (sampleLineWeight + 1) / 2 + (n > 1 ? 0 : -1));
				}

				g.DrawString(n.ToString() + Globalization.strings.bmqf, SystemInformation.MenuFont, SystemBrushes.ControlText,
				  new Point(bounds.Right - widthMax + 4, bounds.Top + sampleLineWeight));
			}
		}

		void IDrawableItem.Picked()
		{
			if (control != null)
			{
				// A SelectedIndex of -1 (no selection) is stored as 0.
				this.ShadowWeight = Math.Max(0, control.SelectedIndex);
			}
		}

		#endregion
	}
}
