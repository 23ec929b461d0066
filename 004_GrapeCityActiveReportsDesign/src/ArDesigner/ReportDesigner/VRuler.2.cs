/*
 * A vertical ruler for the report designer lays out a stack of bands, each a grab bar of Thickness
 * pixels followed by a body of length times vertical DPI, and paints tick marks and unit labels
 * along them. HitTest supplies the geometry that OnMouseDown, OnMouseMove and OnDoubleClick share.
 * Dragging a grab bar captures the mouse, and each move shrinks or grows the Len of the band above
 * and raises SizeBand. On release, OnMouseUp raises BandSizeEnd with the total movement since the
 * press. Resizing depends on the parent view's section being expanded and not inherited read-only.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal class VRuler : Ruler
	{
		/// <summary>
		/// Supports direct manipulation of VRuler properties objects
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Units Units
		{
			get
			{
				return m_puUnits;
			}
			set
			{
				// Each unit sets how many tick steps make one labelled unit, at which tick index
				// the longer mark is drawn, and how much the label grows per unit. For Inches that
				// is 8 steps, a long mark at step 4 (the half inch) and labels 1, 2, 3. Document
				// labels step by 300 and Pixels labels by the designer's vertical DPI. Any other
				// value keeps the previous settings.
				m_puUnits = value;
				switch (m_puUnits)
				{
					case Units.Centimeters:
						m_nTicksPerUnit = 4;
						m_nLargeTickPerTick = 2;
						m_nUnitsIncrement = 1;
						break;
					case Units.Inches:
						m_nTicksPerUnit = 8;
						m_nLargeTickPerTick = 4;
						m_nUnitsIncrement = 1;
						break;
					case Units.Document:
						m_nTicksPerUnit = 8;
						m_nLargeTickPerTick = 4;
						m_nUnitsIncrement = 300;
						break;
					case Units.Pixels:
						m_nTicksPerUnit = 8;
						m_nLargeTickPerTick = 4;
						m_nUnitsIncrement = (int)DesignerOptions.dpiY;
						break;
				}
				Invalidate();
			}
		}

		public IList<BandInfo> Bands
		{
			// Returns the live list, so changes made by callers show up directly. The bands are
			// read top to bottom, and OnMouseMove writes Len into it during drags.
			get { return bands; }
		}

		#region Dimensions

		/// <summary>
		/// Supports direct manipulation of VRuler properties objects
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float MarginTop
		{
			// The value is scaled by DesignerOptions.dpiY and the zoom factor in HitTest and
			// OnPaint, and BorderTop pixels are then added to it.
			get { return m_fMarginTop; }
			set { m_fMarginTop = value; } 
		}

		/// <summary>
		/// Supports direct manipulation of VRuler properties objects
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float MarginBottom
		{
			get { return m_fMarginBottom; }
			set { m_fMarginBottom = value; }
		}

		#endregion

		#region Borders

		/// <summary>
		/// Supports direct manipulation of VRuler properties objects
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float BorderTop
		{
			// Added unscaled, as pixels, to the scaled top margin to give the first band's
			// position.
			get { return m_fBorderTop; }
			set { m_fBorderTop = value; }
		}

		/// <summary>
		/// Supports direct manipulation of VRuler properties objects
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float BorderBottom
		{
			get { return m_fBorderBottom; }
			set { m_fBorderBottom = value; }
		}

		#endregion

		#region Range
		/// <summary>
		/// With no bands this returns m_fRange unchanged. Otherwise it sums each band's length
		/// (DynaLen when m_bDynaSize is set, else Len) times dpiY, plus its Thickness. For example,
		/// two bands of Len 1 and 0.5 with Thickness 10 at dpiY 96 give 96+10+48+10 = 164.
		/// </summary>
		private float TotalRange()
		{
			float total = 0.0f;
			int count = bands.Count;
			if (count == 0) return m_fRange;
			for (int i = 0; i < count; i++)
			{
				BandInfo band = bands[i];
				total += (m_bDynaSize ? band.DynaLen : band.Len) * DesignerOptions.dpiY;
				total += band.Thickness;
			}
			return total;
		}
		#endregion

		#region Mouse
		/// <summary>
		/// Returns Nothing with top, bottom and level zeroed when the point hits no area. Otherwise
		/// level is the band index and top and bottom are given without the scroll offset. The
		/// first matching area wins, so the 5-pixel Size strip takes priority over the bottom of a
		/// band body.
		/// </summary>
		internal HitArea HitTest(Point pt, out float top, out float bottom, out int level)
		{
			HitArea ha = HitArea.Nothing;
			top = 0.0f;
			bottom = 0.0f;
			level = 0;

			// The top margin is zoomed but the band lengths below are not. Range is only used when
			// there are no bands.
			float start = m_fMarginTop * DesignerOptions.dpiY * m_fZoomFactor + m_fBorderTop;
			float range = m_fRange * DesignerOptions.dpiY * m_fZoomFactor;

			int nCount = bands.Count;
			if (nCount < 1)
			{
				RectangleF ra = ClientRectangle;
				// Inflate(-3, 0) keeps a 3-pixel strip at each side out of the hit area, and the
				// rectangle is moved up by the scroll amount to match what is painted.
				ra.Y += m_fCorner + m_fBorderTop + start;
				ra.Height = range;
				ra.Offset(0, -m_fScrollAmount);
				ra.Inflate(-3, 0);
				if (ra.Contains(pt.X, pt.Y))
				{
					// Undoes the scroll shift so the reported top and bottom are in unscrolled
					// coordinates, matching the band case.
					ra.Offset(0, m_fScrollAmount);
					ha = HitArea.Inside;
					top = ra.Top;
					bottom = ra.Bottom;
					level = 0;
				}
			}
			else
			{
				float y = start;
				float top1 = 0;
				float bottom1 = 0;
				for (int i = 0; i < nCount; i++)
				{
					BandInfo band = bands[i];
					RectangleF ra = ClientRectangle;
					// The grab bar occupies the first Thickness pixels of band i. Clicking it
					// resizes the section above it, band i-1.
					ra.Y = y;
					ra.Height = band.Thickness;
					ra.Offset(0, -m_fScrollAmount);
					top1 = ra.Bottom;
					if (ra.Contains(pt))
					{
						level = i;
						return HitArea.Button;
					}
					y += band.Thickness;
					y += (m_bDynaSize ? band.DynaLen : band.Len) * DesignerOptions.dpiY;
					bottom1 = y;
					// The strip covers the last 5 pixels of the band body.
					ra.Y = y - 5;
					ra.Height = 5;
					ra.Offset(0, -m_fScrollAmount);
					if (ra.Contains(pt))
					{
						level = i;
						return HitArea.Size;
					}
					// top1 is the scrolled bar bottom, so the scroll amount is added back before
					// the Inside rectangle is offset by it.
					ra.Y = top1 + m_fScrollAmount;
					ra.Height = bottom1 - ra.Y;
					ra.Offset(0, -m_fScrollAmount);
					if (ra.Contains(pt))
					{
						level = i;
						top = top1 + m_fScrollAmount;
						bottom = ra.Bottom + m_fScrollAmount;
						return HitArea.Inside;
					}
				}
			}
			return ha;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point clickPoint = Point.Empty;
				clickPoint.X = e.X;
				clickPoint.Y = e.Y;

				// Reset on every left press so that a stale index cannot drive the drag code in
				// OnMouseMove or OnMouseUp.
				capturedBandIndex = -1;
				float top;
				float bottom;
				int level;

				// check for start of drag operations
				HitArea ha = HitTest(clickPoint, out top, out bottom, out level);
				switch (ha)
				{
					case HitArea.Nothing:
						break;
					case HitArea.Button:
						// A bar can only be dragged when the section above it can be resized,
						// which excludes level 0.
						if (level > -1 && this.CanResizeUpperSection(level))
						{
							buttonClickPoint = clickPoint;
							// A second click of a double click releases the capture and starts no
							// drag. OnDoubleClick handles that gesture instead.
							if ( e.Clicks > 1 )
							{
								if ( Capture )
									Capture = false;
								break;
							}
							// startY stays fixed for the total delta reported on release, while
							// buttonClickPoint advances with each applied move.
							startY = clickPoint.Y;
							capturedBandIndex = level;
							Capture = true;
						}
						break;
					case HitArea.Size:
						if (otu == null) break;

						PointToScreen(clickPoint);
						// The Size strip raises SizeBand only for bands after the first, with a
						// change of 0 and the final flag set to true.
						if (level > 0)
						{
							otu(this, new SizeBandEventArgs(level, clickPoint, 0, true));
						}
						break;
					case HitArea.Inside:
						// A tracking object receives the unscrolled band body bounds and its
						// index.
						new HandleVSelectionTracking(this, top, bottom, level);
						break;
				}
			}
		}

		/// <summary>
		/// Bar i sits between sections i-1 and i, so this checks section level-1. Parent must be a
		/// ReportDesignerView, because the direct cast throws otherwise.
		/// </summary>
		private bool CanResizeUpperSection(int level)
		{
			if (level < 1)
				return false;

			var view = (ReportDesignerView)Parent;

			if (view.Report == null || view.Report.Sections.Count < level)
				return false;

			var section = view.Report.Sections[level - 1];

			var canResize = AllowSectionResize(view, section);

			if (canResize && section != null)
				canResize = view.DesignSurfaceView.IsSectionExpanded(section);

			return canResize;
		}

		/// <summary>
		/// Unlike CanResizeUpperSection, this checks the section at level itself, accepts level 0,
		/// and also requires a nonzero Height.
		/// </summary>
		private bool CanResizeCurrentSection(int level)
		{
			if (level < 0)
				return false;

			var view = (ReportDesignerView)Parent;

			if (view.Report == null || view.Report.Sections.Count < level)
				return false;

			var section = view.Report.Sections[level];

			if (section == null)
				return false;

			var canResize = AllowSectionResize(view, section);
			if (canResize)
				canResize = section.Height != 0 && view.DesignSurfaceView.IsSectionExpanded(section);
			return canResize;
		}

		/// <summary>
		/// Resizing is refused when the view, component or report is missing, or when the
		/// inheritance service marks the component InheritedReadOnly. With no service, resizing is
		/// allowed.
		/// </summary>
		private static bool AllowSectionResize(ReportDesignerView view, IComponent component)
		{
			if (view == null || component == null || view.Report == null)
				return false;
			var srv = view.InheritanceService;
			if (srv != null && InheritanceAttribute.InheritedReadOnly.Equals(srv.GetInheritanceAttribute(component)))
				return false;
			return true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// if left button is down
			if (e.Button == MouseButtons.Left)
			{
				Point clickPoint = new Point(e.X, e.Y);

				// if dragging a band, change the band thickness
				if (Capture && capturedBandIndex > 0)
				{
					// Moves of 3 pixels or less from the last applied point are ignored. This
					// keeps a plain click from changing the band.
					if (Math.Abs(clickPoint.Y - buttonClickPoint.Y) > 3)
					{
						// resize the band above
						float change = buttonClickPoint.Y - clickPoint.Y;
						BandInfo bandAbove = Bands[capturedBandIndex - 1];
						float length = bandAbove.Len - change / DesignerOptions.dpiY;

						if (length < 0)
						{
							length = 0;
						}
						bandAbove.Len = length;

						// The reference point is moved forward so the next move reports only its
						// own increment. SizeBand receives that increment, with the final flag set
						// to false.
						buttonClickPoint.Y = clickPoint.Y;
						Invalidate();
						if (otu != null)
						{
							PointToScreen(clickPoint);
							otu(this, new SizeBandEventArgs(capturedBandIndex, clickPoint, (int)change, false));
						}
					}
					return;
				}

				float top;
				float bottom;
				int level;

				HitArea ha = HitTest(clickPoint, out top, out bottom, out level);
				// While hovering, only a grab bar over a resizable section sets the arrow cursor.
				// Enum values that are not listed fall to the default branch.
				switch (ha)
				{
					case HitArea.Nothing:
					case HitArea.Inside:
						break;

					case HitArea.Button:
						if (CanResizeUpperSection(level))
							Cursor.Current = Cursor = Cursors.Arrow;
						break;

					case HitArea.Size:
						break;

					default:
						Cursor = Cursors.Arrow;
						Cursor.Current = Cursor;
						break;
				}
			}
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);

			// EventArgs carries no position, so the current cursor position is converted into
			// client coordinates.
			var clickPoint = PointToClient(Cursor.Position);
			var captureBandIndex = -1;
			float top;
			float bottom;
		
			var ha = HitTest(clickPoint, out top, out bottom, out captureBandIndex);
			if (HitArea.Button == ha && captureBandIndex >= 0)
			{
				if (this.CanResizeCurrentSection(captureBandIndex) && otv != null)
				{
					// Reports a change of 0 with the flag set to true for the section under the
					// double-clicked bar.
					otv(this, new BandSizeEndEventArgs(captureBandIndex, 0, true));
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (Capture)
				{
					Capture = false;

					// if a band was being dragged, send the band sizing end message
					if (capturedBandIndex > 0)
					{
						// This is the total movement since the press, positive when the mouse
						// moved up.
						float change = startY - e.Y;

						// send the band sizing event
						if (otv != null)
						{
							otv(this, new BandSizeEndEventArgs(capturedBandIndex, change));
						}
					}
				}
			}
			else
			{
				// Releasing any other button just drops the capture, and no event is raised.
				if (Capture)
				{
					Capture = false;
				}
			}
		}

		#endregion

		#region Events
		internal event SizeBandEventHandler SizeBand
		{
			// Handlers are stored in otu and otv, which the mouse handlers invoke directly after a
			// null check.
			add { otu += value; }
			remove { otu -= value; }
		}

		internal event BandSizeEndEventHandler BandSizeEnd
		{
			add { otv += value; }
			remove { otv -= value; }
		}
		#endregion

		#region Paint
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			var reportDesignView = this.Parent as ReportDesignerView;
			if (reportDesignView != null)
			{
				if (reportDesignView.DesignSurfaceView != null)
				{
					reportDesignView.DesignSurfaceView.UpdateCachedSurfaceItems();
				}
			}

			Graphics g = e.Graphics;
			RectangleF canvas = ClientRectangle;
			// Both margins are converted to zoomed pixels, and top also includes the top border.
			float top = m_fMarginTop * DesignerOptions.dpiY * m_fZoomFactor + m_fBorderTop;
			float bottom = m_fMarginBottom * DesignerOptions.dpiY * m_fZoomFactor;
			float nCount = 0;
			float nIndex = 1;

			RectangleF rcInvalid = canvas; // maximum rc we'd modify

			switch (m_puUnits)
			{
				case Units.Centimeters:
				case Units.Inches:
					rcInvalid.X += 2;
					rcInvalid.Width = canvas.Width - 4;
					break;
				default:
					break;
			}

			float fRange = TotalRange();
			int iItemsRange = (int)(fRange * DesignerOptions.dpiY * m_fZoomFactor); // top & bottom give the presumable height

			// The painted height is the borders, both margins and the zoomed item range added
			// together.
			rcInvalid.Height = m_fBorderTop + top + iItemsRange + bottom + m_fBorderBottom;

			// Keep the first background rect separate
			RectangleF rectBack1 = rcInvalid;
			rectBack1.Height = rcInvalid.Height - m_fBorderBottom - m_fBorderTop;
			rectBack1.Inflate(-2, 0);

			// Set the clipping region so that we don't draw a
			// double border on the canvas
			RectangleF rc1 = rcInvalid;
			rc1.Inflate(-2, 0);
			// Drawing is limited to 2 pixels inside each side. SetClip at the end restores the
			// full client area.
			g.IntersectClip(rc1);

			// Repaint the ruler backcolor
			using (SolidBrush bkBrush = new SolidBrush(marginColor))
			{
				g.FillRectangle(bkBrush, rectBack1.X, m_fBorderTop, rectBack1.Width, rectBack1.Height - m_fBorderTop);

				// Now draw the items
				int nCount1 = bands.Count;
				// With no bands, the top margin is filled and ticked upward from its bottom edge,
				// so labels count outward from where the range starts.
				if (nCount1 == 0)
				{
					rectBack1.Offset(0, -m_fScrollAmount);
					RectangleF rc2 = rectBack1;
					rc2.Height = top;
					g.FillRectangle(bkBrush, rc2);
					PaintBand(g, rc2, true);
				}

				rectBack1.Y += top;
				rectBack1.Height = rectBack1.Height - (bottom + top);
				RectangleF rc = rectBack1;
				rc.Height = iItemsRange;

				if (nCount1 == 0)
				{
					// Draw the bottom bg
					RectangleF rectBack2 = rectBack1;
					rectBack2.Y = rectBack2.Bottom;
					rectBack2.Height = bottom;
					g.FillRectangle(bkBrush, rectBack2);

					// The rest we leave untouched
					PaintBand(g, rc, false, ref nCount, ref nIndex);
					PaintBand(g, rectBack2, false, ref nCount, ref nIndex);
				}
				else
				{
					// There are two passes. The first fills each band body and any intersecting
					// selection. The second draws the grab bars, highlights and ticks on top of
					// those fills.
					RectangleF rcRange = rc;
					float y = rcRange.Top;
					for (int i = 0; i < nCount1; i++)
					{
						BandInfo band = bands[i];
						y = y + band.Thickness;
						rc.Y = y;
						float fBandLen = m_bDynaSize ? band.DynaLen : band.Len;
						rc.Height = fBandLen * DesignerOptions.dpiY;
						rc.Offset(0, -m_fScrollAmount);

						using (Brush barBrush = new SolidBrush(rulerBackColor)) // draw the band section
							g.FillRectangle(barBrush, rc);

						if (this.Selection != RectangleF.Empty && rc.IntersectsWith(this.Selection))
						{
							using (Brush brush = new SolidBrush(selectionColor)) // draw the band section
								g.FillRectangle(brush, this.Selection);
						}
						y = y + rc.Height;
					}

					//Redo to draw the markers in the center corresponding to band
					rc = rcRange;
					y = rcRange.Top;
					using (var highlights = new SolidBrush(backColor))
					using (Brush hlBrush = new SolidBrush(ControlPaint.Light(selectionColor)))
					{
						for (int i = 0; i < nCount1; i++)
						{
							BandInfo band = bands[i];
							rc.Y = y;
							rc.Height = band.Thickness;
							rc.Offset(0, -m_fScrollAmount);

							// Stripes are shown when either section next to the bar can be
							// resized.
							bool canResize = this.CanResizeUpperSection(i) || this.CanResizeCurrentSection(i);
							DrawVBandGrabHandle(g, highlights, rc, canResize);

							y += band.Thickness;
							rc.Y = y;

							float fBandLen1 = m_bDynaSize ? band.DynaLen : band.Len;
							float midLen = fBandLen1 * DesignerOptions.dpiY;
							rc.Height = midLen;
							rc.Offset(0, -m_fScrollAmount);
							// The last band's tick area is stretched to the full item height so
							// the ticks run on past it.
							if (i == nCount1 - 1)
							{
								rc.Height = rcRange.Height;
							}

							// Highlight ranges are keyed by band index. Their Start and Length are
							// scaled by dpiY and zoom and offset from the top of the band body.
							foreach (KeyValuePair<int, HighlightRange> area in _hightlightAreas)
							{
								if (area.Key == i)
								{
									var newRc = rc;
									newRc.Y += area.Value.Start * DesignerOptions.dpiY * m_fZoomFactor;
									newRc.Height = area.Value.Length * DesignerOptions.dpiY * m_fZoomFactor;
									g.FillRectangle(hlBrush, newRc);
								}
							}

							// This overload starts each band's labels at 0 and its tick counter at
							// 1.
							PaintBand(g, rc, false);

							y += midLen;
						}
					}
				}
				g.SetClip(ClientRectangle);
				bkBrush.Dispose();
			}
		}

		private void PaintBand(Graphics g, RectangleF rc, bool above)
		{
			float tmp = 0;
			float tmp1 = 1;
			PaintBand(g, rc, above, ref tmp, ref tmp1);
		}

		/// <summary>
		/// The method steps from roundStart toward startpoint by ticksize, drawing ticks until tick
		/// reaches m_nTicksPerUnit, then steps again and draws the increased label. When a step
		/// would pass the end, it saves label and tick in the refs and returns so a following call
		/// can continue. For example, with a top of 100, a height of 30 and a ticksize of 12, it
		/// draws marks at 112 and 124 and then returns with tick 3.
		/// </summary>
		private void PaintBand(Graphics g, RectangleF rc, bool above, ref float tmp1, ref float tmp2)
		{
			RectangleF rc1 = rc;
			float ticksize;

			switch (m_puUnits)
			{
				case Units.Centimeters:
					// At 96 DPI and zoom 1, one centimetre is about 37.8 pixels, so each of the 4
					// steps is about 9.45 pixels.
					ticksize = 100f * g.DpiY / 254f * m_fZoomFactor / m_nTicksPerUnit; // In cms; 1 cm = 100/254f inches (g.DpiY is inches)
					break;
				case Units.Inches:
					ticksize = g.DpiY * m_fZoomFactor / m_nTicksPerUnit; // One inch;
					break;
				case Units.Document:
					ticksize = g.DpiY * m_fZoomFactor / m_nTicksPerUnit; // One inch for document
					break;
				case Units.Pixels:
					ticksize = g.DpiY * m_fZoomFactor / m_nTicksPerUnit; // the screen DPi
					break;
				default:
					ticksize = 1; // In pixels
					break;
			}

			// Marks are drawn in the right half of rc. Short marks are 3 pixels wide from
			// centre-1, and long marks are 6 pixels wide from centre-2.
			RectangleF rc3 = Rectangle.Empty;
			rc3.X = (rc1.Left + rc1.Right) / 2;
			rc3.Y = rc1.Y;
			rc3.Width = rc1.Right - rc3.X;
			rc3.Height = rc1.Height;

			RectangleF rc5 = rc3;
			rc3.X -= 1;
			rc3.Width = 3;
			rc5.X -= 2;
			rc5.Width = 6;
			float roundStart, startpoint;

			roundStart = above ? rc1.Bottom : rc1.Top;
			startpoint = above ? rc1.Top : rc1.Bottom;

			float label = tmp1;
			float tick = tmp2;

			using (SolidBrush solidBrush = new SolidBrush(textColor))
			{
				while (above ? roundStart > startpoint : roundStart < startpoint)
				{
					while (tick < m_nTicksPerUnit)
					{
						roundStart += above ? -ticksize : ticksize;
						if (above ? roundStart < startpoint : roundStart > startpoint)
						{
							tmp1 = label;
							tmp2 = tick;
							return;
						}
						// When ticks are 2 pixels or smaller, their positions still advance but
						// nothing is drawn.
						if (ticksize > 2) // don't draw if too small
						{
							RectangleF rcMark = m_nLargeTickPerTick != tick ? rc3 : rc5;
							rcMark.Y = (int)roundStart;
							rcMark.Height = 1;
							g.FillRectangle(solidBrush, rcMark);
						}
						tick++;
					}

					roundStart += above ? -ticksize : ticksize;
					if (above ? roundStart < startpoint : roundStart > startpoint)
					{
						tmp1 = label;
						tmp2 = tick;
						return;
					}

					label += m_nUnitsIncrement;
					tick = 1;
					if (above ? roundStart >= startpoint : roundStart <= startpoint)
					{
						string val = string.Format("{0}", label);
						float x = (rc1.Left + rc1.Right) / 2 + 1;
						// The label is placed so its text sits roughly centred on the unit line.
						float y = roundStart - (this.Font.Height - 1) / 2;
						using (var format = (StringFormat.GenericDefault.Clone() as StringFormat))
						{
							format.Alignment = StringAlignment.Center;
							format.LineAlignment = StringAlignment.Near;
							format.FormatFlags |= StringFormatFlags.NoWrap;
							g.DrawString(val, Font, solidBrush, x, y, format);
						}
					}
				}
			}
			tmp1 = label;
			tmp2 = tick;
		}

		private void DrawVBandGrabHandle(Graphics g, Brush barBrush, RectangleF rc, bool drawGrab)
		{
			g.FillRectangle(barBrush, rc);

			// draw 3D border
			DrawBorder3D(g, rc);

			// grip -> stripes for indicating the draggable area
			if (drawGrab == false)
			{
				return;
			}

			// Two pairs of stripes, each a dark line and then a light line shifted 1 pixel right,
			// are placed at centre-2 to centre+2.
			float barWidth = rc.Width;
			rc.X += 2;
			rc.Width = barWidth - 5;
			rc.Y = (rc.Bottom + rc.Top) / 2 - 2;
			rc.Height = 1;
			g.FillRectangle(SystemBrushes.ControlDarkDark, rc);
			rc.Offset(0, 1);
			rc.X++;
			rc.Width = barWidth - 6;
			g.FillRectangle(SystemBrushes.ControlLightLight, rc);

			float newX = rc.X - 1;
			rc.X = newX;
			rc.Width = barWidth - 5;

			rc.Offset(0, 2);
			g.FillRectangle(SystemBrushes.ControlDarkDark, rc);
			rc.Offset(0, 1);
			rc.X++;
			rc.Width = barWidth - 6;
			g.FillRectangle(SystemBrushes.ControlLightLight, rc);
		}
		#endregion
		private static void DrawBorder3D(Graphics g, RectangleF bounds)
		{
			using (Pen pen = new Pen(SystemColors.ControlLightLight))
			{
				g.DrawLine(pen, bounds.X, bounds.Bottom, bounds.X, bounds.Y);
				g.DrawLine(pen, bounds.X, bounds.Y, bounds.Right, bounds.Y);
			}
			using (Pen pen = new Pen(SystemColors.ControlDark))
			{
				// The dark edges are pulled in by 1 and 0.5 pixels so they stay inside bounds. The
				// light edges run along the left and top.
				float x = bounds.Right - 1f;
				float y = bounds.Bottom - 0.5f;
				g.DrawLine(pen, bounds.X, y, x, y);
				g.DrawLine(pen, x, y, x, bounds.Y);
			}
		}

		public VRuler()
		{
			// Bands start empty, so TotalRange, HitTest and OnPaint use the single-range path
			// until bands are added.
			bands = new List<BandInfo>();
			buttonClickPoint = Point.Empty;
		}
	}
}
