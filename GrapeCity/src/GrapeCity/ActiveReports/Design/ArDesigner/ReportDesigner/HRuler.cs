/*
 * Draws and hit-tests the horizontal ruler of the report designer, in pixels that come from inch
 * values times DPI and the zoom factor, shifted left by the scroll amount. OnPaint fills the left
 * margin, the ruler range and the right margin as bands, then overlays selection, highlight ranges
 * and vertical guides, with PaintBand drawing ticks and unit numbers. OnMouseDown uses HitTest to
 * tell a press on the corner box, which raises CornerHit, from a press inside the range, which
 * starts horizontal selection tracking with the marker positions HitTest reports.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal class HRuler : Ruler
	{
		#region Fields (5) 

		protected float m_fBorderLeft = 0;
		protected float m_fBorderRight = 0;
		protected float m_fMarginLeft = 0f;
		protected float m_fMarginRight = 0f;
		private CornerHitEventHandler m_CornerHitEvent;

		#endregion Fields 

		#region Constructors (1) 

		public HRuler()
		{
		}

		#endregion Constructors 

		#region Properties (5) 

		public float BorderLeft
		{
			get { return m_fBorderLeft; }
			set { m_fBorderLeft = value; }
		}

		public float BorderRight
		{
			get { return m_fBorderRight; }
			set { m_fBorderRight = value; }
		}

		public float MarginLeft
		{
			get { return m_fMarginLeft; }
			set { m_fMarginLeft = value; }
		}

		public float MarginRight
		{
			get { return m_fMarginRight; }
			set { m_fMarginRight = value; }
		}

		private float TotalRange
		{
			get { return m_fRange; }
		}

		#endregion Properties 

		#region Methods (4) 

		//
		// User has pressed mouse down, in a location that we recognise as relating
		//  to this object.
		//
		private HitArea HitTest(Point p, out float marker1, out float marker2)
		{
			HitArea rval = HitArea.Nothing;
			
			marker1 = 0;
			marker2 = 0;

			// Left margin in pixels: e.g. 1 inch at 96 DPI and zoom 1 gives 96.
			float lm = (float)(m_fMarginLeft * GridSettings2.dpiX * m_fZoomFactor);
			float rm = (float)(m_fRange * GridSettings2.dpiY * m_fZoomFactor);

			// special box left of begining
			RectangleF corner = ClientRectangle;
			corner.X = 0f;
			corner.Width = (float)m_fCorner;
			// The corner box spans from x = 0 for m_fCorner pixels and is tested before the range,
			// so a press there never counts as Inside.
			if (corner.Contains(p.X, p.Y))
			{
				corner.Offset(m_fScrollAmount, 0);
				rval = HitArea.Corner;

				marker1 = corner.Left;
				marker2 = corner.Right;

				return rval;
			}

			// The range starts after the corner, the border and the left margin: with corner 20,
			// border 10 and margin 96 it starts at 126, and with a scroll of 50 the hit rectangle
			// begins at 76.
			RectangleF r = new RectangleF(m_fCorner + m_fBorderLeft + lm, ClientRectangle.Y, rm, ClientRectangle.Height);

			r.Offset(-m_fScrollAmount, 0);
			// Shrinks the hit area by 3 pixels at top and bottom, so presses on the ruler's rim
			// hit nothing.
			r.Inflate(0f, -3f);

			if (r.Contains(p.X, p.Y))
			{
				// Undoes the scroll shift, so the markers are reported in unscrolled coordinates
				// (126, not 76, in the example above).
				r.Offset(m_fScrollAmount, 0);
				rval = HitArea.Inside;

				marker1 = r.Left;
				marker2 = r.Right;

				return rval;
			}

			return rval;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			// This handles the moving and resizing of the selection.
			if (e.Button == MouseButtons.Left)
			{
				// Find out what was hit.
				Point p = new Point();
				p.X = e.X;
				p.Y = e.Y;
				float m1;
				float m2;
				switch (HitTest(p, out m1, out m2))
				{
					case HitArea.Inside:
						// The markers give the range's left and right edges for the tracking
						// handler.
						new HandleHSelectionTracking(this, m1, m2);
						break;
					case HitArea.Corner:
						// The event is raised only when a handler is attached.
						if (m_CornerHitEvent != null)
							m_CornerHitEvent(this, EventArgs.Empty);
						break;
				}
			}
		}

		//
		// This function is called when the control needs to paint.
		//
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint (pe);
			Graphics g = pe.Graphics;
			RectangleF clientRect = ClientRectangle;

			float lm = (float)(m_fMarginLeft * GridSettings2.dpiX * m_fZoomFactor);
			float rm = (float)(m_fMarginRight * GridSettings2.dpiY * m_fZoomFactor);

			if (m_fCorner > 0)
			{
				Rectangle cornerRect = new Rectangle((int)clientRect.Left, (int)clientRect.Top, (int)m_fCorner, (int)m_fCorner);
				// Draws the corner border 2 pixels inside the corner square.
				cornerRect.Inflate(-2, -2);
				
				Color borderColor = ControlPaint.LightLight(marginColor);
				ControlPaint.DrawBorder(g,  cornerRect, borderColor, ButtonBorderStyle.Solid);
			}

			// Width of the ruler range itself, without margins.
			int rangeWidth = (int)(m_fRange * GridSettings2.dpiX * m_fZoomFactor);

			// Main top done in colour of top ruler, as if it was page design
			RectangleF topRect = new RectangleF(clientRect.Left + m_fCorner + (int)(m_fBorderLeft),
				clientRect.Top + 3,
				lm + rangeWidth + rm + (int)m_fBorderRight,
				clientRect.Height - 5);
			topRect.Inflate(0, -2);
			// Content scrolls left by m_fScrollAmount, while the corner stays fixed.
			topRect.Offset(-m_fScrollAmount, 0);

			// Clip top, so we don't overlay corner.
			RectangleF clipRect = clientRect;
			clipRect.Offset(m_fCorner, 0);
			clipRect.Size = new SizeF(clipRect.Width - m_fCorner, clipRect.Height);
			clipRect.Inflate(0, -2);
			// Clips off the corner column, so scrolled bands can't paint over the corner box.
			g.IntersectClip(clipRect);

			RectangleF invisibleLeftPageRect = topRect;
			invisibleLeftPageRect.Size = new SizeF(0, invisibleLeftPageRect.Size.Height);
			using (var brush = new SolidBrush(this.backColor))
			{
				g.FillRectangle(brush, invisibleLeftPageRect);
			}

			// Not interested in to the exact border, because row & col markers
			// would overlay it by a pixel - look strange.
			topRect.Size = new SizeF(topRect.Width - (int)m_fBorderRight, topRect.Height);

			SolidBrush marginBrush = new SolidBrush(marginColor);

			RectangleF leftMarginRect = topRect;
			leftMarginRect.Size = new SizeF(lm, leftMarginRect.Height);
			g.FillRectangle(marginBrush, leftMarginRect);

			// markings & ruler drawing
			PaintBand(g, leftMarginRect, true);

			topRect = new RectangleF(topRect.Left + lm, topRect.Top, topRect.Width - lm - rm, topRect.Height);
			RectangleF rulerRect = topRect;
			rulerRect.Size = new SizeF(rangeWidth, rulerRect.Height);
			using (var brush = new SolidBrush(rulerBackColor))
			{
				g.FillRectangle(brush, rulerRect);
			}

			RectangleF rightMarginRect = new RectangleF(rulerRect.Right, topRect.Top, rm, topRect.Height);
			g.FillRectangle (marginBrush, rightMarginRect);
			marginBrush.Dispose();

			// Widens the band by the right margin, so ticks and numbers run on into the right
			// margin.
			rulerRect.Width = rulerRect.Width + rightMarginRect.Width;

			if (Selection != RectangleF.Empty)
			{
				using (Brush selectionBrush = new SolidBrush(selectionColor))
				{
					g.FillRectangle(selectionBrush, this.Selection);
				}
			}

			foreach (KeyValuePair<int, HighlightRange> entry in _hightlightAreas)
			{
				HighlightRange hr        = entry.Value;
				RectangleF     guideRect = new RectangleF(rulerRect.Left, rulerRect.Top+1, 0 , rulerRect.Height-2);
				// Highlight start and length are in units scaled by DPI and zoom, measured from
				// the start of the range.
				guideRect.X     += hr.Start  * GridSettings2.dpiY * m_fZoomFactor;				
				guideRect.Width  = hr.Length * GridSettings2.dpiY * m_fZoomFactor;				

				guideRect.Inflate(0f, -1f);

				using (var brush = new SolidBrush(ControlPaint.Light(selectionColor)))
				{
					g.FillRectangle(brush, guideRect);
				}
			}

			// markings & ruler drawing
			PaintBand(g, rulerRect, false);

			// Draw visual guidelines
			for (int i = 0; i < m_theVerticalGuides.Count; i++)
			{
				float aPos = ((Guide)this.m_theVerticalGuides[i]).Position;
				// Guide positions are scaled by DPI and the zoom factor.
				RectangleF vertGuideRect = new RectangleF(rulerRect.Left + aPos * GridSettings2.dpiX * m_fZoomFactor, rulerRect.Top + 1, 1, rulerRect.Height);
				using (var brush = new SolidBrush(guideColor))
				{
					g.FillRectangle(brush, vertGuideRect);
				}
			}

			// Resets the clip set by IntersectClip above.
			g.SetClip(ClientRectangle);
		}

		// Draws the markings and ruler from r specified.
		//  Its an overlay in the sense that it does not paint the background.
		private void PaintBand(Graphics g, RectangleF r, bool rightToLeft)
		{
			// Paints ticks every delta pixels and a number at each whole unit, starting at one end
			// of r and walking toward the other; the direction flag picks the end.
			RectangleF rect = r;

			float delta;
			switch (m_puUnits)
			{
				case Units.Inches:
					// Delta is pixels per tick: 96 DPI, zoom 1 and 8 ticks per unit give 12.
					delta = g.DpiX * m_fZoomFactor / m_nTicksPerUnit;
					break;
				case Units.Centimeters:
					// One centimetre is 100/254 of an inch, about 37.8 pixels at 96 DPI.
					delta = g.DpiX  * 100 / 254f * m_fZoomFactor / m_nTicksPerUnit;
					break;
				case Units.Document:
					delta = g.DpiY  * m_fZoomFactor / m_nTicksPerUnit;
					break;
				case Units.Pixels:
					delta = g.DpiY * m_fZoomFactor / m_nTicksPerUnit;
					break;
				default:
					delta = 1;
					break;
			}

			// Tick marks sit in the lower half of the band, starting at its vertical middle.
			RectangleF unitRect = new RectangleF(rect.X, (rect.Top + rect.Bottom) / 2, rect.Width,
				rect.Bottom - (rect.Top + rect.Bottom) / 2);
			RectangleF ticksRect = unitRect;

			unitRect.Y -= 1;
			unitRect.Height = 3;
			ticksRect.Y -= 2;
			// Minor ticks are 3 pixels high; the longer tick is 6 pixels and starts one pixel
			// higher.
			ticksRect.Height = 6;

			float val = rightToLeft ? rect.Left : rect.Right;
			float xpos = rightToLeft ? rect.Right : rect.Left;
			int num = 0;

			using (var textBrush = new SolidBrush(textColor))
			{
				// Each pass of this loop draws one unit: its minor ticks, then a number at its
				// end.
				while (rightToLeft ? xpos > val : xpos < val)
				{
					for (int i = 1; i < m_nTicksPerUnit; i++)
					{
						xpos -= rightToLeft ? delta : -delta;

						bool outside = rightToLeft ? xpos < val : xpos > val;
						// A minor tick past the far end stops all drawing at once.
						if (outside)
							return;

						// Minor ticks are skipped when they would be 2 pixels or less apart.
						if (delta > 2)
						{
							// The fourth minor tick of each unit uses the longer mark.
							RectangleF tick = (i == 4 ? ticksRect : unitRect);
							tick.X = (int)xpos;
							tick.Width = 1;
							g.FillRectangle(textBrush, tick);
						}
					}
					// Steps to the unit boundary: in the 12-pixel example, minor ticks fall at 12
					// to 84 with the long one at 48, and the boundary is 96.
					xpos -= rightToLeft ? delta : -delta;

					
					// The 0.005 tolerance keeps a right-to-left boundary that lands on the far
					// edge from being dropped by float rounding.
					bool fromRight = rightToLeft ? (xpos + 0.005) < val : xpos > val;
					if(fromRight)
						break;

					// num is the label value, raised by m_nUnitsIncrement at each unit boundary
					// reached.
					num += m_nUnitsIncrement;

					bool isNextHundred = rightToLeft ? (xpos + 0.005) >= val : (xpos) <= val;
					if (isNextHundred)
					{
						string numstr = string.Format("{0}", num);
						// Places the number's top so the text sits about centred on the band's
						// middle line.
						float tickHeigth = ((rect.Top + rect.Bottom) / 2) - ((Font.Height - 1) / 2);
						using (var format = StringFormat.GenericDefault.Clone() as StringFormat)
						{
							format.Alignment = StringAlignment.Center;
							format.LineAlignment = StringAlignment.Near;
							// NoClip lets a number at the band edge draw past its layout point.
							format.FormatFlags |= StringFormatFlags.NoClip; 
							g.DrawString(numstr, Font, textBrush, xpos, tickHeigth, format);
						}
					}
				}
			}
		}

		#endregion Methods 

		#region Events (1) 

		internal event CornerHitEventHandler CornerHit
		{
			add { m_CornerHitEvent += value; }
			remove { m_CornerHitEvent -= value; }
		}
		#endregion Events 
	}
}
