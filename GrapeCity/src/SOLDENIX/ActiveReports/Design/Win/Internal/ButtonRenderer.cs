/*
 * Draws classic 3-D buttons and scroll buttons in system colors, and builds a shadowed copy of an
 * image. DrawButton and DrawScrollButton paint their edges through DrawBorder, passing one
 * BorderPenDescriptor per side. DrawScrollButton also copies a 9x9 arrow cell from a strip bitmap.
 * That bitmap is loaded from the assembly's resources on first use and kept in a static field.
 * CalculateColor blends two colors; ButtonColorScheme uses it for its defaults.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ButtonRenderer
	{
		/// <summary>
		/// Filled on the first DrawScrollButton call and reused by every later call.
		/// </summary>
		static Bitmap bmpScrollImages = null;

		/// <summary>
		/// Pixel size of each arrow cell in the strip. The cells sit side by side in the order
		/// Left, Top, Right, Bottom, so cell i starts at x = 9 * i.
		/// </summary>
		private const float ImageSize = 9;

		/// <summary>
		/// Blends each channel as front * a/255 + back * (255 - a)/255; the alpha of both input
		/// colors is forced to 255 and ignored. Example: front red 0, back red 255, a = 128 gives 0
		/// + 255 * 127/255 = 127. The cast to byte truncates the sum.
		/// </summary>
		internal static Color CalculateColor(Color front, Color back, float frontAlpha)
		{
			Color frontColor = Color.FromArgb(255, front);
			Color backColor = Color.FromArgb(255, back);

			float frontRed = frontColor.R * (frontAlpha / 255.0f);
			float backRed = backColor.R * ((255.0f - frontAlpha) / 255.0f);

			float frontGreen = frontColor.G * (frontAlpha / 255.0f);
			float backGreen = backColor.G * ((255.0f - frontAlpha) / 255.0f);

			float frontBlue = frontColor.B * (frontAlpha / 255.0f);
			float backBlue = backColor.B * ((255.0f - frontAlpha) / 255.0f);

			return Color.FromArgb(255, (byte)(frontRed + backRed), (byte)(frontGreen + backGreen), (byte)(frontBlue + backBlue));
		}

		/// <summary>
		/// Fills the face with the control color, then draws the edges. Normal is raised: light on
		/// the left and top, dark on the right and bottom. Pushed is sunken: the darkest shade on
		/// the left and top, the lightest on the right and bottom.
		/// </summary>
		internal static void DrawButton(Graphics graphic, RectangleF bounds, System.Windows.Forms.ButtonState state)
		{
			graphic.FillRectangle(SystemBrushes.Control, bounds);
			// States other than Normal and Pushed get only the background fill.
			switch (state)
			{
			case System.Windows.Forms.ButtonState.Normal:
					DrawBorder(graphic, bounds, new BorderPenDescriptor(SystemColors.ControlLightLight, 1.0F), new BorderPenDescriptor(SystemColors.ControlLightLight, 1.0F), new BorderPenDescriptor(SystemColors.ControlDark, 1.0F), new BorderPenDescriptor(SystemColors.ControlDark, 1.0F));
				break;
			case System.Windows.Forms.ButtonState.Pushed:
					DrawBorder(graphic, bounds, new BorderPenDescriptor(SystemColors.ControlDarkDark, 1.0F), new BorderPenDescriptor(SystemColors.ControlDarkDark, 1.0F), new BorderPenDescriptor(SystemColors.ControlLightLight, 1.0F), new BorderPenDescriptor(SystemColors.ControlLightLight, 1.0F));
					// A second dark line one pixel inside the top and left edges deepens the
					// sunken look. It stops 3 pixels short of the right and bottom edges.
					using (System.Drawing.Pen pen = new System.Drawing.Pen(SystemColors.ControlDark, 1.0F))
					{
						graphic.DrawLine(pen, bounds.Left + 1F, bounds.Top + 1F, bounds.Right - 3F, bounds.Top + 1F);
						graphic.DrawLine(pen, bounds.Left + 1F, bounds.Top + 1F, bounds.Left + 1F, bounds.Bottom - 3F);
					}
				break;			
			}
		}

		/// <summary>
		/// Draws left, top, right and bottom in that order, each with its own pen that is disposed
		/// right away. Later sides paint over the shared corner pixels: top wins top-left, right
		/// wins top-right, and bottom wins both bottom corners. Right and bottom are drawn at Right
		/// - 1 and Bottom - 1 so they stay inside the rectangle.
		/// </summary>
		internal static void DrawBorder(Graphics g, RectangleF bounds, BorderPenDescriptor pLeft, BorderPenDescriptor pTop, BorderPenDescriptor pRight, BorderPenDescriptor pBottom)
		{
			using( System.Drawing.Pen p = pLeft.Create() )
				g.DrawLine( p, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom - 1);
			using( System.Drawing.Pen p = pTop.Create() )
				g.DrawLine( p, bounds.Left, bounds.Top, bounds.Right - 1, bounds.Top);
			using (System.Drawing.Pen p = pRight.Create())
				g.DrawLine( p, bounds.Right - 1, bounds.Top - 1, bounds.Right - 1, bounds.Bottom - 1);
			using (System.Drawing.Pen p = pBottom.Create())
				g.DrawLine( p, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
		}

		/// <summary>
		/// Fixed 15x15 size. Together with the 3-pixel inset in DrawScrollButton, this leaves
		/// exactly one 9x9 arrow cell.
		/// </summary>
		internal static SizeF ScrollButton
		{
			get
			{
				SizeF size = Size.Empty;
				size.Width = 15;
				size.Height = 15;
				return size;
			}
		}

		/// <summary>
		/// Draws two nested borders, sunken when pressed and raised otherwise, and then the arrow
		/// for the given direction. The background is not filled here.
		/// </summary>
		internal static void DrawScrollButton(Graphics graphic, RectangleF bounds, ScrollDirection direction, bool pressed)
		{
			if(bmpScrollImages == null)
			{
				// The pixel at (1,1) is taken as the strip's background color and made
				// transparent, so only the arrow shapes are drawn.
				bmpScrollImages = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("GrapeCity.ActiveReports.Design.Toolbox.Resources.ScrollDirections.bmp"));
				Color transparent = bmpScrollImages.GetPixel(1, 1);
				bmpScrollImages.MakeTransparent(transparent);
			}

			if(pressed)
			{
				DrawBorder(graphic, bounds, 
					new BorderPenDescriptor(SystemColors.ControlDark, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlDark, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlLightLight, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlLightLight, 1.0F));
				// Shrinks the rectangle by one pixel on each side so the inner border sits just
				// inside the outer one.
				bounds.Inflate(-1, -1);
				DrawBorder(graphic, bounds, 
					new BorderPenDescriptor(SystemColors.ControlDarkDark, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlDarkDark, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlLight, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlLight, 1.0F));
			}
			else
			{
				DrawBorder(graphic, bounds, 
					new BorderPenDescriptor(SystemColors.ControlLight, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlLight, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlDarkDark, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlDarkDark, 1.0F));
				bounds.Inflate(-1, -1);
				DrawBorder(graphic, Rectangle.Round(bounds), 
					new BorderPenDescriptor(SystemColors.ControlLightLight, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlLightLight, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlDark, 1.0F), 
					new BorderPenDescriptor(SystemColors.ControlDark, 1.0F));
			}
			// Inset 3 pixels in all: a 15x15 button becomes 15 - 2 - 4 = 9 pixels square, so the
			// 9x9 cell is drawn unscaled.
			bounds.Inflate(-2, -2);
			if(pressed)
				bounds.Offset(1, 1);

			RectangleF destinationRect;
			// destinationRect holds the strip cell to copy from; DrawImage takes it as the source
			// rectangle, and bounds is where it lands. Any other direction throws.
			switch(direction)
			{
			case ScrollDirection.Left:
					destinationRect = new RectangleF(0, 0, ImageSize, ImageSize);
				break;
			case ScrollDirection.Top:
					destinationRect = new RectangleF(ImageSize, 0, ImageSize, ImageSize);
				break;
			case ScrollDirection.Right:
					destinationRect = new RectangleF(ImageSize * 2, 0, ImageSize, ImageSize);
				break;
			case ScrollDirection.Bottom:
					destinationRect = new RectangleF(ImageSize * 3, 0, ImageSize, ImageSize);
				break; 
			default:
				throw new InvalidEnumArgumentException("direction");
			}
			graphic.DrawImage(bmpScrollImages, bounds, destinationRect, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Returns a new bitmap one pixel wider and taller than the image, or null for a null
		/// image; the source image is not changed.
		/// </summary>
		internal static Bitmap ShiftUpShadow(Bitmap image, bool drawShadow)
		{
			if (image == null)
				return null;

			Bitmap shadow = new Bitmap(image.Width + 1, image.Height + 1);
			int w = image.Width;
			int h = image.Height;
			Color p;

			if(drawShadow)
			{
				// Every pixel with alpha above 0 casts a ControlDark copy one pixel down and
				// right.
				for (int x = 0; x < w; x++)
					for (int y = 0; y < h; y++)
					{
						p = image.GetPixel(x, y);
						if(p.A != Color.Transparent.A)
							shadow.SetPixel(x + 1, y + 1, SystemColors.ControlDark);
					}
			}

			// The image's own pixels are then written at their original place. SetPixel replaces
			// rather than blends, so a semi-transparent pixel overwrites the shadow under it.
			for (int x = 0; x < w; x++)
				for (int y = 0; y < h; y++)
				{
					p = image.GetPixel(x, y);
					if (p.A != Color.Transparent.A)
						shadow.SetPixel(x, y, p);
				}

			return shadow;
		}	
	}
}
