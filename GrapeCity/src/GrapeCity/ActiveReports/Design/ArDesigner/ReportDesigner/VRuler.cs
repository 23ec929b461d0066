/*
 * Draws a vertical ruler beside the report design surface and lets the user resize report sections
 * by dragging the strip at the top of each band. Band geometry is kept in `bands`. Each BandInfo
 * has a strip Thickness in pixels and a length in inches, taken from Len or DynaLen. HitTest,
 * OnPaint and TotalRange all walk that list from top to bottom, starting below the top margin and
 * shifted up by m_fScrollAmount. A left press on a strip captures the mouse; OnMouseMove then
 * changes the band above by each drag step and raises SizeBand through xsc, and OnMouseUp reports
 * the whole drag through xsd as BandSizeEnd. With no bands, a single range of length m_fRange is
 * drawn between the page margins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal class VRuler : Ruler
	{
		#region Fields (8)

		/// <summary>
		/// Pixel tolerance used in two places: it insets the empty-ruler hit area on both sides,
		/// and it is the distance a drag must exceed before the band above is resized.
		/// </summary>
		private const int RULERSIZE_THRESHOLD = 3;
		/// <summary>
		/// Index of the strip pressed in OnMouseDown, or -1 when none. Strip i sits at the top of
		/// band i and resizes band i-1, so only values above zero drive a resize.
		/// </summary>
		private int capturedBandIndex;
		/// <summary>
		/// Ordered top to bottom. Lengths are in inches and are turned into pixels by multiplying
		/// by GridSettings2.dpiY; Thickness is already in pixels.
		/// </summary>
		protected IList<BandInfo> bands = new List<BandInfo>();

	/// <summary>
	/// Pointer position last applied to the band length during a drag. OnMouseMove moves it forward
	/// after each step, so every SizeBand event carries only the increment since the previous one.
	/// </summary>
	protected Point buttonClickPoint = Point.Empty;

		/// <summary>
		/// 下エッジの数値
		/// </summary>
	protected float m_fBorderBottom;
		/// <summary>
		/// 上エッジの数値
		/// </summary>
	protected float m_fBorderTop;

		/// <summary>
		///下マージンの数値
		/// </summary>
	protected float m_fMarginBottom;
		/// <summary>
		///上マージンの数値
		/// </summary>
	protected float m_fMarginTop;

		/// <summary>
		/// Y of the original press. OnMouseUp uses it to report the whole drag distance rather than
		/// the last increment.
		/// </summary>
		private float startY;

		/// <summary>
		/// Backing delegate for SizeBand; xsd plays the same role for BandSizeEnd.
		/// </summary>
		private SizeBandEventHandler xsc;

		#endregion Fields 

		#region Properties

		public Units Units
		{
			get
			{
				return m_puUnits;
			}
			set
			{
				m_puUnits = value;
				// Picks the tick layout for each unit: ticks per labelled unit, which tick gets
				// the long mark, and how far the label advances per unit. For Inches that is 8
				// ticks, a long mark at the half inch and labels 1, 2, 3. Document labels step by
				// 300 and Pixels by dpiY. A unit not listed keeps the previous values.
				switch( m_puUnits )
				{
					case Units.Inches :
						m_nTicksPerUnit = 8;
						m_nLargeTickPerTick = 4;
						m_nUnitsIncrement = 1;
						break;
					case Units.Document :
						m_nTicksPerUnit = 8;
						m_nLargeTickPerTick = 4;
						m_nUnitsIncrement = 300;
						break;
					case Units.Pixels :
						m_nTicksPerUnit = 8;
						m_nLargeTickPerTick = 4;
						m_nUnitsIncrement = (int)GridSettings2.dpiY;
						break;
					case Units.Centimeters :
						m_nTicksPerUnit = 4;
						m_nLargeTickPerTick = 2;				
						m_nUnitsIncrement = 1;
						break;
				}	
				Invalidate();
			}
		}

		public IList<BandInfo> Bands
		{
			get
			{
				return bands;
			}
		}

		public float MarginTop
		{
			get
			{
				return m_fMarginTop;
			}
			set
			{
				m_fMarginTop = value;
			}
		}

		public float MarginBottom
		{
			get
			{
				return m_fMarginBottom;
			}
			set
			{
				m_fMarginBottom = value;
			}
		}
		
		public float BorderTop
		{
			get
			{
				return m_fBorderTop;
			}
			set
			{
				m_fBorderTop = value;
			}
		}

		public float BorderBottom
		{
			get
			{
				return m_fBorderBottom;
			}
			set
			{
				m_fBorderBottom = value;
			}
		}

		#endregion Properties 

		#region Delegates and Events (3)

		// Delegates (2) 

		private BandSizeEndEventHandler xsd;

		// Events (3) 

		internal new event SizeBandEventHandler SizeBand
		{
			// Retries the Delegate.Combine until CompareExchange confirms no other thread replaced
			// xsc in between, so concurrent subscriptions are not lost; remove and the BandSizeEnd
			// accessors follow the same pattern.
			add
			{
				SizeBandEventHandler _oldHandler;
				SizeBandEventHandler _currentHandler = xsc;
				do
				{
					_oldHandler = _currentHandler;
					SizeBandEventHandler _newHandler = ( SizeBandEventHandler ) System.Delegate.Combine( _oldHandler, value );
					_currentHandler = System.Threading.Interlocked.CompareExchange( ref xsc, _newHandler, _oldHandler );
				} while ( _currentHandler != _oldHandler );
			}
			remove
			{
				SizeBandEventHandler _oldHandler;
				SizeBandEventHandler _currentHandler = xsc;
				do
				{
					_oldHandler = _currentHandler;
					SizeBandEventHandler _newHandler = ( SizeBandEventHandler ) System.Delegate.Remove( _oldHandler, value );
					_currentHandler = System.Threading.Interlocked.CompareExchange( ref xsc, _newHandler, _oldHandler );
				} while ( _currentHandler != _oldHandler );
			}
		}

		internal new event BandSizeEndEventHandler BandSizeEnd
		{
			add
			{
				BandSizeEndEventHandler _oldHandler;
				BandSizeEndEventHandler _currentHandler = xsd;
				do
				{
					_oldHandler = _currentHandler;
					BandSizeEndEventHandler _newHandler = ( BandSizeEndEventHandler ) System.Delegate.Combine( _oldHandler, value );
					_currentHandler = System.Threading.Interlocked.CompareExchange( ref xsd, _newHandler, _oldHandler );
				} while ( _currentHandler != _oldHandler );
			}
			remove
			{
				BandSizeEndEventHandler _oldHandler;
				BandSizeEndEventHandler _currentHandler = xsd;
				do
				{
					_oldHandler = _currentHandler;
					BandSizeEndEventHandler _newHandler = ( BandSizeEndEventHandler ) System.Delegate.Remove( _oldHandler, value );
					_currentHandler = System.Threading.Interlocked.CompareExchange( ref xsd, _newHandler, _oldHandler );
				} while ( _currentHandler != _oldHandler );
			}
		}

		#endregion Delegates and Events

		#region Methods (9)

		// Private Methods (2) 

		private float TotalRange()
		{
			// Sums each band's length in pixels plus its strip thickness, with no zoom applied.
			// For example, bands of 1 and 0.5 inch at 96 dpi with 20-pixel strips give 96+20+48+20
			// = 184. With no bands, m_fRange is returned unscaled, and callers must convert it
			// themselves.
			float range = 0;
			int count = bands.Count;
			if(count == 0)
			{
				return m_fRange; 
			}
			foreach( BandInfo oBI in bands )
			{
				range += (m_bDynaSize ? oBI.DynaLen : oBI.Len) * GridSettings2.dpiY;
				range += oBI.Thickness;
			}
			return range;
		}

		/// <summary>
		/// Classifies a client point as Button (a band's strip), Size (the last 5 pixels of a
		/// band's length), Inside (the rest of the band body) or Nothing. fTop and fBottom are
		/// filled only for Inside and are given without the scroll offset.
		/// </summary>
		internal HitArea HitTest( Point point , out float fTop , out float fBottom , out int iBand )
		{
			HitArea hit = HitArea.Nothing;
			
			fTop = 0;
			fBottom = 0;
			iBand = 0;
			// Bands start below the top margin, converted to pixels at the current zoom, plus the
			// top border.
			float offset = m_fMarginTop * GridSettings2.dpiY * m_fZoomFactor + m_fBorderTop;
			float rulerSize = m_fRange * GridSettings2.dpiY  * m_fZoomFactor;

			int count = bands.Count;
			
			if ( count < 1 )
			{
				RectangleF rr = ClientRectangle;

				rr.Y += m_fCorner + m_fBorderTop + offset;
				rr.Height = rulerSize;
				rr.Offset( 0,-m_fScrollAmount );
				
				// Shrinking the rectangle horizontally by the threshold makes presses right at the
				// ruler's side edges miss.
				rr.Inflate( -RULERSIZE_THRESHOLD, 0 );
				if ( rr.Contains( point.X, point.Y ) )
				{
					// Undoes the scroll shift so the reported bounds are unscrolled coordinates.
					rr.Offset( 0, m_fScrollAmount );
					hit = HitArea.Inside;
					fTop = rr.Top;
					fBottom = rr.Bottom;
					iBand = 0;
				}
				return hit;
			}

			RectangleF r;
			float y = offset;
			float fLastBottom = 0;
			float fCurBottom = 0;
			foreach ( BandInfo oBI in bands )
			{
				r = ClientRectangle;

				r.Y = y ;
				r.Height = oBI.Thickness ;
				r.Offset( 0,-m_fScrollAmount );
				fLastBottom = r.Bottom;

				if ( r.Contains((PointF)point) )
				{
					iBand = bands.IndexOf( oBI );
					return HitArea.Button;	
				}
				y += oBI.Thickness;
				y += (m_bDynaSize ? oBI.DynaLen : oBI.Len) * GridSettings2.dpiY;
				fCurBottom = y;

				// The size grip overlaps the bottom of the band body and is tested before Inside,
				// so it wins over a body hit.
				r.Y = y - 5;
				r.Height = 5;
				r.Offset( 0,-m_fScrollAmount );
				
				if ( r.Contains((PointF)point) )
				{
					iBand = bands.IndexOf( oBI );
					return HitArea.Size;
				}

				// Adding m_fScrollAmount here cancels the Offset below, so the body starts at the
				// strip's already-scrolled bottom and ends at the scrolled end of the band.
				r.Y = fLastBottom + m_fScrollAmount;
				r.Height = fCurBottom - r.Y;
				r.Offset( 0,-m_fScrollAmount );
				
				if ( r.Contains((PointF)point) )
				{
					iBand = bands.IndexOf( oBI );
					fTop = fLastBottom + m_fScrollAmount;
					fBottom = r.Bottom + m_fScrollAmount;
					return HitArea.Inside;
				}
			}
			return hit;
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				Point point = Point.Empty;
				point.X = e.X;
				point.Y = e.Y;
				// Reset first, so a press that misses a resizable strip leaves nothing captured
				// for the move and up handlers.
				capturedBandIndex = -1;
				float fTop;
				float fBottom;
				int iBand;
				HitArea hit = HitTest( point , out fTop, out fBottom, out iBand );
				switch ( hit )
				{
					case HitArea.Nothing:
						break;
					case HitArea.Button : //底についてるタブをクリックした場合は動作する
						// Strip 0 has no section above it, and CanResizeUpperSection rejects it.
						if ( iBand > -1 && CanResizeUpperSection( iBand ) )
						{
							buttonClickPoint = point;
							// On a double click, capture is released and no drag starts, leaving
							// OnDoubleClick to handle the gesture.
							if ( e.Clicks > 1 )
							{
								//ダブルクリック
								if ( Capture )
								{
									Capture = false;
								}
								return;
							}
							startY = point.Y;
							capturedBandIndex = iBand;
							Capture = true;
						}
						break;
					case HitArea.Size :
						if ( xsc != null )
						{
							PointToScreen( point );
							// The size grip raises SizeBand only for bands after the first.
							if ( iBand > 0 )
							{
								xsc( this, new SizeBandEventArgs( iBand, point, 0 ,true ) );
							}
						}
						break;
					case HitArea.Inside :
						new HandleVSelectionTracking(this, fTop, fBottom, iBand);
						break;
				}
			}
		}

		/// <summary>
		/// Strip iBand resizes section iBand-1. That section must exist, pass the inheritance check
		/// and be expanded on the design surface. For example, iBand 2 with three sections tests
		/// section 1.
		/// </summary>
		private bool CanResizeUpperSection( int iBand )
		{
			if ( iBand < 1 )
			{
				return false;
			}
			ReportDesignerView rpView = Parent as ReportDesignerView;
			if(rpView.Report == null || rpView.Report.Sections.Count < iBand)
			{
				return false;
			}
			
			var section = rpView.Report.Sections[ iBand - 1 ];

			bool fAllowResize = AllowSectionResize(rpView, section);
			if(fAllowResize && section != null)
			{
				fAllowResize = rpView.DesignSurfaceView.IsSectionExpanded(section);
			}
			return fAllowResize;
		}

		/// <summary>
		/// Checks the section under the strip itself rather than the one above it.
		/// </summary>
		private bool CanResizeCurrentSection( int iBand )
		{
			if ( iBand < 0 )
			{
				return false;
			}
			ReportDesignerView reportDesigner = Parent as ReportDesignerView;
			if (reportDesigner.Report == null || reportDesigner.Report.Sections.Count < iBand)
			{
				return false;
			}

			var section = reportDesigner.Report.Sections[iBand];
			if (section == null)
			{
				return false;
			}
			bool fAllowResize = AllowSectionResize(reportDesigner, section);
			if (fAllowResize)
			{
				// A collapsed section of height zero cannot be expanded from its own strip.
				fAllowResize = section.Height !=0 || reportDesigner.DesignSurfaceView.IsSectionExpanded(section);
			}
			return fAllowResize;
		}

		/// <summary>
		/// Returns false only when the view, section or report is null, or when the inheritance
		/// service marks the section InheritedReadOnly. Without an inheritance service the result
		/// is always true.
		/// </summary>
		private static bool AllowSectionResize(ReportDesignerView reportDesigner, IComponent section)
		{
			if (reportDesigner == null || section == null || reportDesigner.Report == null)
				return false;
			var service = reportDesigner.InheritanceService;
			if (service != null || reportDesigner.Report.MasterReport)
			{
				// Only a section inherited read-only from a base report cannot be resized.
				if (service == null || service.GetInheritanceAttribute(section).InheritanceLevel == InheritanceLevel.NotInherited)
				{
					return true;
				}
				if (service.GetInheritanceAttribute(section).InheritanceLevel == InheritanceLevel.InheritedReadOnly)
					return false;
			}

			return true;
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				Point point = new Point( e.X , e.Y );
				if ( Capture )
				{
					// Resizing happens only while capture comes from a strip above a real band.
					if ( capturedBandIndex > 0 )
					{
						// Moves of 3 pixels or less are ignored, so small pointer jitter does not
						// change the band.
						if ( Math.Abs( point.Y - buttonClickPoint.Y ) > RULERSIZE_THRESHOLD )
						{
							// diff is positive when the pointer moves up, which shortens the band.
							// No zoom is applied: at 96 dpi, a 24-pixel upward move takes 1.0 inch
							// to 0.75, and the length is clamped at zero.
							float diff = buttonClickPoint.Y - point.Y;
							BandInfo oBI = Bands[capturedBandIndex - 1];
							float len = oBI.Len - ( diff / (GridSettings2.dpiY) );
							if ( len < 0 )
							{
								len = 0;
							}
							oBI.Len = len;
							buttonClickPoint.Y = point.Y;
							Invalidate();
							if ( xsc != null )
							{
								PointToScreen( point );
								xsc( this, new SizeBandEventArgs( capturedBandIndex, point , (int)diff, false ) );
							}
						}
						return;
					}
				}
				float fTop;
				float fBottom;
				int iBand;
				HitArea hit = HitTest( point , out fTop, out fBottom , out iBand );
				// Outside a drag, only the cursor is updated; a resizable strip shows the arrow
				// cursor.
				switch( hit )
				{
					case HitArea.Nothing :
					case HitArea.Inside:
						break;
					case HitArea.Button:					
						if (CanResizeUpperSection(iBand))
						{
							Cursor.Current = Cursor = Cursors.Arrow;
						}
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

		protected override void OnDoubleClick( EventArgs e )
		{
			base.OnDoubleClick( e );
			// EventArgs carries no position, so the current cursor position is hit-tested instead.
			Point point = PointToClient( Cursor.Position );
			int iBand = -1;
			float top;
			float bottom;
			HitArea tmpHit = HitTest( point , out top , out bottom , out iBand );
			// Unlike a drag, a double click tests the strip's own section, and raises BandSizeEnd
			// with a zero distance and the flag set.
			if ( HitArea.Button == tmpHit && iBand >= 0 && CanResizeCurrentSection( iBand ) )
			{
				if(xsd != null)
				{
					xsd(this, new BandSizeEndEventArgs( iBand, 0, true ) );
				}
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				if ( Capture )
				{
					Capture = false;
					if ( capturedBandIndex > 0 )
					{
						// Total distance since the press; a positive value means the pointer moved
						// up.
						float diff = startY - e.Y;
						if ( xsd != null )
						{
							xsd( this , new BandSizeEndEventArgs( capturedBandIndex , diff ) );
						}
					}
				}
			}
			else
			{
				// Releasing any other button also drops capture.
				if(Capture)	Capture = false;
			}
		}

		protected override void OnPaint( PaintEventArgs pe )
		{
			base.OnPaint( pe );
            if (Parent is ReportDesignerView rdv)
            {
                // Cached surface items are refreshed before drawing.
                rdv.DesignSurfaceView?.UpdateCachedSurfaceItems();
            }

            Graphics g = pe.Graphics;

			RectangleF rcUpper = ClientRectangle;
			
			float offset = m_fMarginTop * GridSettings2.dpiY * m_fZoomFactor + m_fBorderTop;
			float offset2 = m_fMarginBottom * GridSettings2.dpiY * m_fZoomFactor;

	
			float rangeValue = 0;
			float rangeIncr = 1;
			int count = bands.Count;

			// Inches and Centimeters draw 2 pixels narrower on each side.
			switch( m_puUnits ) 
			{
				case Units.Inches:
				case Units.Centimeters:
					rcUpper.X += 2 ;
					rcUpper.Width = rcUpper.Width - 4;
					break;
			}

			// TotalRange is already in pixels when bands exist; only the empty fallback is scaled here.
			int RangeOffset = ( int ) ( count == 0 ? TotalRange() * GridSettings2.dpiY * m_fZoomFactor : TotalRange() );
			// Full painted height: the borders, the margins at zoom, and the band range.
			rcUpper.Height = m_fBorderTop + offset + RangeOffset + offset2 + m_fBorderBottom;
			RectangleF rcBands2 = rcUpper;
			rcBands2.Height = rcUpper.Height - m_fBorderBottom - m_fBorderTop;
			rcBands2.Inflate( -2, 0 );

			RectangleF clipR = rcUpper;
			clipR.Inflate( -2, 0 );
			g.IntersectClip( clipR );


			SolidBrush oMarginBrush = new SolidBrush( marginColor );
			
			// The margin colour fills everything first; band areas and strips are painted over it.
			g.FillRectangle( oMarginBrush , rcBands2.X , m_fBorderTop , rcBands2.Width , rcBands2.Height - m_fBorderTop );

			if ( count == 0 )
			{
				rcBands2.Offset( 0, -m_fScrollAmount );

				RectangleF rcHeader1 = rcBands2;
				rcHeader1.Height = offset;
				g.FillRectangle( oMarginBrush , rcHeader1 );
				// The top margin is drawn with its ticks counting upward from the margin's bottom
				// edge.
				PaintBand( g , rcHeader1 , true );
			}

			rcBands2.Y += offset;
			rcBands2.Height -= offset2 + offset;
			
			RectangleF rcHeader = rcBands2;
			rcHeader.Height = RangeOffset;

			if ( count == 0 )
			{
				RectangleF rcFooter = rcBands2;
				rcFooter.Y = rcFooter.Bottom;
				rcFooter.Height = offset2;
				g.FillRectangle( oMarginBrush , rcFooter );
				// rangeValue and rangeIncr are shared, so the footer's ticks and labels continue
				// from where the range stopped.
				PaintBand( g , rcHeader , false , ref rangeValue , ref rangeIncr );
				PaintBand( g , rcFooter , false , ref rangeValue , ref rangeIncr );
			}
			else
			{
				RectangleF rcBand = rcHeader;
				float y = rcBand.Top;
				// First pass paints each band body and any selection overlapping it; the second
				// pass draws strips, highlights and ticks on top.
				for ( int idx = 0 ; idx < count ; idx++ )
				{
					BandInfo oBI = bands[ idx ];
					y += oBI.Thickness;
					rcHeader.Y = y;
					float fHeight = ( m_bDynaSize ? oBI.DynaLen : oBI.Len ) * GridSettings2.dpiY ;
					rcHeader.Height = fHeight;
					rcHeader.Offset( 0, -m_fScrollAmount );
					using(SolidBrush backBrush = new SolidBrush( rulerBackColor ))
					{
						g.FillRectangle( backBrush, rcHeader);
					}
					if ( Selection != RectangleF.Empty && rcHeader.IntersectsWith( Selection ))
					{
						using (Brush oSelectionBorderBrush = new SolidBrush(selectionColor))
						{
							g.FillRectangle(oSelectionBorderBrush, Selection);
						}
					}
					y += fHeight;
				}

				rcHeader = rcBand;
				y = rcBand.Top;
				using(SolidBrush backBrush = new SolidBrush( backColor ))
					using (Brush oSelectionBackBrush = new SolidBrush(System.Windows.Forms.ControlPaint.Light(selectionColor)))
					{
						for ( int idx = 0 ; idx < count ; idx++ )
						{
							BandInfo oBI = bands[ idx ];

							rcHeader.Y = y;
							rcHeader.Height = oBI.Thickness;
							rcHeader.Offset( 0, -m_fScrollAmount );
							// A grab handle is drawn when the strip can resize either the section
							// above it or its own section.
							bool drawGrabHandle = CanResizeUpperSection(idx) || CanResizeCurrentSection(idx);
							DrawVBandGrabHandle( g , backBrush , rcHeader , drawGrabHandle);
							y += oBI.Thickness;

							rcHeader.Y = y;
							float fDraw = ( m_bDynaSize ? oBI.DynaLen : oBI.Len ) * GridSettings2.dpiY ;
							rcHeader.Height = fDraw;
							rcHeader.Offset( 0, -m_fScrollAmount );

							// For the last band, draw its ruler so as to fill up any remaining space
							// to the bottom of the Vertical Ruler.
							if ( idx == count - 1 )
							{
								rcHeader.Height = rcBand.Height;
							}
							// Highlight entries are keyed by band index; Start and Length are in
							// inches, scaled by dpiY and zoom.
							foreach (var highlightedArea in _hightlightAreas)
							{
								if (highlightedArea.Key == idx)
								{
									var rect = rcHeader;
									rect.Y += highlightedArea.Value.Start*GridSettings2.dpiY*m_fZoomFactor;
									rect.Height = highlightedArea.Value.Length*GridSettings2.dpiY*m_fZoomFactor;
									g.FillRectangle(oSelectionBackBrush, rect);
								}
							}
							PaintBand( g , rcHeader , false );
							y += fDraw;
						}
					}
			}

			// Removes the clip set above.
			g.SetClip( ClientRectangle );
			oMarginBrush.Dispose();
		}

		private void PaintBand( Graphics g, RectangleF area , bool up )
		{
			float rangeValue = 0;
			float rangeIncr = 1;
			PaintBand( g , area , up , ref rangeValue , ref rangeIncr );
		}

		/// <summary>
		/// Lays ticks from one edge of the area toward the other: top to bottom when up is false,
		/// bottom to top when true. Each unit gets m_nTicksPerUnit-1 marks and then a label at the
		/// unit boundary. When the far edge is crossed mid-unit, the current label value and tick
		/// index are written back so the next area continues the count.
		/// </summary>
		private void PaintBand( Graphics g, RectangleF area , bool up ,ref float rangeValue , ref float rangeIncr  )
		{
			RectangleF rect = area;
			float pixelsPerTick;

			switch( m_puUnits ) 
			{
				case Units.Document:
					// Document, Pixels and Inches all space one labelled unit per inch. At 96 dpi
					// and zoom 1 that gives 12 pixels per tick: marks at 12 to 84 with the long
					// one at 48, then label 1 at 96.
					pixelsPerTick = g.DpiY * m_fZoomFactor / m_nTicksPerUnit;
					break;

				case Units.Pixels:
					pixelsPerTick = g.DpiY * m_fZoomFactor / m_nTicksPerUnit;
					break;
            case Units.Inches:
					pixelsPerTick = g.DpiY * m_fZoomFactor / m_nTicksPerUnit;
					break;

				case Units.Centimeters:
					// One centimetre is 100/254 of an inch; at 96 dpi that is about 37.8 pixels,
					// or about 9.45 per tick.
					pixelsPerTick = 100 * g.DpiY / 254 * m_fZoomFactor / m_nTicksPerUnit;
					break;
				default:
					pixelsPerTick = 1;
					break;
			}

            // Ticks start at the horizontal centre: small ones are 3 pixels wide starting 1 to the
            // left, and large ones are 6 wide starting 2 to the left.
            RectangleF largeTick = Rectangle.Empty;
			largeTick.X = ( rect.Left + rect.Right ) / 2;
			largeTick.Y = rect.Y;
			largeTick.Width = rect.Right - largeTick.X;
			largeTick.Height = rect.Height;

			RectangleF smallTick = largeTick;
			smallTick.X -= 1;
			smallTick.Width = 3;

			largeTick.X -= 2;
			largeTick.Width = 6;

			float start = up ? rect.Top : rect.Bottom;
			float end = up ? rect.Bottom : rect.Top;

			float curRangeValue = rangeValue;
			float curRangeIncr = rangeIncr;

			using ( SolidBrush oTextBrush = new SolidBrush( textColor ) )
			{
				while ( up ? end > start : end < start )
				{
					while ( curRangeIncr < m_nTicksPerUnit )
					{
						end += up ? - pixelsPerTick : pixelsPerTick ;
						if ( up ? end < start : end > start )
						{
							rangeValue = curRangeValue;
							rangeIncr = curRangeIncr;
							return;
						}
						if ( pixelsPerTick > 2 ) // Don't draw ticks if they are too close together
						{
							//大きいマークか小さいマークを付けます
							RectangleF rect2 = ( m_nLargeTickPerTick == curRangeIncr ) ? largeTick : smallTick ;
							rect2.Y = (int)end;
							rect2.Height = 1;
							g.FillRectangle( oTextBrush , rect2 );
						}
						curRangeIncr++;
					}
					end += up ? - pixelsPerTick : pixelsPerTick ;
					if ( up ? end < start : end > start )
					{
						rangeValue = curRangeValue;
						rangeIncr = curRangeIncr;
						return;
					}
					curRangeValue += m_nUnitsIncrement;
					curRangeIncr = 1;
					// The label is drawn only while its position is still inside the area.
					if ( up ? end >= start : end <= start )
					{
						string val = string.Format("{0}", curRangeValue);
						float x = ( rect.Left + rect.Right ) / 2 + 1;
						// The text is centred vertically on the tick position.
						float y = end - ( Font.Height - 1 ) / 2;
						using (StringFormat sf = StringFormat.GenericDefault.Clone() as StringFormat)
						{
							sf.Alignment = StringAlignment.Center;
							sf.LineAlignment = StringAlignment.Near;
							sf.FormatFlags |= StringFormatFlags.NoClip;
							g.DrawString( val , Font , oTextBrush , x , y , sf );
						}
					}
				}
			}
			rangeValue = curRangeValue;
			rangeIncr = curRangeIncr;
		}

		//縦ルーラーの取ってを作るメソッドだと思う
		private void DrawVBandGrabHandle( Graphics g , Brush b , RectangleF r  , bool drawgrabHandle )
		{
			// After the fill and border, a grip is drawn from two raised lines, each a dark line
			// with a light one 1 pixel lower and 1 to the right, the pair 3 pixels apart. Line
			// widths follow the strip's width.
			g.FillRectangle( b , r );
			DrawBorder3D( g , r );

			if ( !drawgrabHandle )
			{
				return;
			}
			float height = r.Width;

			r.X += 2;
			r.Width = height - 5;
			r.Y = ( r.Bottom + r.Top ) / 2.0f - 2;
			r.Height = 1;
			g.FillRectangle( SystemBrushes.ControlDarkDark , r );

			r.Offset( 0f , 1f );
			r.X++;

			r.Width = height - 6;
			g.FillRectangle( SystemBrushes.ControlLightLight , r );

			float tmp = r.X - 1;
			r.X = tmp;

			r.Width = height - 5;
			r.Offset( 0f , 2f );
			g.FillRectangle( SystemBrushes.ControlDarkDark , r );

			r.Offset( 0f , 1f);
			r.X++;

			r.Width = height - 6;
			g.FillRectangle( SystemBrushes.ControlLightLight , r );
		}

		private static void DrawBorder3D( Graphics g , RectangleF r )
		{
			using ( Pen upperBorderPen = new Pen( SystemColors.ControlLightLight ) )
			{
				// Light left and top edges with dark bottom and right edges give a raised look;
				// the inset of 1 and 0.5 pixels keeps the dark lines inside the rectangle.
				g.DrawLine( upperBorderPen , r.X , r.Bottom , r.X , r.Y );
				g.DrawLine( upperBorderPen , r.X , r.Y , r.Right , r.Y );
			}
			using ( Pen lowerBorderPen = new Pen( SystemColors.ControlDark ) )
			{
				float tmpX = r.Right - 1;
				float tmpY = r.Bottom - 0.5f;
				g.DrawLine( lowerBorderPen , r.X , tmpY , tmpX , tmpY ); //底
				g.DrawLine( lowerBorderPen , tmpX , tmpY , tmpX , r.Y ); //右
			}
		}

        #endregion Methods 
	}
}
