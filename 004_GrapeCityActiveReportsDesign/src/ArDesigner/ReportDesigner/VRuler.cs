/*
 * Draws a vertical ruler beside the report design surface and turns mouse input on it into band
 * resizing and vertical selection. The ruler is split into bands, each made of a grab-handle strip
 * of Thickness pixels followed by a content area of Len (or DynaLen when m_bDynaSize is set)
 * scaled by Globals.dpiY. HitTest maps a point to a band's handle, its 5-pixel lower edge or its
 * content, and the mouse handlers act on that result. A drag runs in order: OnMouseDown records
 * the start and captures the mouse, OnMouseMove changes the upper band's Len and raises SizeBand,
 * and OnMouseUp releases capture and raises BandSizeEnd with the total offset. OnPaint fills
 * margins and bands, draws grab handles and highlighted ranges, and calls PaintBand for ticks and
 * unit labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ComponentModelDesigner =  System.ComponentModel.Design;
using CalroRenamics.Globalization;
using GrapeCity.ActiveReports.SectionReportModel;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal class VRuler : Ruler
	{
		#region Fields

		private const int RULERSIZE_THRESHOLD = 3;
		/// <summary>
		/// Index of the band whose handle is being dragged; each left press resets it to -1, and
		/// only values above 0 drive resizing because the handle resizes the band at index - 1.
		/// </summary>
		private int capturedBandIndex;
		protected float m_fBorderBottom;
		protected float m_fBorderTop;
		protected float m_fMarginBottom;
		protected float m_fMarginTop;
		/// <summary>
		/// Y of the press that started the drag; OnMouseUp subtracts the release Y from it to give
		/// BandSizeEnd the whole drag offset.
		/// </summary>
		private float startY;

		#endregion Fields

		/// <summary>
		/// Ordered top to bottom; HitTest and OnPaint stack the bands in this order, so list
		/// position decides screen position.
		/// </summary>
		protected IList<BandInfo> bands = new List<BandInfo>();

		/// <summary>
		/// Point where the last drag step was applied; OnMouseMove moves it after each step, so
		/// every SizeBand event carries only the increment since the previous one.
		/// </summary>
		protected Point buttonClickPoint = Point.Empty;		//_click point

		#region Properties (6)

		/// <summary>
		/// This is the unit the ruler uses: centimeters, Inches, Document
		/// Pixesls.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Units Units
		{
			get { return m_puUnits; }
			// Sets tick layout per unit: Inches gives 8 ticks per inch with the large tick at the
			// 4th and labels rising by 1; Document keeps that layout but labels rise by 300 per
			// inch; Pixels by dpiY per inch; Centimeters uses 4 ticks per cm with the large tick
			// at the 2nd.
			set {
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
						m_nUnitsIncrement = (int)Globals.dpiY;
						break;
				}

				Invalidate();
			}
		}

		public IList<BandInfo> Bands
		{
			get { return bands; }
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float MarginTop
		{
			get	{ return m_fMarginTop; }
			set	{ m_fMarginTop = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float MarginBottom
		{
			get	{ return m_fMarginBottom; }
			set	{ m_fMarginBottom = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float BorderTop
		{
			get	{ return m_fBorderTop; }
			set	{ m_fBorderTop = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float BorderBottom
		{
			get	{ return m_fBorderBottom; }
			set	{ m_fBorderBottom = value; }
		}

		#endregion Properties

		internal event SizeBandEventHandler SizeBand;

		internal event BandSizeEndEventHandler BandSizeEnd;

		#region Methods

		/// <summary>
		/// Sums each band's content length times dpiY plus its handle Thickness; with no bands it
		/// falls back to m_fRange.
		/// </summary>
		private float TotalRange()
		{
			float num = 0f;
			int count = bands.Count;
			if (count == 0)
			{
				return m_fRange;
			}
			for (int i = 0; i < count; i++)
			{
				BandInfo bandInfo = bands[i];
				num += ((m_bDynaSize ? bandInfo.DynaLen : bandInfo.Len) * Globals.dpiY);
				num += bandInfo.Thickness;
			}
			return num;
		}


		/// <summary>
		/// Walks the bands from the top margin and border offset, testing each band's handle
		/// (Button), the last 5 pixels of its content (Size), then the span from the handle's
		/// bottom to the band's end (Inside), and returns the first match with its index. Example:
		/// first band Thickness 10, Len 1, dpiY 96, zero offset and scroll gives handle 0-10, Size
		/// 101-106, Inside 10-106, so y 50 is Inside with top 10 and bottom 106, and y 103 is Size
		/// because it is tested first.
		/// </summary>
		internal HitArea HitTest(Point pt, out float top, out float bottom, out int band)
		{
			HitArea hitArea = HitArea.Nothing;
			top = 0f;
			bottom = 0f;
			band = 0;
			float num = (float)(m_fMarginTop * Globals.dpiY) * m_fZoomFactor + m_fBorderTop;
			float num2 = (float)(m_fRange * Globals.dpiY) * m_fZoomFactor;
			int count = bands.Count;
			if (count < 1)
			{
				RectangleF clientRectangle = ClientRectangle;
				clientRectangle.Y += m_fCorner + m_fBorderTop + (float)num;
				clientRectangle.Height = num2;
				// The rectangle is shifted by the scroll amount only for the containment test and
				// shifted back, so top and bottom come out in unscrolled coordinates.
				clientRectangle.Offset(0f, -m_fScrollAmount);
				clientRectangle.Inflate(-3f, 0f);
				if (clientRectangle.Contains((float)pt.X, (float)pt.Y))
				{
					clientRectangle.Offset(0f, m_fScrollAmount);
					hitArea = HitArea.Inside;
					top = clientRectangle.Top;
					bottom = clientRectangle.Bottom;
					band = 0;
				}
			}
			else
			{
				float num4 = (float)num;
				float num5 = 0f;
				float num6 = 0f;
				for (int i = 0; i < count; i++)
				{
					BandInfo bandInfo = bands[i];
					RectangleF clientRectangle;
					clientRectangle = ClientRectangle;
					clientRectangle.Y = num4;
					clientRectangle.Height = (float)bandInfo.Thickness;
					clientRectangle.Offset(0f, -m_fScrollAmount);
					num5 = clientRectangle.Bottom;
					if (clientRectangle.Contains(pt))
					{
						band = i;
						return HitArea.Button;
					}
					num4 += bandInfo.Thickness;
					num4 += (m_bDynaSize ? bandInfo.DynaLen : bandInfo.Len) * Globals.dpiY;
					num6 = num4;
					clientRectangle.Y = num4 - 5f;
					clientRectangle.Height = 5f;
					clientRectangle.Offset(0f, -m_fScrollAmount);
					if (clientRectangle.Contains(pt))
					{
						band = i;
						return HitArea.Size;
					}
					// num5 is a scrolled position and num6 is not, so the scroll is added back
					// before taking the height and removed again for the test.
					clientRectangle.Y = num5 + m_fScrollAmount;
					clientRectangle.Height = num6 - clientRectangle.Y;
					clientRectangle.Offset(0f, -m_fScrollAmount);
					if (clientRectangle.Contains(pt))
					{
						band = i;
						top = num5 + m_fScrollAmount;
						bottom = clientRectangle.Bottom + m_fScrollAmount;
						return HitArea.Inside;
					}
				}
			}
			return hitArea;
		}


		/// <summary>
		/// Left presses only: a handle press starts a drag if the section above can be resized, a
		/// press on a band's lower edge raises SizeBand for bands after the first, and a content
		/// press constructs a HandleVSelectionTracking with the content bounds and band index.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point pt = Point.Empty;
				pt.X = e.X;
				pt.Y = e.Y;

				capturedBandIndex = -1;
				float num = 0f;
				float num2 = 0f;
				int num3 = 0;
				switch (HitTest(pt, out num, out num2, out num3))
				{
					case HitArea.Nothing:
						break;
					case HitArea.Button:
						if (num3 > -1 && CanResizeUpperSection(num3))
						{
							buttonClickPoint = pt;
							// A second click drops capture instead of starting a drag;
							// OnDoubleClick handles the double click itself.
							if (e.Clicks > 1)
							{
								if (Capture)
								{
									Capture = false;
								}
							}
							else
							{
								// single click. Prepare for capturing and moving the band rectangle
								startY = pt.Y;
								capturedBandIndex = num3;
								Capture = true;
							}
						}
						break;
					case HitArea.Size:
						if (SizeBand != null)
						{
							PointToScreen(pt);
							if (num3 > 0)
							{
								SizeBand(this, new SizeBandEventArgs(num3, pt, 0, true));
							}
						}
						break;
					case HitArea.Inside:
						new HandleVSelectionTracking(this, num, num2, num3);
						break;
				}
			}
		}

		/// <summary>
		/// Band i's handle resizes section i - 1, so this needs band &gt;= 1, a loaded report, a
		/// section index in range, AllowSectionResize, and the upper section currently expanded.
		/// </summary>
		private bool CanResizeUpperSection(int band)
		{
			if (band < 1) return false;

			var view = ((ReportDesignerViewControl)Parent);
			if (view.Report == null || view.Report.Sections.Count < band) return false;

			var section = view.Report.Sections[band - 1];
			bool result = AllowSectionResize(view, section);

			if (result && section != null)
			{
				// that means that we can resize main section, so we also need to check if it's expanded
				result = view.DesignSurfaceView.IsSectionExpanded(section);
			}

			return result;
		}

		/// <summary>
		/// Used for double-click toggling of band's own section; a section of height 0 that is not
		/// expanded cannot be toggled, while an expanded one may be shrunk to 0.
		/// </summary>
		private bool CanResizeCurrentSection(int band)
		{
			if (band < 0) return false;

			var view = ((ReportDesignerViewControl)Parent);
			if (view.Report == null || view.Report.Sections.Count < band) return false;

			var section = view.Report.Sections[band];
			if (section == null) return false;

			bool result = AllowSectionResize(view, section);

			if (result)
			{
				// we should check if its height > 0 because we can't expand it to 0 but we can reduce it to zero if its already expanded
				result = section.Height != 0 || view.DesignSurfaceView.IsSectionExpanded(section);
			}

			return result;
		}

		/// <summary>
		/// Refuses null arguments, sections with any inheritance level other than NotInherited, and
		/// the Detail section when the report is a master report.
		/// </summary>
		private static bool AllowSectionResize(ReportDesignerViewControl view, IComponent section)
		{
			if (view == null || section == null || view.Report == null)
				return false;

			var isf = view.InheritanceService;
			if (
				isf != null && isf.GetInheritanceAttribute(section).InheritanceLevel != InheritanceLevel.NotInherited ||
				section is Detail && view.Report.MasterReport)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// While a drag is captured with a band index above 0, moves of more than 3 pixels apply a
		/// step and return before any hover handling; otherwise the hover target decides the
		/// cursor.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Handle the case where we are capturing and the user slides to outside the ruler.
				Point pt = new Point(e.X, e.Y);
				if (Capture)
				{
					if (capturedBandIndex > 0)
					{
						if (Math.Abs(pt.Y - buttonClickPoint.Y) > 3)
						{
							// Positive when moving up. Example: dpiY 96, dragging down 48 pixels
							// gives dySlide -48, so the upper band's Len grows by 0.5 and never
							// drops below 0; SizeBand gets the delta truncated to int.
							float dySlide = buttonClickPoint.Y - pt.Y;
							BandInfo band = this.Bands[capturedBandIndex - 1];
							var newLen = (float)band.Len - dySlide / Globals.dpiY;
							if (newLen < 0) newLen = 0;
							band.Len = newLen;
							buttonClickPoint.Y = pt.Y;
							Invalidate();
							if (SizeBand != null)
							{
								PointToScreen(pt);
								SizeBand(this, new SizeBandEventArgs(capturedBandIndex, pt, (int)dySlide, false));
							}
						}
						return;
					}
				}

				float num = 0f;
				float num2 = 0f;
				int num3 = 0;
				HitArea hitArea = HitTest(pt, out num, out num2, out num3);
				switch (hitArea)
				{
					case HitArea.Nothing:
					case HitArea.Inside:
						break;
					case HitArea.Button:
						// Over a resizable handle the arrow cursor is set on both the control and
						// the current cursor.
						if (!CanResizeUpperSection(num3)) break;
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


		/// <summary>
		/// Reads the cursor position instead of event data, and on a handle raises BandSizeEnd with
		/// the toggle flag for that band's own section, not the one above it.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			Point point = PointToClient(Cursor.Position);
			int num = -1;
			float num2 = 0f;
			float num3 = 0f;
			switch (HitTest(point, out num2, out num3, out num))
			{
				case HitArea.Button:
					// handle double click on upper section upper border to maximaze/minimize it
					if (num >= 0 && CanResizeCurrentSection(num) && BandSizeEnd != null)
					{
						BandSizeEnd(this, new BandSizeEndEventArgs(num, 0f, true));
					}
					break;
				case HitArea.Nothing:
				case HitArea.Inside:
				case HitArea.Size:
					break;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (Capture)
				{
					Capture = false;
					if (capturedBandIndex > 0)
					{
						// Total offset of the whole drag, positive when the handle ended above
						// where it started.
						float dySlide = startY - e.Y;
						if (BandSizeEnd != null)
						{
							BandSizeEnd(this, new BandSizeEndEventArgs(capturedBandIndex, dySlide));
						}
					}
				}
			}
			else if (Capture)
			{
				Capture = false;
			}
		}


		/// <summary>
		/// Margins are converted to pixels as inches times dpiY times zoom, with the top border
		/// added to the top margin. With no bands the top margin ticks run upward from the content
		/// and the content and bottom margin share the running number and tick count, so numbering
		/// continues. With bands, a first pass fills each content area and overlays Selection where
		/// it meets, and a second pass draws handles, highlight ranges and ticks that restart at
		/// each band.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			var ctl = Parent as ReportDesignerViewControl;
			if (ctl != null)
			{
				if (ctl.DesignSurfaceView != null)
				{
					// Refreshes the design surface's cached items before anything is drawn.
					ctl.DesignSurfaceView.UpdateCachedSurfaceItems();
				}
			}
			Graphics paintArgsGraphics = pe.Graphics;
			RectangleF clientRectangle = this.ClientRectangle;
			var num = (float)(m_fMarginTop * Globals.dpiY) * m_fZoomFactor + m_fBorderTop;
			var num2 = (float)(m_fMarginBottom * Globals.dpiY) * m_fZoomFactor;
			float num3 = 0f;
			float tick = 1f;
			RectangleF rectangleF = clientRectangle;
			switch (m_puUnits)
			{
				case Units.Centimeters:
				case Units.Inches:
					// Only Centimeters and Inches narrow the ruler by 2 pixels on each side.
					rectangleF.X += 2f;
					rectangleF.Width = clientRectangle.Width - 4f;
					break;
			}
			int num4 = (int)(TotalRange() * Globals.dpiY * m_fZoomFactor);
			rectangleF.Height = m_fBorderTop + num + num4 + num2 + m_fBorderBottom;
			RectangleF paint = rectangleF;
			paint.Height = (rectangleF.Height - m_fBorderBottom) - m_fBorderTop;
			paint.Inflate(-2f, 0f);
			RectangleF clip = rectangleF;
			clip.Inflate(-2f, 0f);
			// Confines all later drawing to the ruler's vertical extent, inset 2 pixels; the clip
			// is reset at the end.
			paintArgsGraphics.IntersectClip(clip);
			SolidBrush MarginBrush = new SolidBrush(marginColor);
			paintArgsGraphics.FillRectangle(MarginBrush, paint.X, m_fBorderTop, paint.Width, paint.Height - m_fBorderTop);
			int count = bands.Count;
			if (count == 0)
			{
				paint.Offset(0f, -m_fScrollAmount);
				RectangleF paint2 = paint;
				paint2.Height = num;
				paintArgsGraphics.FillRectangle(MarginBrush, paint2);
				PaintBand(paintArgsGraphics, paint2, true);
			}
			paint.Y += num;
			paint.Height -= num2 + num;
			RectangleF rc = paint;
			rc.Height = num4;
			if (count == 0)
			{
				RectangleF paint2 = paint;
				paint2.Y = paint2.Bottom;
				paint2.Height = num2;
				paintArgsGraphics.FillRectangle(MarginBrush, paint2);
				PaintBand(paintArgsGraphics, rc, false, ref num3, ref tick);
				PaintBand(paintArgsGraphics, paint2, false, ref num3, ref tick);
			}
			else
			{
				RectangleF rectangleF3 = rc;
				float y = rectangleF3.Top;
				BandInfo item;
				for (int i = 0; i < count; i++)
				{
					item = bands[i];
					y += item.Thickness;
					rc.Y = y;
					float num6 = (m_bDynaSize ? item.DynaLen : item.Len) * Globals.dpiY;
					rc.Height = num6;
					rc.Offset(0f, -m_fScrollAmount);
					using (SolidBrush solidBrush = new SolidBrush(rulerBackColor))
					{
						paintArgsGraphics.FillRectangle(solidBrush, rc);
					}
					if (Selection != RectangleF.Empty && rc.IntersectsWith(Selection))
					{
						using (Brush selBrush = new SolidBrush(selectionColor))
						{
							paintArgsGraphics.FillRectangle(selBrush, Selection);
						}
					}
					y += num6;
				}
				rc = rectangleF3;
				y = rectangleF3.Top;
				using (SolidBrush brush = new SolidBrush(ControlPaint.LightLight(backColor)))
				{
					using (Brush selBrush = new SolidBrush(ControlPaint.Light(selectionColor)))
					{
						for (int i = 0; i < count; i++)
						{
							item = bands[i];
							rc.Y = y;
							rc.Height = item.Thickness;
							rc.Offset(0f, -m_fScrollAmount);

							// A band's handle shows its grip lines only when it can resize the
							// section above or toggle its own section.
							bool trackInd = !CanResizeUpperSection(i) && !CanResizeCurrentSection(i);
							DrawVBandGrabHandle(paintArgsGraphics, brush, rc, !trackInd);
							y += item.Thickness;
							rc.Y = y;
							float num8 = (m_bDynaSize ? item.DynaLen : item.Len) * Globals.dpiY;
							rc.Height = num8;
							rc.Offset(0f, -m_fScrollAmount);
							// The last band's content is stretched to the full content height so
							// ticks keep going below the last band's end.
							if (i == count - 1)
							{
								rc.Height = rectangleF3.Height;
							}

							//draw highlighted areas
							foreach (var range in this._hightlightAreas)
							{
								if (range.Key == i)
								{
									RectangleF area = rc;
									// Highlight ranges keyed by this band's index are placed Start
									// inches below the content top and sized Length inches, both
									// scaled by dpiY and zoom.
									area.Y += (float)(range.Value.Start * Globals.dpiY * m_fZoomFactor);
									area.Height = (float)(range.Value.Length * Globals.dpiY * m_fZoomFactor);
									paintArgsGraphics.FillRectangle(selBrush, area);
								}
							}

							PaintBand(paintArgsGraphics, rc, false);
							y += num8;
						}
					}
				}
			}
			paintArgsGraphics.SetClip(base.ClientRectangle);
			MarginBrush.Dispose();
		}

		/// <summary>
		/// Starts a fresh count at label 0 and tick 1, discarding where the walk stopped.
		/// </summary>
		private void PaintBand(Graphics g, RectangleF paint, bool reverse)
		{
			var num = 0f;
			float reverseY = 1f;
			PaintBand(g, paint, reverse, ref num, ref reverseY);
		}

		/// <summary>
		/// Steps through the rectangle in tick spacing y, one inch (or one cm, 100*DpiY/254 pixels)
		/// divided by m_nTicksPerUnit; at 96 dpi and zoom 1 that is 12 pixels for Inches and about
		/// 9.45 for Centimeters. Reverse walks from bottom to top. On leaving the rectangle it
		/// stores the label number and tick count in the ref arguments, so the next call continues
		/// the sequence.
		/// </summary>
		private void PaintBand(Graphics g, RectangleF paint, bool reverse, ref float initialNumber,
			ref float tick)
		{
			RectangleF rectangleF = paint;
			float y;
			switch (m_puUnits)
			{
				case Units.Document:
					y = ((float)g.DpiY * m_fZoomFactor) / ((float)m_nTicksPerUnit);
					break;
				case Units.Pixels:
					y = ((float)g.DpiY * m_fZoomFactor) / ((float)m_nTicksPerUnit);
					break;
				case Units.Inches:
					y = ((float)g.DpiY * m_fZoomFactor) / ((float)m_nTicksPerUnit);
					break;
				case Units.Centimeters:
					y = (100f * (float)g.DpiY / 254f * m_fZoomFactor) / ((float)m_nTicksPerUnit);
					break;
				default:
					y = 1f;
					break;
			}
			var rectToDraw = RectangleF.Empty;
			rectToDraw.X = (rectangleF.Left + rectangleF.Right) / 2f;
			rectToDraw.Y = rectangleF.Y;
			rectToDraw.Width = rectangleF.Right - rectToDraw.X;
			rectToDraw.Height = rectangleF.Height;
			var largeTickRect = rectToDraw;
			// Small ticks are 3 pixels wide starting 1 left of the horizontal middle; large ticks
			// are 6 wide starting 2 left of it.
			rectToDraw.X -= 1f;
			rectToDraw.Width = 3f;
			largeTickRect.X -= 2f;
			largeTickRect.Width = 6f;
			float end = (reverse ? rectangleF.Top : rectangleF.Bottom);
			var i = (reverse ? rectangleF.Bottom : rectangleF.Top);
			float number = initialNumber;
			float num5 = tick;
			using (Brush fgBrush = new SolidBrush(textColor))
			{
				while ((reverse ? i > end : i < end))
				{
					// Draws ticks 1 to m_nTicksPerUnit - 1, skipped when spacing is 2 pixels or
					// less; the step after the last of them reaches the unit boundary, which gets
					// a label instead of a tick.
					while (num5 < m_nTicksPerUnit)
					{
						i += (reverse ? -y : y);
						if (reverse ? i < end : i > end)
						{
							initialNumber = number;
							tick = num5;
							return;
						}
						if (y > 2f)
						{
							var new2 = ((m_nLargeTickPerTick == num5) ? largeTickRect : rectToDraw);
							new2.Y = (int)i;
							new2.Height = 1f;
							g.FillRectangle(fgBrush, new2);
						}
						num5 += 1f;
					}

					i += (reverse ? -y : y);
					if (reverse ? i < end : i > end)
					{
						initialNumber = number;
						tick = num5;
						return;
					}

					// The label rises by m_nUnitsIncrement and the tick count restarts at 1 for
					// the next unit.
					number += m_nUnitsIncrement;
					num5 = 1f;
					if ((reverse ? (i >= end) : (i <= end)))
					{
						string text = $"{number}";
						float x = ((rectangleF.Left + rectangleF.Right) / 2f) + 1f;
						// Vertically centres the label text on the boundary position using the
						// font height.
						var y4 = i - ((Font.Height - 1) / 2);
						using (StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat)
						{
							// should be cloned to avoid externals changes
							format.Alignment = StringAlignment.Center;
							format.LineAlignment = StringAlignment.Near;
							format.FormatFlags |= StringFormatFlags.NoWrap;
							g.DrawString(text, Font, fgBrush, x, y4, format);
						}
					}
				}
			}
			initialNumber = number;
			tick = num5;
		}

		/// <summary>
		/// Fills the handle background and, when trackIndic is set, draws two etched grip pairs
		/// around the vertical middle: a dark 1-pixel line with a light line one pixel lower,
		/// starting one pixel further right and one pixel narrower, the second pair two pixels
		/// below the first.
		/// </summary>
		private void DrawVBandGrabHandle(Graphics g, Brush backBrush, RectangleF rc, bool trackIndic)
		{
			g.FillRectangle(backBrush, rc);

			if (!trackIndic) return;

			float width = rc.Width;
			rc.X += 2;
			rc.Width = width - 5;
			rc.Y = (rc.Bottom + rc.Top) / 2f - 2;
			rc.Height = 1;
			g.FillRectangle(SystemBrushes.ControlDarkDark, rc);
			rc.Offset(0, 1);
			rc.X++;
			rc.Width = width - 6;
			g.FillRectangle(SystemBrushes.ControlLightLight, rc);

			float x = rc.X - 1;
			rc.X = x;
			rc.Width = width - 5;
			rc.Offset(0, 2);
			g.FillRectangle(SystemBrushes.ControlDarkDark, rc);

			rc.Offset(0, 1);
			rc.X++;
			rc.Width = width - 6;
			g.FillRectangle(SystemBrushes.ControlLightLight, rc);
		}

		#endregion Methods
	}
}
