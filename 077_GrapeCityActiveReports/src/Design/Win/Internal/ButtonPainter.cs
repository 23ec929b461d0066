/*
 * Draws classic raised and sunken button and scroll-arrow frames in system colors, and offers
 * color blending and a drop-shadow bitmap helper. DrawButton and DrawScrollButton describe each
 * edge with a BorderPenSpec and pass it to DrawBorder, which creates and disposes one pen per
 * edge. The arrow images come from one embedded bitmap strip, loaded on first use and kept in a
 * static field for all later calls.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Drawing;
	using System.Windows.Forms;

	internal static class ButtonPainter
	{ 
		private static Bitmap bmpScrollImages;

		private const float ImageSize = 9;
		
		/// <summary>
		/// Mixes the colors channel by channel, weighting color1 by alpha/255 and color2 by the
		/// rest, and ignores both inputs' own alpha. Results are truncated to bytes, so a red of
		/// 255 over 0 with alpha 128 gives 255 × 128/255 = 128.
		/// </summary>
		internal static Color CalculateColor( Color color1, Color color2, float alpha )
		{
			Color newC1 = Color.FromArgb( 255, color1 );
			Color c2 = Color.FromArgb( 255, color2 );

			float red = newC1.R * ( alpha / 255 ) + c2.R * ( (float)( 255 - alpha ) / 255 );
			float green = newC1.G * ( alpha / 255 ) + c2.G * ( (float)( 255 - alpha ) / 255 );
			float blue = newC1.B * ( alpha / 255 ) + c2.B * ( (float)( 255 - alpha ) / 255 );

			return Color.FromArgb( 255, (byte)red, (byte)green, (byte)blue );
		}

		internal static void DrawButton( Graphics gr, RectangleF rcBounds, ButtonState state )
		{
			gr.FillRectangle( SystemBrushes.Control, rcBounds );
			// Normal gives light left and top edges with dark right and bottom edges, for a raised
			// look. Pushed swaps them and adds an inner ControlDark line along the top and left.
			// Any other state gets only the fill.
			switch ( state )
			{
				case ButtonState.Normal:
					DrawBorder( gr,
							rcBounds,
							new BorderPenSpec( SystemColors.ControlLightLight, 1 ),
							new BorderPenSpec( SystemColors.ControlLightLight, 1 ),
							new BorderPenSpec( SystemColors.ControlDark, 1 ),
							new BorderPenSpec( SystemColors.ControlDark, 1 ) );
					break;
				case ButtonState.Pushed:
					DrawBorder( gr,
							rcBounds,
							new BorderPenSpec( SystemColors.ControlDarkDark, 1 ),
							new BorderPenSpec( SystemColors.ControlDarkDark, 1 ),
							new BorderPenSpec( SystemColors.ControlLightLight, 1 ),
							new BorderPenSpec( SystemColors.ControlLightLight, 1 ) );
					using ( var pen = new Pen( SystemColors.ControlDark ) )
					{
						gr.DrawLine( pen, rcBounds.Left + 1, rcBounds.Top + 1, rcBounds.Right - 3, rcBounds.Top + 1 );
						gr.DrawLine( pen, rcBounds.Left + 1, rcBounds.Top + 1, rcBounds.Left + 1, rcBounds.Bottom - 3 );
					}
					break;
			}
		}

		/// <summary>
		/// Draws the edges in the order left, top, right, bottom, using border1 through border4.
		/// The right and bottom edges sit at Right − 1 and Bottom − 1, so they stay inside the
		/// rectangle.
		/// </summary>
		internal static void DrawBorder( Graphics gr, RectangleF rcBounds, BorderPenSpec border1, BorderPenSpec border2, BorderPenSpec border3, BorderPenSpec border4 )
		{
			using ( var pen = border1.Create() )
			{
				gr.DrawLine( pen, rcBounds.Left, rcBounds.Top, rcBounds.Left, rcBounds.Bottom - 1 );
			}
			using ( var pen = border2.Create() )
			{
				gr.DrawLine( pen, rcBounds.Left, rcBounds.Top, rcBounds.Right - 1, rcBounds.Top );
			}
			using ( var pen = border3.Create() )
			{
				gr.DrawLine( pen, rcBounds.Right - 1, rcBounds.Top - 1, rcBounds.Right - 1, rcBounds.Bottom - 1 );
			}
			using ( var pen = border4.Create() )
			{
				gr.DrawLine( pen, rcBounds.Left, rcBounds.Bottom - 1, rcBounds.Right - 1, rcBounds.Bottom - 1 );
			}
		}

		internal static SizeF ScrollButton
		{
			get
			{
				var size = (SizeF)Size.Empty;
				size.Width = 15f;
				size.Height = 15;
				return size;
			}
		}

		internal static void DrawScrollButton( Graphics gr, RectangleF rc, ScrollDirection direction, bool isPressed )
		{
			// Takes the pixel at (1, 1) as the strip's background color and makes it transparent.
			if ( bmpScrollImages == null )
			{
				bmpScrollImages = new Bitmap( System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( "GrapeCity.ActiveReports.Design.Toolbox.Resources.ScrollDirections.bmp" ) );
				Color c = bmpScrollImages.GetPixel( 1, 1 );
				bmpScrollImages.MakeTransparent( c );
			}

			if ( isPressed )
			{
				DrawBorder( gr, rc, new BorderPenSpec( SystemColors.ControlDark, 1 ), new BorderPenSpec( SystemColors.ControlDark, 1 ), new BorderPenSpec( SystemColors.ControlLightLight, 1 ), new BorderPenSpec( SystemColors.ControlLightLight, 1 ) );
				rc.Inflate( -1, -1 );
				DrawBorder( gr, rc, new BorderPenSpec( SystemColors.ControlDarkDark, 1 ), new BorderPenSpec( SystemColors.ControlDarkDark, 1 ), new BorderPenSpec( SystemColors.ControlLight, 1 ), new BorderPenSpec( SystemColors.ControlLight, 1 ) );
			}
			else
			{
				DrawBorder( gr, rc, new BorderPenSpec( SystemColors.ControlLight, 1 ), new BorderPenSpec( SystemColors.ControlLight, 1 ), new BorderPenSpec( SystemColors.ControlDarkDark, 1 ), new BorderPenSpec( SystemColors.ControlDarkDark, 1 ) );
				rc.Inflate( -1, -1 );
				DrawBorder( gr, Rectangle.Round( rc ), new BorderPenSpec( SystemColors.ControlLightLight, 1 ), new BorderPenSpec( SystemColors.ControlLightLight, 1 ), new BorderPenSpec( SystemColors.ControlDark, 1 ), new BorderPenSpec( SystemColors.ControlDark, 1 ) );
			}
			// With the 15 × 15 ScrollButton size, two one-pixel insets and this two-pixel inset
			// leave 15 − 2 − 4 = 9, which matches the 9 × 9 arrow cell, so the arrow draws
			// unscaled. Pressed arrows shift one pixel down and right.
			rc.Inflate( -2, -2 );
			if ( isPressed )
				rc.Offset( 1, 1 );
			RectangleF rct;
			// Each direction picks its 9-pixel cell along the strip: Left at x 0, Top at 9, Right
			// at 18 and Bottom at 27. Any other value throws.
			switch ( direction )
			{
				case ScrollDirection.Left:
					rct = new Rectangle( 0, 0, 9, 9 );
					break;
				case ScrollDirection.Top:
					rct = new Rectangle( 9, 0, 9, 9 );
					break;
				case ScrollDirection.Right:
					rct = new Rectangle( 18, 0, 9, 9 );
					break;
				case ScrollDirection.Bottom:
					rct = new Rectangle( 27, 0, 9, 9 );
					break;
				default:
					throw new System.ComponentModel.InvalidEnumArgumentException( "direction" );
			}
			gr.DrawImage( ( Image )bmpScrollImages, rc, rct, GraphicsUnit.Pixel );
		}

		/// <summary>
		/// Returns a copy one pixel wider and taller, or null for null input. Pixels with nonzero
		/// alpha are copied in place. When shiftRightToo is set, each such pixel is first stamped
		/// in ControlDark one pixel down and right, and the later copy covers all but the shadow's
		/// exposed edge.
		/// </summary>
		internal static Bitmap ShiftUpShadow( Bitmap bmpSource, bool shiftRightToo )
		{
			if ( bmpSource == null )
				return null;

			Bitmap bmpRes = new Bitmap( bmpSource.Width + 1, bmpSource.Height + 1 );

			int width = bmpSource.Width;
			int height = bmpSource.Height;
			Color c;

			if ( shiftRightToo )
			{
				for ( int i = 0; i < width; i++ )
					for ( int j = 0; j < height; j++ )
					{
						c = bmpSource.GetPixel( i, j );
						if ( c.A != Color.Transparent.A )
							bmpRes.SetPixel( i + 1, j + 1, SystemColors.ControlDark );
					}
			}

			for ( int i = 0; i < width; i++ )
				for ( int j = 0; j < height; j++ )
				{
					c = bmpSource.GetPixel( i, j );
					if ( c.A != Color.Transparent.A )
						bmpRes.SetPixel( i, j, c );
				}
			return bmpRes;
		}
	}
}
