using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Internal = global::GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	using DesignerOptions = GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2;


	/// <summary>
	/// Horizontal ruler control
	/// </summary>
	internal class HRuler : Ruler
	{
		/// <summary>
		/// Raised when the top left corner of the ruler is clicked
		/// </summary>
		internal event CornerHitEventHandler CornerHit;

		/// <summary>
		/// Create a new Horizontal Ruler
		/// </summary>
		public HRuler()
			: base()
		{
		}

		private float TotalRange
		{
			get { return this.m_fRange; }
		}

		#region Public Properties
		/// <summary>
		/// Margin left of the page in document space in inches
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public float MarginLeft
		{
			get { return this.m_fMarginLeft; }
			set { this.m_fMarginLeft = value; }
		}

		/// <summary>
		/// Margin right of the page in document space in inches
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public float MarginRight
		{
			get { return this.m_fMarginRight; }
			set { this.m_fMarginRight = value; }
		}

		/// <summary>
		/// Border Left area of the page in document space in inches
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public float BorderLeft
		{
			get { return this.m_fBorderLeft; }
			set { this.m_fBorderLeft = value; }
		}

		/// <summary>
		/// Border Right area of the page in document space in inches
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public float BorderRight
		{
			get { return this.m_fBorderRight; }
			set { this.m_fBorderRight = value; }
		}
		#endregion

		#region Private Methods
		private HitArea HitTest(Point pt, out float left, out float right)
		{
			HitArea area = HitArea.Nothing;
			// Both bounds stay 0 unless a region is hit; HitArea.Nothing is returned when the
			// point lies in neither the corner nor the page.
			left = 0;
			right = 0;

			// we'll want to know the dpi of the graphics object
			//
			float fDpi = DesignerOptions.dpiX;

			// get the page's margins in terms of control space
			//
			float fMarginLeft = this.m_fMarginLeft * fDpi * this.m_fZoomFactor;

			float fDpi1 = DesignerOptions.dpiY;
			// The page width scales by dpiY while the left margin uses dpiX, so the two only agree
			// when both axes report the same resolution.
			float fWidth = this.m_fRange * fDpi1 * this.m_fZoomFactor;

			// area in the top left corner of the ruler
			//
			RectangleF corner = this.ClientRectangle;
			corner.X = 0;
			corner.Width = this.m_fCorner;
			if (corner.Contains(pt.X, pt.Y))
			{
				// The hit rectangle was tested in unscrolled client space; the offset reports its
				// bounds in scrolled space, as the selection tracker receives them.
				corner.Offset(this.m_fScrollAmount, 0);
				area = HitArea.Corner;

				left = corner.Left;
				right = corner.Right;
				return area;
			}

			// area of the active region
			//
			corner.X += this.m_fCorner + this.m_fBorderLeft + fMarginLeft;
			corner.Width = fWidth;
			// Shift left by the scroll amount so the test matches where the page is drawn after
			// scrolling. Example: 1 inch left margin at 96 dpi and zoom 1 with a 20 px corner and
			// no border starts at x=116, or 66 when scrolled by 50.
			corner.Offset(-this.m_fScrollAmount, 0);
			// Trim 3 pixels from the top and bottom so clicks on the ruler's edges do not start a
			// selection.
			corner.Inflate(0, -3);
			if (corner.Contains(pt.X, pt.Y))
			{
				// Undo the scroll offset so left and right are reported in unscrolled ruler
				// coordinates.
				corner.Offset(this.m_fScrollAmount, 0);
				area = HitArea.Inside;

				left = corner.Left;
				right = corner.Right;
				return area;
			}
			// hit == "none"
			return area;
		}

		/// <summary>
		/// Mouse pressed on the control
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (e.Button == MouseButtons.Left)
			{
				Point pt = Point.Empty;
				pt.X = e.X;
				pt.Y = e.Y;

				float left, right;
				HitArea area = HitTest(pt, out left, out right);
				switch (area)
				{
					case HitArea.Inside:
						// The tracker is created and not stored, so it must keep itself alive
						// through the mouse capture.
						new HandleHSelectionTracking(this, left, right);
						break;
					case HitArea.Corner:
						if (CornerHit != null)
							CornerHit(this, EventArgs.Empty);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Paint the ruler
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Graphics g = e.Graphics;
			RectangleF rect = this.ClientRectangle;

			// get the graphics object dpi resolution
			//
			float fDpi = DesignerOptions.dpiX;
			float fDpi1 = DesignerOptions.dpiY;

			// get the page's margins in terms of control space
			//
			float fMarginLeft = this.m_fMarginLeft * fDpi * this.m_fZoomFactor;
			float fMarginRight = this.m_fMarginRight * fDpi1 * this.m_fZoomFactor;

			// optionally, reserve space for the top-left ruler square
			//
			if (this.m_fCorner > 0)
			{
				Rectangle square = new Rectangle((int)rect.Left, (int)rect.Top, (int)this.m_fCorner, (int)this.m_fCorner);

				// inset the square's border
				//
				square.Inflate(-2, -2);

				// draw the square's border
				//
				Color c = ControlPaint.LightLight(this.marginColor);
				ControlPaint.DrawBorder(g, square, c, ButtonBorderStyle.Solid);
			}

			// calc the width of the ruler measurements
			//
			int iWidth = (int)(this.m_fRange * fDpi * this.m_fZoomFactor);

			// figure out where the active page begins and ends
			//
			RectangleF rcInner = new RectangleF(rect.Left + this.m_fCorner + (int)this.m_fBorderLeft,
				rect.Top + 3, fMarginLeft + iWidth + fMarginRight + (int)this.m_fBorderRight, rect.Height - 3 - 2);
			rcInner.Inflate(0, -2);

			// Everything below is laid out from rcInner, so scrolling moves the whole page strip
			// at once.
			rcInner.Offset(-this.m_fScrollAmount, 0);

			// ignore any pixel that is outside of the ruler, don't draw outside
			RectangleF rcClip = rect;

			// if the text corner is visible, make sure we don't draw on top of it
			// this can happen when the user scrolls the ruler
			rcClip.Offset(this.m_fCorner, 0);
			// The clip starts after the corner square, so scrolled content never paints over it.
			rcClip.Size = new SizeF(rcClip.Width - this.m_fCorner, rcClip.Height);
			rcClip.Inflate(0, -2);
			g.IntersectClip(rcClip);

			// fill in the back
			//
			RectangleF rLeft = rcInner;
			rLeft.Size = new SizeF(0, rLeft.Height);
			using (SolidBrush backBrush = new SolidBrush(this.backColor))
			{
				g.FillRectangle(backBrush, rLeft);
			}

			// decrease size of inner, so we don't fill the right border
			rcInner.Size = new SizeF(rcInner.Width - (int)this.m_fBorderRight, rcInner.Height);

			// paint in the page margins
			//
			SolidBrush myBrush = new SolidBrush(this.marginColor);
			RectangleF rcTemp = rcInner;

			rcTemp.Size = new SizeF(fMarginLeft, rcTemp.Height);

			g.FillRectangle(myBrush, rcTemp);
			// draw some markings
			PaintBand(g, rcTemp, true);

			// paint in the usable page
			//
			rcInner = new RectangleF(rcInner.Left + fMarginLeft, rcInner.Top, rcInner.Width - fMarginLeft - fMarginRight, rcInner.Height);
			rcTemp = rcInner;
			// The usable page fill uses the range width only, not the width left after subtracting
			// the margins.
			rcTemp.Size = new SizeF(iWidth, rcTemp.Height);

			using (SolidBrush br = new SolidBrush(this.rulerBackColor))
			{
				g.FillRectangle(br, rcTemp);
			}

			// paint in the right margin
			//
			RectangleF rcRight = new RectangleF(rcTemp.Right, rcInner.Top, fMarginRight, rcInner.Height);

			g.FillRectangle(myBrush, rcRight);
			myBrush.Dispose();

			// add some markings to the usable page and the right margin
			//
			rcTemp.Width += rcRight.Width;

			// draw the selection area
			//
			if (this.Selection != RectangleF.Empty)
			{
				Brush br = new SolidBrush(this.selectionColor);
				try
				{
					g.FillRectangle(br, this.Selection);
				}
				finally
				{
					br.Dispose();
				}
			}

			foreach (KeyValuePair<int, HighlightRange> pair in _hightlightAreas)
			{
				RectangleF hiLightRect = new RectangleF(rcTemp.Left, rcTemp.Top + 1, 0, rcTemp.Height - 2);
				// Highlight starts and lengths are in inches from the usable page's left edge and
				// scale by dpiY and zoom.
				hiLightRect.X += pair.Value.Start * fDpi1 * this.m_fZoomFactor;
				hiLightRect.Width = pair.Value.Length * fDpi1 * this.m_fZoomFactor;
				hiLightRect.Inflate(0, -1);
				using (var br = new SolidBrush(ControlPaint.Light(this.selectionColor)))
					g.FillRectangle(br, hiLightRect);
			}

			PaintBand(g, rcTemp, false);

			// draw guide(s)
			for (int i = 0; i < this.m_theVerticalGuides.Count; ++i)
			{
				float fPos = this.m_theVerticalGuides[i].Position;
				// Guide positions are scaled by dpi and zoom.
				RectangleF rect2 = new RectangleF(rcTemp.Left + fPos * fDpi * this.m_fZoomFactor, rcTemp.Top + 1, 1, rcTemp.Height);
				using (var br = new SolidBrush(this.guideColor))
				{
					g.FillRectangle(br, rect2);
				}
			}
			// Restore the clip, since IntersectClip narrowed it for the rest of this Graphics
			// object's life.
			g.SetClip(this.ClientRectangle);
		}

		/// <summary>
		/// Paint the markings for the specified band of the control
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rect"></param>
		/// <param name="bLeftBand"></param>
		private void PaintBand(Graphics g, RectangleF rect, bool bLeftBand)
		{
			RectangleF rcTemp;

			// How many pixels per tick is the user asking for?
			//
			float fPixelsPerTick = 0;
			switch (this.m_puUnits)
			{
				case Units.Inches:
					// Example: 96 dpi, zoom 1 and 8 ticks per unit give 12 pixels per tick.
					fPixelsPerTick = (float)((float)g.DpiX * this.m_fZoomFactor / (float)this.m_nTicksPerUnit);
					break;
				case Units.Centimeters:
					// 100/254 turns dots per inch into dots per centimetre. At 96 dpi, zoom 1 and
					// 10 ticks that is about 3.78 pixels per tick.
					fPixelsPerTick = ((float)100 * (float)g.DpiX / (float)254 * this.m_fZoomFactor / (float)this.m_nTicksPerUnit);
					break;
				case Units.Document:
					fPixelsPerTick = (float)((float)g.DpiY * this.m_fZoomFactor / (float)this.m_nTicksPerUnit);
					break;
				case Units.Pixels:
					fPixelsPerTick = (float)((float)g.DpiY * this.m_fZoomFactor / (float)this.m_nTicksPerUnit);
					break;
				default:
					// An unknown unit falls back to one pixel per tick.
					fPixelsPerTick = 1;
					break;
			}

			// Ticks occupy the lower half of the band.
			rcTemp = new RectangleF(rect.X, (rect.Top + rect.Bottom) / 2, rect.Width, rect.Bottom - (rect.Top + rect.Bottom) / 2);

			// distance for large tick mark
			//
			RectangleF rLarge = rcTemp;
			rLarge.Y -= 1;
			rLarge.Height = 3;

			// distance for medium tick mark
			//
			RectangleF rMedium = rcTemp;
			rMedium.Y -= 2;
			rMedium.Height = 6;

			// figure out where to stop painting tick marks
			//
			float fLeft = bLeftBand ? rect.Left : rect.Right;
			float fRight = bLeftBand ? rect.Right : rect.Left;

			int nText = 0;

			using (SolidBrush myBrush = new SolidBrush(this.textColor))
			{
				// For the left band the cursor moves leftward from the right edge, and for the
				// right band it moves rightward from the left edge. The comparisons flip to match.
				while (bLeftBand ? fRight > fLeft : fRight < fLeft)
				{
					// draw the small tick marks
					//
					for (int i = 1; i < this.m_nTicksPerUnit; i++)
					{
						fRight += bLeftBand ? -fPixelsPerTick : fPixelsPerTick;
						// Stop as soon as a small tick would fall past the band's far edge.
						if (bLeftBand ? (fRight < fLeft) : (fRight > fLeft))
						{
							return;
						}

						if (fPixelsPerTick > 2) // don't paint medium or small ticks if they're really close together
						{
							// The fourth tick gets the taller mark, which lands at the half unit
							// when there are 8 ticks per unit.
							RectangleF r = (i == 4) ? rMedium : rLarge;
							r.X = (int)fRight;
							r.Width = 1;
							g.FillRectangle(myBrush, r);
						}
					}

					// draw a last normal size tick
					//
					fRight += bLeftBand ? -fPixelsPerTick : fPixelsPerTick;
					// The 0.005 tolerance keeps a unit tick that lands on the left band's outer
					// edge from being dropped through float rounding.
					if (bLeftBand ? (fRight + 0.005 < fLeft) : (fRight > fLeft))
					{
						break;
					}
					// The label counts units of m_nUnitsIncrement from the band's starting edge
					// and goes up by one step per whole unit.
					nText += this.m_nUnitsIncrement;
					if (bLeftBand ? (fRight + 0.005 >= fLeft) : (fRight <= fLeft))
					{
						// draw some text!
						//
						string sText = string.Format("{0}", nText);
						float x = fRight;
						// This centers the text vertically near the band's midline. Font.Height is
						// an int, so the halving truncates.
						float y = ((rect.Top + rect.Bottom) / 2) - (float)((this.Font.Height - 1) / 2);
						using (StringFormat sf = StringFormat.GenericDefault.Clone() as StringFormat)
						{
							sf.Alignment = StringAlignment.Center;
							sf.LineAlignment = StringAlignment.Near;
							sf.FormatFlags |= StringFormatFlags.NoWrap;
							g.DrawString(sText, this.Font, myBrush, x, y, sf);
						}
					}
				}
			}
		}
		#endregion
	}
}
