/*
 * Draws a tab strip by hand: TabControlEx paints its own header area with slanted tab shapes,
 * configurable colours and font, and the selected tab merged into the page frame. paintTabs
 * records the header height from DisplayRectangle and clips drawing to everything outside the page
 * area. It then draws the unselected tabs, the frame line and finally the selected tab, using
 * GetTabPoints for each tab's outline. GetTabPoints and DrawTab rely on the height that paintTabs
 * stored. Each colour or font setter repaints the control. FlickerFreePanel is a panel that only
 * turns on double-buffered user painting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	internal class TabControlEx : System.Windows.Forms.TabControl
	{
		private Color inactiveColor = GrapeCity.ActiveReports.Chart.Win.Internal2.FlatColors.NormalEndColor;
		private Color outlineColor = GrapeCity.ActiveReports.Chart.Win.Internal2.FlatColors.BorderColor;
		private Color activeFrameColor = Color.AliceBlue;
		private Color inactiveFrameColor = GrapeCity.ActiveReports.Chart.Win.Internal2.FlatColors.NormalStartColor;
		private Color textColor = Color.Black;
		private Font tabFont = DefaultFontFactory.DefaultTabsFont;
		/// <summary>
		/// Top of the page area as of the last paint; GetTabPoints uses it as the tab height.
		/// </summary>
		private int tabsHeight;

		public Color TextColor
		{
			get
			{
				return textColor;
			}
			set
			{
				textColor = value;
				this.Invalidate();
			}
		}

		public Color InactiveColor
		{
			get
			{
				return inactiveColor;
			}
			set
			{
				inactiveColor = value;
				this.Invalidate();
			}
		}
		
		public Color OutlineColor
		{
			get
			{
				return outlineColor;
			}
			set
			{
				outlineColor = value;
				this.Invalidate();
			}
		}

		public Color ActiveFrameColor
		{
			get
			{
				return activeFrameColor;
			}
			set
			{
				activeFrameColor = value;
				this.Invalidate();
			}
		}

		public Color InactiveFrameColor
		{
			get
			{
				return inactiveFrameColor;
			}
			set
			{
				inactiveFrameColor = value;
				this.Invalidate();
			}
		}

		public Font TabFont
		{
			get { return tabFont; }
			set
			{
				tabFont = value;
				this.Invalidate();
			}
		}

		public TabControlEx()
		{
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			// With UserPaint and AllPaintingInWmPaint set, the control draws everything in
			// OnPaint.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new TabAppearance Appearance
		{
			get
			{
				return base.Appearance;
			}
			set
			{
				// Any assigned value is replaced by Buttons, and the property is hidden from the
				// designer and not serialized.
				if (base.Appearance != TabAppearance.Buttons)
					base.Appearance = TabAppearance.Buttons;
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			// Repaint so the newly selected tab is redrawn on top.
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			try
			{
				// Drawing failures are swallowed so a paint error does not escape OnPaint.
				paintTabs(e.Graphics);
			}
			catch
			{
			}
		}

		internal void paintTabs(Graphics g)
		{
			tabsHeight = this.DisplayRectangle.Top;

			Region rgn = new Region(new Rectangle(Point.Empty, this.Size));
			// Excluding the page area leaves the header strip and the frame as the only drawable
			// region.
			rgn.Exclude(this.DisplayRectangle);
			g.Clip = rgn;

			Rectangle rect = new Rectangle(Point.Empty, this.Size);

			using (Brush frameColor = new SolidBrush(activeFrameColor))
			{
				g.FillRectangle(frameColor, rect);
			}

			using (Pen outline = new Pen(outlineColor))
			using (Pen active = new Pen(activeFrameColor))
			using (Pen inactive = new Pen(inactiveFrameColor))
			{
				// Outline of the page frame, starting just above the page area.
				Rectangle tabBackground = new Rectangle(2, this.DisplayRectangle.Top - 2, rect.Width - 5, rect.Height - this.DisplayRectangle.Top - 1);
				g.DrawRectangle(outline, tabBackground);
				Brush textBrush = new SolidBrush(textColor);
				int i = this.TabCount;
				// Unselected tabs are painted from last to first, so a lower-index tab overlaps
				// the slanted edge of its right-hand neighbour.
				while (i-- > 0) // unselected tabs
				{
					if (i != this.SelectedIndex)
						DrawTab(g, i, TabFont, textBrush, outline, inactive);
				}
				tabBackground.Inflate(-1, -1);
				// Light line along the inside top of the frame.
				g.DrawLine(active, tabBackground.X, tabBackground.Y, tabBackground.Width, tabBackground.Y);
				if (this.SelectedIndex >= 0) // current tab always on top
				{
					DrawTab(g, this.SelectedIndex, TabFont, textBrush, outline, active);
					Point[] selectedPoints = GetTabPoints(this.SelectedIndex);
					// Paints over the frame's top edge under the selected tab, so the tab opens
					// into the page.
					g.DrawLine(active, selectedPoints[0].X + 1, selectedPoints[0].Y - 2, selectedPoints[3].X - 3, selectedPoints[0].Y - 2);//Hide divider to control body
				}
				textBrush.Dispose();
			}
		}

		/// <summary>
		/// Returns the four corners of a tab: bottom-left, top-left, top-right, and a bottom-right
		/// pushed outward to form a slanted right side. With tabsHeight 24 and a tab rectangle at X
		/// 2 with width 80, the skew is -6 and the points are (2,24), (2,2), (70,2) and (92,24).
		/// </summary>
		protected Point[] GetTabPoints(int index)
		{
			Point[] points = new Point[4];
			Rectangle r = GetTabRect(index);
			int ySkew = -tabsHeight / 4;
			points[0] = new Point(r.X, tabsHeight);
			points[1] = new Point(r.X, 2);
			points[2] = new Point(r.X + ySkew + r.Width + ySkew, 2);
			points[3] = new Point(r.X + ySkew + r.Width + ySkew + tabsHeight - 2, tabsHeight);
			return points;
		}

		protected void DrawTab(Graphics g, int index, Font font, Brush textBrush, Pen blackPen, Pen whitePen)
		{
			TabPage page = this.TabPages[index];
			Point[] points = GetTabPoints(index);
			
			// The fill is shifted 2 pixels right on the left edge; the points are then restored
			// and raised by 2 for the outline.
			points[0].X += 2;
			points[1].X += 2;
			using (Brush backgrBrush = new SolidBrush(index == this.SelectedIndex ? activeFrameColor : inactiveColor))
			{
				g.FillPolygon(backgrBrush, points);
			}

			points[0].X -= 2;
			points[1].X -= 2;
			points[0].Y -= 2;
			points[3].Y -= 2;
			points[3].X -= 2;
			//draw white lines
			g.DrawLines(whitePen, new Point[] { new Point(points[0].X + 1, points[0].Y + 1), new Point(points[1].X + 1, points[1].Y + 1), new Point(points[2].X, points[2].Y + 1), new Point(points[3].X, points[3].Y + 1)});
			g.DrawPolygon(blackPen, points);

			Rectangle r = GetTabRect(index);
			int ySkew = -r.Height / 4;
			// The text box starts 4 pixels into the tab; with a 20-pixel-high tab rectangle of
			// width 80, the skew is -5 and the text width is 79.
			r = new Rectangle(4 + r.X, 1, ySkew + r.Width + ySkew + 9, tabsHeight);
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Center;

			// A disabled tab or a disabled control draws the caption with the disabled text
			// effect.
			if (this.Enabled && TabPages[index].Enabled)
				g.DrawString(page.Text, font, textBrush, r, sf);
			else
				ControlPaint.DrawStringDisabled(g, page.Text, font, this.textColor, r, sf);
		}
	}

	/// <summary>
	/// Panel that prevents image flickering
	/// </summary>
	internal class FlickerFreePanel : Panel
	{
		/// <summary>
		/// Turning on these styles makes the panel paint through a back buffer in a single pass.
		/// </summary>
		public FlickerFreePanel()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
		}
	}
}
