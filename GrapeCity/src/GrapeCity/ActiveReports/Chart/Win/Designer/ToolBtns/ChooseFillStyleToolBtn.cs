/*
 * Implements a drop-down tool button for choosing a chart fill style from every BackdropStyle
 * value. The constructor fills an owner-drawn list with one localized item per enum value, in
 * declaration order, so a list index maps directly to a style. Draw paints the current FillStyle's
 * name on the button face. DrawItem paints each list row as a swatch beside its name, and the
 * swatch is tinted by the sample colors. Picked copies the list's current selection into
 * FillStyle.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	/// <summary>
	/// Tool button for dropdown selection of fill style
	/// </summary>
	internal class ChooseFillStyleToolBtn : ToolStripDropDown, GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter, GrapeCity.ActiveReports.Chart.Win.Dpi.IDrawableItem
	{
		/// <summary>
		/// Hosted list whose items are LocalizableListItem objects wrapping each BackdropStyle;
		/// DrawItem and fillStyleFromIndex both read values back from these items by index.
		/// </summary>
		private DropDownListBox control;
		/// <summary>
		/// Current style, changed only by the FillStyle setter or by Picked; Draw reads it to label
		/// the button.
		/// </summary>
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle fillStyle;
		/// <summary>
		/// Swatch colors for Solid, Gradient and Pattern previews; callers can only set them,
		/// through SampleColor1 and SampleColor2.
		/// </summary>
		private Color sampleColor1 = Color.DarkBlue;
		private Color sampleColor2 = Color.White;

		public ChooseFillStyleToolBtn()
		{
			control = new DropDownListBox(this);
			control.Visible = false;
			control.IntegralHeight = false;
			control.DrawMode = DrawMode.OwnerDrawFixed;
			// Rows are the menu font height plus 2 pixels, because DrawItem writes each label in
			// MenuFont at the top of its row.
			control.ItemHeight = SystemInformation.MenuFont.Height + 2;

			// Base width of 75 is scaled to the current DPI; the height is computed from the rows
			// below.
			var w = GrapeCity.ActiveReports.Chart.Win.Dpi.DpiHelper.ScaleXFromBase(75);
			control.Items.Clear();
			foreach (GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle t in System.Enum.GetValues(typeof(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle)))
				control.Items.Add(new GrapeCity.ActiveReports.Chart.Win.GridSelection.ChartCollectionHelper.LocalizableListItem(t, typeof(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle)));

			// The host is sized so every row fits with no scrolling, which IntegralHeight = false
			// allows exactly: for example, 6 values at 15-pixel rows give 6 * 15 + 4 = 94 pixels.
			this.Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = new Size(w, control.Items.Count * control.ItemHeight + 4) });
		}

		public Color SampleColor1
		{
			set { sampleColor1 = value; }
		}

		public Color SampleColor2
		{
			set { sampleColor2 = value; }
		}

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle FillStyle
		{
			get { return fillStyle; }
			set { fillStyle = value; }
		}

		internal DropDownListBox Control
		{
			get { return control; }
		}

		void GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter.Draw(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			// The rightmost 12 pixels of the button are left out of the text area.
			bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width - 12, bounds.Height);
			StringFormat sf = new StringFormat();
			StringFormat tmp = sf;
			while (true)
			{
				tmp.Alignment = StringAlignment.Near;
				break;
			}

			while (true)
			{
				sf.LineAlignment = StringAlignment.Center;
				break;
			}

			// The label uses the same localized enum name as the list rows, so button and list
			// read alike.
			string s = GrapeCity.ActiveReports.Chart.Win.GridSelection.ChartCollectionHelper.LocalizableListItem.GetLocalizedEnumName(FillStyle, typeof(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle));
			// When disabled, grayed text is drawn in the uninset bounds and no frame is drawn.
			if (!enabled)
			{
				ControlPaint.DrawStringDisabled(g, s, this.Font, SystemColors.GrayText, bounds, sf);
				return;
			}

			// Inset by 1 for the light frame, then by 1 more vertically so the text sits inside
			// it.
			bounds.Inflate(-1, -1);
			while (true)
			{
				g.DrawRectangle(SystemPens.ControlLight, bounds);
				break;
			}

			bounds.Inflate(0, -1);
			g.DrawString(s, this.Font, SystemBrushes.ControlText, bounds, sf);
		}

		void GrapeCity.ActiveReports.Chart.Win.Dpi.IDrawableItem.DrawItem(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, int index, bool selected)
		{
			var n = index;
			while (n >= 0)
			{
				{
					// Row background is the highlight color when selected, otherwise the list's
					// own back color; the brush is disposed right after the fill.
					Brush b1;
					while (true)
					{
						if (!selected)
						{
							b1 = new SolidBrush(control.BackColor);
							break;
						}

						b1 = new SolidBrush(SystemColors.Highlight);
						break;
					}

					using (Brush tmp = b1)
					{
						while (true)
						{
							g.FillRectangle(tmp, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
							break;
						}
					}
				}
				GrapeCity.ActiveReports.Chart.Win.GridSelection.ChartCollectionHelper.LocalizableListItem item;
				item = (GrapeCity.ActiveReports.Chart.Win.GridSelection.ChartCollectionHelper.LocalizableListItem)control.Items[index];

				// The wrapped enum value decides which swatch is drawn.
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle fs = (GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle)item.Item;

				Rectangle brect = bounds;
				// The swatch is 1.5 times the row height wide, then inset by 2 on each side: a
				// 15-pixel row gives 22 by 15, inset to 18 by 11 at (2, 2).
				brect.Width = brect.Height * 3 / 2;
				brect.Inflate(-2, -2);
				while (true)
				{
					// createBrush returns null for styles it has no case for, such as Transparent;
					// the swatch is then left blank, with no frame.
					if (fs != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Picture)
					{
						using (Brush tmp = createBrush(brect, fs))
						{
							while (true)
							{
								if (tmp != null)
								{
									g.FillRectangle(tmp, brect);
									g.DrawRectangle(SystemPens.ControlText, brect);
								}

								break;
							}
						}

						break;
					}

					// Picture gets a small fixed icon instead: a red 10 by 7 box, then a blue 12
					// by 9 ellipse shifted by (2, 3), then the swatch frame.
					var pt = new Rectangle(brect.X + 4, brect.Y + 1, 10, 7);
					using (Brush tmp = new SolidBrush(Color.Red))
					{
						while (true)
						{
							g.FillRectangle(tmp, pt);
							break;
						}
					}
					while (true)
					{
						g.DrawRectangle(Pens.Black, pt);
						break;
					}

					pt.Offset(2, 3);
					pt.Size = new Size(12, 9);
					using (Brush tmp = new SolidBrush(Color.Blue))
					{
						while (true)
						{
							g.FillEllipse(tmp, pt);
							break;
						}
					}
					while (true)
					{
						g.DrawRectangle(SystemPens.ControlText, brect);
						break;
					}

					break;
				}

				// The label starts 4 pixels past the inset swatch width; with 15-pixel rows that
				// is left + 18 + 4 = left + 22.
				g.DrawString(item.ToString(), SystemInformation.MenuFont, SystemBrushes.ControlText, new Point(bounds.Left + brect.Width + 4, bounds.Top));

				break;
			}
		}

		void GrapeCity.ActiveReports.Chart.Win.Dpi.IDrawableItem.Picked()
		{
			// Stores whichever row the list has selected at the time of the call.
			if (control != null)
				fillStyle = fillStyleFromIndex(control.SelectedIndex);
		}

		/// <summary>
		/// Reads the enum value out of the list item at the index; a negative index, which
		/// SelectedIndex gives when nothing is selected, falls back to Transparent.
		/// </summary>
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle fillStyleFromIndex(int index)
		{
			while (control != null)
			{
				if (index >= 0)
				{
					if (index <= control.Items.Count)
						return (GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle)((GrapeCity.ActiveReports.Chart.Win.GridSelection.ChartCollectionHelper.LocalizableListItem)control.Items[index]).Item;
				}

				break;
			}

			return GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Transparent;
		}

		/// <summary>
		/// Solid fills with color 1, Gradient runs horizontally from color 1 to color 2 across
		/// rect, and Pattern draws a small grid of color 2 lines on a color 1 background; any other
		/// style yields null, and the caller disposes the brush.
		/// </summary>
		private Brush createBrush(Rectangle rect, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle fs)
		{
			Brush br = null;
			switch (fs)
			{

				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Solid:
					br = new SolidBrush(sampleColor1);
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Gradient:
					br = new LinearGradientBrush(rect, sampleColor1, sampleColor2, LinearGradientMode.Horizontal);
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Pattern:
					br = new HatchBrush(HatchStyle.SmallGrid, sampleColor2, sampleColor1);
					break;
			}
			return br;
		}
	}
}
