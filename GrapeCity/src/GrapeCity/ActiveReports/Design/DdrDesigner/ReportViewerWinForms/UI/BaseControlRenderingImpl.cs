/*
 * Supplies the shared drawing toolkit for WinForms designer controls: painting for borders,
 * buttons, strings, images and gradients, layout of buttons and content within a box, and
 * inch-to-pixel conversion through DpiScaler. The constructor builds one ControlColors and hands
 * it to ControlBrushes and ControlPens, so color, brush and pen lookups all read the same palette.
 * The layout helpers work as a pair: GetContentRect asks GetButtonRect for the button width and
 * removes it from the box. ControlInfo and ChartGalleryInfo build objects that get this instance
 * back as their IControlRendering.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	internal class BaseControlRenderingImpl : IControlRendering
	{
		/// <summary>
		/// Created on the first read of ChartGalleryInfo and kept for the life of this instance.
		/// </summary>
		private ChartGalleryInfo _chartGalleryInfo;

		/// <summary>
		/// Section indent in inches, one sixteenth; ControlIndent converts it to pixels on each
		/// read.
		/// </summary>
		private const float _defaultControlSectionIndent = 0.0625f;

		private readonly IServiceProvider _serviceProvider;

		protected BaseControlRenderingImpl(IServiceProvider a)
		{
			// The provider is required because ControlInfo and ChartGalleryInfo resolve services
			// from it.
			_serviceProvider = a ?? throw new ArgumentNullException("serviceProvider");
			Initialize();
		}

		private void Initialize()
		{
			// Colors must exist before Brushes and Pens. Both keep a reference to this same object
			// and read it on each access, so later changes to Colors show up in brushes and pens
			// created afterwards.
			Colors = new ControlColors();
			Brushes = new ControlBrushes(Colors);
			Fonts = new ControlFonts();
			Pens = new ControlPens(Colors);
			// A copy of the typographic format, used by the DrawString overloads that take no
			// format.
			StringFormat = new StringFormat(StringFormat.GenericTypographic);
		}

		public void CenterVertically(Control a)
		{
			Control parent = a.Parent;
			// Parent must be set. The top is half the height difference, clamped at zero: a parent
			// of 30 and a child of 20 give top 5, while a child of 40 gives top 0.
			a.Top = Math.Max(0, (int)((float)(parent.Height - a.Height) / 2f));
		}

		public void DrawBorder(Control a, PaintEventArgs b, EdgeStyle c, Edges d)
		{
			Rectangle rectangle = new Rectangle(0, 0, a.Width, a.Height);
			// An edge style of zero draws nothing.
			if (c != 0)
			{
				// Moves the box by the negative of the clip origin, then clamps each coordinate at
				// zero. A clip starting at (5, 3) gives origin (0, 0) rather than (-5, -3).
				rectangle.Offset(0 - b.ClipRectangle.Left, 0 - b.ClipRectangle.Y);
				if (rectangle.X < 0)
				{
					rectangle.X = 0;
				}
				if (rectangle.Y < 0)
				{
					rectangle.Y = 0;
				}

				ControlPaint.DrawBorder3D(b.Graphics, rectangle, Border3DStyle.Flat, ToBorder3DSides(d));
			}
		}

		/// <summary>
		/// Maps each set Edges flag to the matching Border3DSide flag, one at a time; no flags
		/// gives zero.
		/// </summary>
		private static Border3DSide ToBorder3DSides(Edges a)
		{
			Border3DSide border3DSide = 0;
			if (IsSet(a, Edges.Left))
			{
				border3DSide = Set(border3DSide, Border3DSide.Left);
			}

			if (IsSet(a, Edges.Top))
			{
				border3DSide = Set(border3DSide, Border3DSide.Top);
			}

			if (IsSet(a, Edges.Right))
			{
				border3DSide = Set(border3DSide, Border3DSide.Right);
			}

			if (IsSet(a, Edges.Bottom))
			{
				border3DSide = Set(border3DSide, Border3DSide.Bottom);
			}

			return border3DSide;
		}

		private static bool IsSet(Edges a, Edges b)
		{
			return (a & b) != 0;
		}

		private static Border3DSide Set(Border3DSide a, Border3DSide b)
		{
			return a | b;
		}

		public void DrawEdge(Graphics a, Point b, Point c)
		{
			a.DrawLine(SystemPens.ControlDark, b.X, b.Y, c.X, c.Y);
		}

		public void DrawString(Graphics a, string b, Font c, Brush d, Rectangle e, StringFormat f)
		{
			// The hint is set on the caller's Graphics and stays in effect after the call.
			a.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			a.DrawString(b, c, d, e, f);
		}

		public void DrawString(Graphics a, string b, Font c, Brush d, Rectangle e)
		{
			DrawString(a, b, c, d, e, StringFormat);
		}

		public void DrawString(Graphics a, string b, Font c, Color d, Rectangle e)
		{
			// The temporary brush is disposed once the text is drawn.
			using (SolidBrush brush = new SolidBrush(d))
			{
				DrawString(a, b, c, brush, e);
			}
		}

		/// <summary>
		/// h picks the painting style: true fills a vertical gradient and draws a one-pixel
		/// outline, and false uses ControlPaint.DrawButton. d selects the darker colors and the
		/// pushed state, and moves the image one pixel down and right; because d is checked after
		/// f, it wins over f's lighter colors. g false flattens the gradient to one color, gives
		/// the inactive state and draws the image grayed. e switches the outline color to
		/// SelectedText.
		/// </summary>
		public void DrawButton(Graphics a, Rectangle b, Image c, bool d, bool e, bool f, bool g, bool h, ControlColors i)
		{
			if (h)
			{
				// Grows the area by one pixel in width and height before filling.
				b.Width++;
				b.Height++;
				Color color = i.ControlStart;
				Color color2 = i.ControlEnd;
				if (f)
				{
					color = i.ControlStartLight;
					color2 = i.ControlEndLight;
				}

				if (d)
				{
					color = i.ControlStartDark;
					color2 = i.ControlEndDark;
				}

				if (!g)
				{
					color = color2;
				}

				using (Brush brush = new LinearGradientBrush(b, color, color2, 90f))
				{
					a.FillRectangle(brush, b);
				}

				Color color3 = i.ControlDark;
				if (e)
				{
					color3 = i.SelectedText;
				}

				using (Pen pen = new Pen(color3))
				{
					// Steps the outline one pixel left and up and grows it again, so the frame
					// surrounds the filled area.
					b.X--;
					b.Y--;
					b.Width++;
					b.Height++;
					a.DrawRectangle(pen, b);
				}
			}
			else
			{
				ButtonState state = ButtonState.Normal;
				if (d)
				{
					state = ButtonState.Pushed;
				}

				if (!g)
				{
					state = ButtonState.Inactive;
				}

				b.Width++;
				b.Height++;
				// ControlPaint.DrawButton is skipped for an empty or negative size.
				if (b.Width > 0 && b.Height > 0)
				{
					ControlPaint.DrawButton(a, b, state);
				}
			}

			if (d)
			{
				b.X++;
				b.Y++;
			}

			if (c != null)
			{
				// The gradient style moves the image one more pixel, so on a pushed gradient
				// button it moves two pixels.
				if (h)
				{
					b.X++;
					b.Y++;
				}

				if (g)
				{
					// The image is centered using its own size but is drawn into a fixed 16 by 16
					// box. With a 24 by 24 area and a 16 pixel image, the offsets are 4 and (24 -
					// 16 - 1) / 2 = 3.
					a.DrawImage(c, new Rectangle(b.X + (b.Width - c.Width) / 2, b.Y + (b.Height - c.Height - 1) / 2, 16, 16));
					return;
				}

				DrawImageDisabled(a, c, new Rectangle(b.X + (b.Width - c.Width) / 2, b.Y + (b.Height - c.Height - 1) / 2, 16, 16));
			}
		}

		public void DrawImage(Graphics a, Image b, int c, int d)
		{
			a.DrawImage(b, c, d);
		}

		public void DrawImage(Graphics a, Image b, Rectangle c)
		{
			a.DrawImage(b, c);
		}

		public void DrawImageDisabled(Graphics a, Image b, Rectangle c)
		{
			// The grayed copy is disposed after drawing; the source image is left untouched.
			using (Image image = GetDisabledImage(b))
			{
				a.DrawImage(image, c);
			}
		}

		private static Image GetDisabledImage(Image a)
		{
			// Redraws the source into a new bitmap of the same size through a color matrix. Its
			// first three rows give every output channel the same sum, 0.3 R + 0.59 G + 0.11 B,
			// which turns colors to gray while alpha passes through. The caller owns the returned
			// bitmap.
			Bitmap bitmap = new Bitmap(a.Width, a.Height);
			Graphics graphics = Graphics.FromImage(bitmap);
			ColorMatrix newColorMatrix = new ColorMatrix(new float[][]
			{
				new float[]
				{
					0.3f,
					0.3f,
					0.3f,
					0f,
					0f
				},
				new float[]
				{
					0.59f,
					0.59f,
					0.59f,
					0f,
					0f
				},
				new float[]
				{
					0.11f,
					0.11f,
					0.11f,
					0f,
					0f
				},
				new float[]
				{
					0f,
					0f,
					0f,
					1f,
					0f,
					0f
				},
				new float[]
				{
					0f,
					0f,
					0f,
					0f,
					1f,
					0f
				},
				new float[]
				{
					0f,
					0f,
					0f,
					0f,
					0f,
					1f
				}
			});
			ImageAttributes imageAttributes = new ImageAttributes();
			imageAttributes.SetColorMatrix(newColorMatrix);
			graphics.DrawImage(a, new Rectangle(0, 0, a.Width, a.Height), 0, 0, a.Width, a.Height, GraphicsUnit.Pixel, imageAttributes);
			graphics.Dispose();
			return bitmap;
		}

		public Rectangle GetButtonRect(Rectangle a, bool b)
		{
			// The default button width is the horizontal scroll bar arrow width minus one.
			return GetButtonRect(a, b, SystemInformation.HorizontalScrollBarArrowWidth - 1);
		}

		public Rectangle GetButtonRect(Rectangle a, bool b, int c)
		{
			return GetButtonRect(a, b, c, ButtonAlign.Right);
		}

		public Rectangle GetButtonRect(Rectangle a, bool b, int c, ButtonAlign d)
		{
			int num = SystemInformation.Border3DSize.Width;
			int num2 = SystemInformation.Border3DSize.Height;
			if (b)
			{
				// When b is true, the border on both axes drops to one pixel instead of the system
				// 3D border size.
				num = (num2 = 1);
			}

			// With b true, box (0, 0, 100, 20) and width 16, a right-aligned button is (83, 1, 16,
			// 18). A left-aligned button starts at the box's left edge with no border inset.
			return new Rectangle((d == ButtonAlign.Right) ? (a.Right - c - num) : a.Left, a.Top + num2, c, a.Height - num2 * 2);
		}

		public Rectangle GetContentRect(Rectangle a, bool b)
		{
			return GetContentRect(a, b, 0, ButtonAlign.Right);
		}

		/// <summary>
		/// Content area is the box minus borders and the button width. A width of 0 or less falls
		/// back to the default button width. With left-aligned buttons the content starts after
		/// the button width.
		/// </summary>
		public Rectangle GetContentRect(Rectangle a, bool b, int c, ButtonAlign d)
		{
			// Only the width of this rectangle is used. Both calls measure it right-aligned, which
			// does not change the width.
			Rectangle buttonRect = ((c > 0) ? GetButtonRect(a, b, c) : GetButtonRect(a, b));
			int num = SystemInformation.Border3DSize.Width;
			int num2 = SystemInformation.Border3DSize.Height;
			if (b)
			{
				num = (num2 = 1);
			}

			// Left-aligned buttons push the start of the content right by the button width. With b
			// true, box (0, 0, 100, 20) and width 16, left gives (17, 1, 82, 18) and right gives
			// (1, 1, 82, 18).
			int num3 = ((d != ButtonAlign.Right) ? buttonRect.Width : 0);
			return new Rectangle(a.Left + num + num3, a.Top + num2, a.Width - num * 2 - buttonRect.Width, a.Height - num2 * 2);
		}

		private StringFormat StringFormat { get; set; }

		public int ControlIndent => InchesToPixelsX(_defaultControlSectionIndent);

		public void DrawControlBackground(PaintEventArgs a)
		{
			using (SolidBrush brush = new SolidBrush(SystemColors.Control))
			{
				// Fills only the invalidated clip area with the system control color.
				a.Graphics.FillRectangle(brush, a.ClipRectangle);
			}
		}

		public int InchesToPixelsX(float a)
		{
			return DpiScaler.InchesToPixelsX(a);
		}

		public int InchesToPixelsY(float a)
		{
			return DpiScaler.InchesToPixelsY(a);
		}

		public int ScaleToCurrentDpiX(int a)
		{
			return DpiScaler.ScaleToCurrentDpiX(a);
		}

		public int ScaleToCurrentDpiY(int a)
		{
			return DpiScaler.ScaleToCurrentDpiY(a);
		}

		public float DpiX => DpiScaler.DpiX;

		public float DpiY => DpiScaler.DpiY;

		public ControlColors Colors { get; private set; }

		public ControlBrushes Brushes { get; private set; }

		public ControlPens Pens { get; private set; }

		public ControlFonts Fonts { get; private set; }

		/// <summary>
		/// Returns the same static array to every caller, so an element written through it changes
		/// the palette for all instances. It holds 48 opaque colors followed by Transparent.
		/// </summary>
		public Color[] CustomColors => _customColors;

		private static readonly Color[] _customColors = new Color[]
		{
			Color.FromArgb(255, 255, 255),
			Color.FromArgb(255, 192, 192),
			Color.FromArgb(255, 224, 192),
			Color.FromArgb(255, 255, 192),
			Color.FromArgb(192, 255, 192),
			Color.FromArgb(192, 255, 255),
			Color.FromArgb(192, 192, 255),
			Color.FromArgb(255, 192, 255),
			Color.FromArgb(224, 224, 224),
			Color.FromArgb(255, 128, 128),
			Color.FromArgb(255, 192, 128),
			Color.FromArgb(255, 255, 128),
			Color.FromArgb(128, 255, 128),
			Color.FromArgb(128, 255, 255),
			Color.FromArgb(128, 128, 255),
			Color.FromArgb(255, 128, 255),
			Color.FromArgb(192, 192, 192),
			Color.FromArgb(255, 0, 0),
			Color.FromArgb(255, 128, 0),
			Color.FromArgb(255, 255, 0),
			Color.FromArgb(0, 255, 0),
			Color.FromArgb(0, 255, 255),
			Color.FromArgb(0, 0, 255),
			Color.FromArgb(255, 0, 255),
			Color.FromArgb(128, 128, 128),
			Color.FromArgb(192, 0, 0),
			Color.FromArgb(192, 64, 0),
			Color.FromArgb(192, 192, 0),
			Color.FromArgb(0, 192, 0),
			Color.FromArgb(0, 192, 192),
			Color.FromArgb(0, 0, 192),
			Color.FromArgb(192, 0, 192),
			Color.FromArgb(64, 64, 64),
			Color.FromArgb(128, 0, 0),
			Color.FromArgb(128, 64, 0),
			Color.FromArgb(128, 128, 0),
			Color.FromArgb(0, 128, 0),
			Color.FromArgb(0, 128, 128),
			Color.FromArgb(0, 0, 128),
			Color.FromArgb(128, 0, 128),
			Color.FromArgb(0, 0, 0),
			Color.FromArgb(64, 0, 0),
			Color.FromArgb(128, 64, 64),
			Color.FromArgb(64, 64, 0),
			Color.FromArgb(0, 64, 0),
			Color.FromArgb(0, 64, 64),
			Color.FromArgb(0, 0, 64),
			Color.FromArgb(64, 0, 64),
			Color.Transparent
		};

		public ControlInfo ControlInfo(Type a)
		{
			// Reuses a factory already registered as a service. If there is none, a new one is
			// created and added when the provider is, or offers, an IServiceContainer, so later
			// calls find it; without a container, every call builds a fresh factory.
			ControlInfoFactory controlInfoFactory = _serviceProvider.GetService(typeof(ControlInfoFactory)) as ControlInfoFactory;
			if (controlInfoFactory == null)
			{
				IServiceContainer serviceContainer = _serviceProvider as IServiceContainer ?? _serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
				controlInfoFactory = new ControlInfoFactory(_serviceProvider, this);
				serviceContainer?.AddService(typeof(ControlInfoFactory), controlInfoFactory);
			}

			return controlInfoFactory.GetControlInfo(a, _serviceProvider, this);
		}

		public ChartGalleryInfo ChartGalleryInfo => _chartGalleryInfo ?? (_chartGalleryInfo = new ChartGalleryInfo(_serviceProvider, this));

		public void DrawHorizontalConcaveRectangle(Rectangle a, Graphics b, Color? c = null, Color? d = null)
		{
			// Angle 270 runs the gradient from ControlStart at the bottom to the darker ControlEnd
			// at the top, while 90 in the convex variant puts the lighter start at the top. The
			// vertical variants use 180 for right-to-left and 0 for left-to-right.
			DrawGradientRectangle(a, b, 270f, c, d);
		}

		public void DrawHorizontalConvexRectangle(Rectangle a, Graphics b, Color? c = null, Color? d = null)
		{
			DrawGradientRectangle(a, b, 90f, c, d);
		}

		public void DrawVerticalConcaveRectangle(Rectangle a, Graphics b, Color? c = null, Color? d = null)
		{
			DrawGradientRectangle(a, b, 180f, c, d);
		}

		public void DrawVerticalConvexRectangle(Rectangle a, Graphics b, Color? c = null, Color? d = null)
		{
			DrawGradientRectangle(a, b, 0f, c, d);
		}

		private void DrawGradientRectangle(Rectangle a, Graphics b, float c, Color? d = null, Color? e = null)
		{
			// The fill uses the same inner size as the frame; e only colors the frame, through
			// DrawFrameRectangle.
			Rectangle rect = new Rectangle(a.X, a.Y, a.Width - 1, a.Height - 1);
			Rectangle rectangle = rect;
			using (LinearGradientBrush brush = new LinearGradientBrush(rectangle, d ?? Colors.ControlStart, d ?? Colors.ControlEnd, c))
			{
				b.FillRectangle(brush, rect);
			}

			DrawFrameRectangle(a, b, e);
		}

		public void DrawFrameRectangle(Rectangle a, Graphics b, Color? c = null)
		{
			// DrawRectangle paints one pixel past the given width and height, so Width - 1 and
			// Height - 1 keep the outline inside the box.
			Rectangle rectangle = new Rectangle(a.X, a.Y, a.Width - 1, a.Height - 1);
			// Without a color, the frame uses ControlEndDark, the darkest derived control shade.
			using (Pen pen = new Pen(c ?? Colors.ControlEndDark))
			{
				b.DrawRectangle(pen, rectangle);
			}
		}
	}
}
