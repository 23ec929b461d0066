/*
 * Draws a small preview of a page layout: a white sheet with a drop shadow, an optional gutter
 * band, placeholder text lines inside the margins, and crop marks at the corners of the text area.
 * The properties hold the page size, gutter, margins, orientation and mirror flag, and changing
 * any of them invalidates the control so OnPaint redraws it. OnPaint turns the page size into
 * pixels, swapping width and height for landscape, and works out a scale factor that fits the page
 * into the client area. It then calls PaintAPage once, or twice side by side when margins are
 * mirrored, with the gutter on the right of the first page and on the left of the second.
 * PaintAPage turns gutter and margin values into pixels by multiplying them by the device DPI and
 * that scale factor, and exceptions thrown while painting are caught and ignored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document.Section;
using Resources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
	/// <summary>
	/// MiniPagePreviewControl works somewhat like a print preview,
	/// but without a lot of the crud you might expect.
	/// 
	/// Simply configure it to the appropriate width and height,
	/// as well is the appropriate margins and gutters (as needed):
	/// 
	/// ^---------------------------------------^
	/// |                gutter                 |
	/// |                 <-->                  |
	/// |  ^-------------------------------^    |
	/// |  |            top margin         |    |
	/// |  |             |---|             |    |
	/// |  |             |   |             |    |
	/// |  |bottom       |   |margin       |    |
	/// |  |margin       |   |right        |    |
	/// |  |<--->        |   |<--->        |    |
	/// |  |         left|   |             |    |
	/// |  |      margin |   |             |    |
	/// |  |      <--->  |   |             |    |
	/// |  |             |---|             |    |
	/// |  ^-------------------------------^    |
	/// |                                       |
	/// ^---------------------------------------^
	/// </summary>
	internal class MiniPagePreviewControl : Control
	{
		/// <summary>
		/// Used both as the indent of each paragraph's first line and in the paragraph height, so
		/// one paragraph takes 4 * 4 + 3 = 19 pixels.
		/// </summary>
		private const int LineThickness = 4;
		private const int ParagraphYSpace = 3;

		/// <summary>
		/// Page width and height are in the same units as margins and gutter, since all of them are
		/// multiplied by DPI; they describe the portrait sheet, and Landscape swaps them only when
		/// painting.
		/// </summary>
		private float m_pageWidth;
		private float m_pageHeight;
		private float m_gutter;
		private bool m_isMirrorMargins;
		private bool m_isLandscape;
		private Margins m_margins;

		public MiniPagePreviewControl()
		{
			// All drawing happens in OnPaint with double buffering so nothing flickers, and
			// ResizeRedraw repaints on resize because the scale factor depends on the client size.
			SetStyle(ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float PageWidth
		{
			get => m_pageWidth;
			set
			{
				// Setting the same value does nothing; negative values throw, while zero is
				// accepted but makes OnPaint draw only the background.
				if (m_pageWidth != value)
				{
					if (value < 0)
						throw new ApplicationException(Resources.MiniPagePreviewPageWidthError);
					m_pageWidth = value;
					Invalidate();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float PageHeight
		{
			get => m_pageHeight;
			set
			{
				if (m_pageHeight != value)
				{
					if (value < 0)
						throw new ApplicationException(Resources.MiniPagePreviewPageHeightError);
					m_pageHeight = value;
					Invalidate();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float Gutter
		{
			get => m_gutter;
			set
			{
				if (m_gutter != value)
				{
					// The limit uses the current page width and margins, so it is only enforced
					// when PageWidth and Margins are set before Gutter.
					if (value < 0)
						throw new ApplicationException(Resources.MiniPagePreviewGutterError);
					// Once the page width is set, the gutter may not exceed the printable width left
					// between the side margins, so that margins and gutter together stay within the page width.
					if (m_pageWidth > 0 && value > MaxGutter)
						throw new ApplicationException(Resources.MiniPagePreviewGutterError2);
					m_gutter = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// For example, a width of 8.5 with left and right margins of 1 gives a maximum gutter of
		/// 6.5; reading Margins here creates the default margins if none are set.
		/// </summary>
		internal float MaxGutter => (float)m_pageWidth - Margins.Left - Margins.Right;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Landscape
		{
			get => m_isLandscape;
			set
			{
				if (m_isLandscape != value)
				{
					m_isLandscape = value;
					Invalidate();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool MirrorMargins
		{
			get => m_isMirrorMargins;
			set
			{
				if (m_isMirrorMargins != value)
				{
					m_isMirrorMargins = value;
					Invalidate();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Margins Margins
		{ 
			get
			{
				// Created lazily, so the getter never returns null, even after null has been
				// assigned through the setter.
				if (m_margins == null)
					m_margins = new Margins(1, 1, 1, 1);
				return m_margins;
			}
			set
			{
				// No validation and no equality check, so each assignment repaints.
				m_margins = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Pulls the left and top edges of rc in to the bounds, then trims width and height so the
		/// right and bottom edges do not pass them; for example, X = -2 and Width = 9 inside bounds
		/// starting at 0 becomes X = 0 with Width still 9.
		/// </summary>
		protected static void RestrictRect(ref RectangleF rc, RectangleF rcBounds)
		{
			if (rc.X < rcBounds.X)
				rc.X = rcBounds.X;
			if (rc.Right > rcBounds.Right)
				rc.Width = (float)(rcBounds.Right - rc.X);
			if (rc.Y < rcBounds.Y)
				rc.Y = rcBounds.Y;
			if (rc.Bottom > rcBounds.Bottom)
				rc.Height = (float)(rcBounds.Bottom - rc.Y);
		}

		/// <summary>
		/// Draws a plus sign centred on (left, top), made of a 9 by 1 horizontal bar and a 1 by 9
		/// vertical bar, each clipped to the page rectangle.
		/// </summary>
		protected static void DrawCropMark(Graphics graphics, RectangleF rcPage, float left, float top, Brush brush)
		{
			var rect = RectangleF.Empty;

			rect.X = (float)(left - 4);
			rect.Y = (float)top;
			rect.Width = (float)9;
			rect.Height = (float)1;
			RestrictRect(ref rect, rcPage);
			graphics.FillRectangle(brush, rect);

			rect.X = (float)left;
			rect.Y = (float)(top - 4);
			rect.Width = (float)1;
			rect.Height = (float)9;
			RestrictRect(ref rect, rcPage);
			graphics.FillRectangle(brush, rect);
		}

		/// <summary>
		/// Picks the edge that holds the gutter band; Right also swaps the left and right margins
		/// so the page reads as mirrored.
		/// </summary>
		protected enum GutterDirection
		{
			Left,
			Right,
		};

		/// <summary>
		/// rcPage is the on-screen sheet in pixels, and scaleFactor converts DPI-based page pixels
		/// to screen pixels.
		/// </summary>
		protected void PaintAPage(Graphics graphics, RectangleF rcPage, float scaleFactor, GutterDirection direction)
		{
			try
			{
				// View the "paper"
				graphics.FillRectangle(Brushes.White, rcPage);

				// Drop shadow
				graphics.DrawRectangle(SystemPens.ControlDark, rcPage.X, rcPage.Y, rcPage.Width, rcPage.Height);
				// A 2-pixel strip along the right edge, then one along the bottom that is 2 pixels
				// wider so it also fills the corner.
				var shadowRect = rcPage;
				shadowRect.X = (float)shadowRect.Right;
				shadowRect.Width = (float)2;
				graphics.FillRectangle(SystemBrushes.ControlDarkDark, shadowRect);
				shadowRect = rcPage;
				shadowRect.Y = (float)shadowRect.Bottom;
				shadowRect.Width += (float)2;
				shadowRect.Height = (float)2;
				graphics.FillRectangle(SystemBrushes.ControlDarkDark, shadowRect);
				// rc starts as the whole sheet and is narrowed first by the gutter and then by the
				// margins, ending as the text area.
				var rc = rcPage;

				if (m_gutter > 0)
				{
					// Paint the gutter first...
					var gutterWidth = m_gutter * graphics.DpiX * scaleFactor;
					var gutterRect = rcPage;

					switch (direction)
					{
						case GutterDirection.Left:
							gutterRect.Width = (float)gutterWidth;
							rc.X += gutterWidth;
							rc.Width -= (float)gutterWidth;
							break;
						case GutterDirection.Right:
							// A right-hand gutter only shortens rc, because the text area still
							// starts at the sheet's left edge.
							gutterRect.X = gutterRect.Right - gutterWidth;
							gutterRect.Width = (float)gutterWidth;
							rc.Width -= (float)gutterWidth;
							break;
					}

					graphics.FillRectangle(SystemBrushes.ControlDark, gutterRect);
				}


				// Paint the rest of the page...

				var left = Margins.Left * graphics.DpiX * scaleFactor;
				var top = Margins.Top * graphics.DpiY * scaleFactor;
				float right;
				// With the gutter on the right, Margins.Right is applied to the left side and
				// Margins.Left to the right side; for example, Left = 1.5 and Right = 0.5 put the
				// narrow margin on the left.
				if (direction == GutterDirection.Right)
				{
					right = left;
					left = Margins.Right * graphics.DpiX * scaleFactor;
					rc.X += (float)left;
					rc.Width -= (float)(right + left);
				}
				else
				{
					rc.X += (float)left;
					rc.Width -= (float)(Margins.Right * graphics.DpiX * scaleFactor + left);
				}
				rc.Y += (float)top;
				rc.Height -= (float)(Margins.Bottom * graphics.DpiY * scaleFactor + top);

				// When margins and gutter use up the whole width, neither text lines nor crop
				// marks are drawn.
				if (rc.Right <= rc.Left)
					return;

				// ...that's just black "text" over the rect area, with
				// 1-pixel black lines (4 pixels between each line of text)
				var numberOfLines = (int)(rc.Height / (LineThickness * 4 + ParagraphYSpace));
				var nextLineY = (int)rc.Top;
				for (var i = 0; i < numberOfLines; ++i)
				{
					var rcLine = rc;

					// 1st line, indented
					rcLine.Y = nextLineY + 2;
					rcLine.Height = 1;
					rcLine.X += 4;
					rcLine.Width -= LineThickness;
					graphics.FillRectangle(Brushes.Black, rcLine);
					nextLineY += 4;

					// 2nd line, full width
					rcLine.Y += 4;
					// The X and width are restored to the full text-area width after the indent of
					// the first line.
					rcLine.X = rc.X;
					rcLine.Width += LineThickness;
					graphics.FillRectangle(Brushes.Black, rcLine);
					nextLineY += 4;

					// 3rd line, full width
					rcLine.Y += 4;
					graphics.FillRectangle(Brushes.Black, rcLine);
					nextLineY += 4;

					// 4th line, short
					rcLine.Y += 4;
					// The closing line is a third of the text width, but never longer than 20
					// pixels.
					rcLine.Width = Math.Min(rc.Width / 3, 20);
					graphics.FillRectangle(Brushes.Black, rcLine);
					nextLineY += 4;

					// 3 pixel gap before next paragraph...
					nextLineY += ParagraphYSpace;
				}

				// Paint crop marks last.
				DrawCropMark(graphics, rcPage, rc.Left, rc.Top, SystemBrushes.ControlDark);
				DrawCropMark(graphics, rcPage, rc.Right, rc.Top, SystemBrushes.ControlDark);
				DrawCropMark(graphics, rcPage, rc.Left, rc.Bottom, SystemBrushes.ControlDark);
				DrawCropMark(graphics, rcPage, rc.Right, rc.Bottom, SystemBrushes.ControlDark);
			}
			catch (Exception)
			{
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			float scaleFactor;
			try
			{
				base.OnPaint(pe);

				// Fill the background
				pe.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);

				// Do nothing if too small or invalid...
				if ((ClientRectangle.Height == 0) || (ClientRectangle.Width == 0) || (0 == m_pageWidth) || (0 == m_pageHeight))
					return;

				SizeF pageSize;
				// The page size is in device pixels before scaling: at 96 DPI, 8.5 by 11 becomes
				// 816 by 1056, or 1056 by 816 in landscape.
				if (m_isLandscape)
					pageSize = new SizeF((float)m_pageHeight * pe.Graphics.DpiX, (float)m_pageWidth * pe.Graphics.DpiY);
				else
					pageSize = new SizeF((float)m_pageWidth * pe.Graphics.DpiX, (float)m_pageHeight * pe.Graphics.DpiY);

				RectangleF rect = ClientRectangle;
				// The 2-pixel inset leaves room for the shadow drawn to the right of and below the
				// sheet.
				rect.Inflate(-2, -2);
				var rcDraw = RectangleF.Empty;

				if (m_isMirrorMargins)
				{
					// Assume short edge gutter binding...
					// Paint the two sides of a piece of paper separately...
					// First side is normal, second side should be mirror.

					// First side...
					var rc = rect;
					// Each half is 4 pixels narrower than half the area, leaving an 8-pixel gap
					// between the two pages.
					rc.Width = (rect.Width / 2) - 4;
					// The smaller ratio wins so the whole page fits; an 816 by 1056 page in a 200
					// by 300 half gives 300 / 1056 ≈ 0.284 and 200 / 816 ≈ 0.245, so the scale is
					// 0.245.
					if ((rc.Height / (float)pageSize.Height) < (rc.Width / (float)pageSize.Width))
						scaleFactor = rc.Height / (float)pageSize.Height;
					else
						scaleFactor = rc.Width / (float)pageSize.Width;

					var nWidth = pageSize.Width * scaleFactor;
					var nHeight = pageSize.Height * scaleFactor;

					rcDraw.X = (rc.Width - nWidth) / 2;
					rcDraw.Width = nWidth;
					rcDraw.Y = (rc.Height - nHeight) / 2;
					rcDraw.Height = nHeight;

					// The two pages face each other, with the first page's gutter on its right and
					// the second page's gutter on its left.
					PaintAPage(pe.Graphics, rcDraw, scaleFactor, GutterDirection.Right);

					// Second side...
					rc = rect;
					rc.X = rect.X + (rect.Width / 2) + 4;
					rc.Width = (rect.Width / 2) - 4;
					if ((rc.Height / (float)pageSize.Height) < (rc.Width / (float)pageSize.Width))
						scaleFactor = rc.Height / (float)pageSize.Height;
					else
						scaleFactor = rc.Width / (float)pageSize.Width;

					nWidth = pageSize.Width * scaleFactor;
					nHeight = pageSize.Height * scaleFactor;
					rcDraw.X = rc.X + ((rc.Width - nWidth) / 2);
					rcDraw.Width = nWidth;
					rcDraw.Y = (rc.Height - nHeight) / 2;
					rcDraw.Height = nHeight;
					PaintAPage(pe.Graphics, rcDraw, scaleFactor, GutterDirection.Left);
					// Returns here because both pages have already been painted.
					return;
				}
				else
				{
					if ((rect.Height / pageSize.Height) < (rect.Width / pageSize.Width))
						scaleFactor = rect.Height / pageSize.Height;
					else
						scaleFactor = rect.Width / pageSize.Width;

					var nWidth = pageSize.Width * scaleFactor;
					var nHeight = pageSize.Height * scaleFactor;
					// Each dimension is clamped again to the available rectangle, and the other
					// dimension is recomputed so the proportions stay the same.
					if (nWidth > rect.Width)
					{
						scaleFactor = rect.Width / pageSize.Width;
						nWidth = rect.Width;
						nHeight = pageSize.Height * scaleFactor;
					}
					if (nHeight > rect.Height)
					{
						scaleFactor = rect.Height / pageSize.Height;
						nHeight = rect.Height;
						nWidth = pageSize.Width * scaleFactor;
					}

					rcDraw.X = (rect.Width - nWidth) / 2;
					rcDraw.Width = nWidth;
					rcDraw.Y = (rect.Height - nHeight) / 2;
					rcDraw.Height = nHeight;
				}

				// Draw it...
				PaintAPage(pe.Graphics, rcDraw, scaleFactor, GutterDirection.Left);
			}
			catch (Exception)
			{
			}
		}
	}
}
