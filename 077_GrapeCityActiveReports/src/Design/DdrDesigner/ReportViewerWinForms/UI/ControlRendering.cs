/*
 * Paints designer controls with GDI+ and WinForms helpers and supplies the colours, brushes, pens,
 * fonts and DPI conversions they need. BaseControlRenderingImpl creates one ControlColors instance
 * and hands it to ControlBrushes and ControlPens, which read it whenever they create a brush or
 * pen, so a colour changed through its internal setters shows up in everything created afterwards.
 * ControlColors stores base system colours and derives its gradient and selection shades on each
 * read through Light, Dark and CalcColor. GetButtonRect and GetContentRect share the same border
 * rule, and ControlInfo and ChartGalleryInfo are resolved or built on demand from the injected
 * service provider.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	/// <summary>
	/// Implementation of IControlRendering whose drawing helpers work on a Graphics supplied by the
	/// caller; its own state is the colour, brush, pen and font sets, the default string format,
	/// the service provider and the cached chart gallery info.
	/// </summary>
	internal class BaseControlRenderingImpl : IControlRendering
	{
		/// <summary>
		/// Built on the first read of ChartGalleryInfo and reused for the life of this instance.
		/// </summary>
		private ChartGalleryInfo _chartGalleryInfo;

		/// <summary>
		/// Indent in inches; ControlIndent converts it to pixels at the current DPI on each read.
		/// </summary>
		private const float _defaultControlSectionIndent = 0.0625f;
		private readonly IServiceProvider _serviceProvider;

		/// <summary>
		/// A null provider is rejected here because ControlInfo and ChartGalleryInfo pass it on
		/// without further checks.
		/// </summary>
		protected BaseControlRenderingImpl(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			_serviceProvider = serviceProvider;
			Initialize();
		}

		/// <summary>
		/// Colors must be created first: Brushes and Pens keep a reference to this same instance
		/// rather than copies of its values.
		/// </summary>
		private void Initialize()
		{
			Colors = new ControlColors();
			Brushes = new ControlBrushes(Colors);
			Fonts = new ControlFonts();
			Pens = new ControlPens(Colors);
			// Default format for the DrawString overloads that take no format, based on the
			// typographic preset.
			StringFormat = new StringFormat(StringFormat.GenericTypographic);
		}

		private StringFormat StringFormat { get; set; }

		public int ControlIndent { get { return InchesToPixelsX(_defaultControlSectionIndent); } }

		/// <summary>
		/// Requires control.Parent to be set. The top is clamped at 0: parent height 30 and control
		/// height 20 give Top = 5, while control height 40 gives -5, which becomes 0.
		/// </summary>
		public void CenterVertically(Control control)
		{
			var parent = control.Parent;
			control.Top = Math.Max(0, (int)((parent.Height - control.Height) / 2.0F));
		}

		/// <summary>
		/// Nothing is drawn for EdgeStyle.None; every other style is painted as a flat 3D border on
		/// the sides selected in edges.
		/// </summary>
		public void DrawBorder(Control control, PaintEventArgs e, EdgeStyle style, Edges edges)
		{
			Rectangle borderRect = new Rectangle(0, 0, control.Width, control.Height);
			if (style != EdgeStyle.None)
			{
				// Moves the rectangle into clip coordinates: a 100x50 control with a clip starting
				// at (10,5) gives (-10,-5,100,50), which the checks below turn into (0,0,100,50)
				// with its size unchanged.
				borderRect.Offset(0 - e.ClipRectangle.Left, 0 - e.ClipRectangle.Y);
				// Draw on the edge only the part that fits within the e.ClipRectangle.
				if (borderRect.X < 0)
				{
					borderRect.X = 0;
				}
				if (borderRect.Y < 0)
				{
					borderRect.Y = 0;
				}
				ControlPaint.DrawBorder3D(e.Graphics, borderRect, Border3DStyle.Flat, ToBorder3DSides(edges));
			}
		}

		/// <summary>
		/// Translates each Edges flag to its Border3DSide counterpart one at a time; with no flags
		/// set the result is the zero value, so no side is drawn.
		/// </summary>
		private static Border3DSide ToBorder3DSides(Edges edges)
		{
			Border3DSide result = default(Border3DSide);
			if (IsSet(edges, Edges.Left))
			{
				result = Set(result, Border3DSide.Left);
			}
			if (IsSet(edges, Edges.Top))
			{
				result = Set(result, Border3DSide.Top);
			}
			if (IsSet(edges, Edges.Right))
			{
				result = Set(result, Border3DSide.Right);
			}
			if (IsSet(edges, Edges.Bottom))
			{
				result = Set(result, Border3DSide.Bottom);
			}
			return result;
		}

		/// <summary>
		/// True when any bit of setting is present in edges.
		/// </summary>
		private static bool IsSet(Edges edges, Edges setting)
		{
			return ((edges & setting) != 0);
		}

		private static Border3DSide Set(Border3DSide edges, Border3DSide setting)
		{
			return edges | setting;
		}

		public void DrawEdge(Graphics graphics, Point start, Point end)
		{
			// Uses the system ControlDark pen, which is shared and so is not disposed here.
			graphics.DrawLine(SystemPens.ControlDark, start, end);
		}

		public void DrawString(Graphics graphics, string s, Font font, Brush brush, Rectangle rect,
			StringFormat format)
		{
			// The ClearType hint stays set on the caller's Graphics after this call and affects
			// later text drawn with it.
			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			graphics.DrawString(s, font, brush, rect, format);
		}

		public void DrawString(Graphics graphics, string s, Font font, Brush brush, Rectangle rect)
		{
			DrawString(graphics, s, font, brush, rect, StringFormat);
		}

		public void DrawString(Graphics graphics, string s, Font font, Color color, Rectangle rect)
		{
			// The temporary brush lives only for this call and is disposed afterwards.
			using (var brush = new SolidBrush(color))
				DrawString(graphics, s, font, brush, rect);
		}

		/// <summary>
		/// Draws the button and, when it is in the hover state, shows that visually.
		/// </summary>
		/// <param name="graphics">The graphics.</param>
		/// <param name="rectangle">The rectangle.</param>
		/// <param name="image">The image.</param>
		/// <param name="pushed">if set to <c>true</c> [pushed].</param>
		/// <param name="selected">if set to <c>true</c> [selected].</param>
		/// <param name="hover">if set to <c>true</c> [hover].</param>
		/// <param name="enabled">if set to <c>true</c> [enabled].</param>
		/// <param name="customStyle">if set to <c>true</c> [custom style].</param>
		/// <param name="scheme">The scheme.</param>
		public void DrawButton(Graphics graphics, Rectangle rectangle, Image image, bool pushed, bool selected,
			bool hover, bool enabled, bool customStyle, ControlColors scheme)
		{
			// The rectangle is a local copy, so the size and position changes below build on each
			// other and never reach the caller. Example, custom style, 20x20 at (0,0), 16x16
			// image, not pushed: the fill uses 21x21, the border rectangle becomes (-1,-1,22,22),
			// the image offset moves it back to (0,0), and the image lands at X = (22-16)/2 = 3, Y
			// = (22-16-1)/2 = 2.
			if (customStyle)
			{
				rectangle.Width += 1;
				rectangle.Height += 1;
				Color controlStart = scheme.ControlStart;
				Color controlEnd = scheme.ControlEnd;
				if (hover)
				{
					controlStart = scheme.ControlStartLight;
					controlEnd = scheme.ControlEndLight;
				}
				// Pushed is checked after hover so it wins when both are set; a disabled button
				// then gets a flat fill because start is made equal to end.
				if (pushed)
				{
					controlStart = scheme.ControlStartDark;
					controlEnd = scheme.ControlEndDark;
				}
				if (!enabled)
				{
					controlStart = controlEnd;
				}
				using (Brush backgroundGradientBrush = new LinearGradientBrush(rectangle, controlStart, controlEnd, 90f))
				{
					graphics.FillRectangle(backgroundGradientBrush, rectangle);
				}
				Color pen = scheme.ControlDark;
				if (selected)
				{
					pen = scheme.SelectedText;
				}
				using (Pen border = new Pen(pen))
				{
					// Growing the rectangle one pixel up and left places the border just outside
					// the filled area.
					rectangle.X -= 1;
					rectangle.Y -= 1;
					rectangle.Width += 1;
					rectangle.Height += 1;
					graphics.DrawRectangle(border, rectangle);
				}
			}
			else
			{
				var buttonState = ButtonState.Normal;
				if (pushed)
				{
					buttonState = ButtonState.Pushed;
				}
				// Disabled overrides pushed because it is assigned last.
				if (!enabled)
				{
					buttonState = ButtonState.Inactive;
				}
				rectangle.Width += 1;
				rectangle.Height += 1;
				// ControlPaint.DrawButton is skipped when the grown rectangle still has no
				// positive width or height.
				if (rectangle.Width > 0 && rectangle.Height > 0)
				{
					ControlPaint.DrawButton(graphics, rectangle, buttonState);
				}
			}
			// A pushed button shifts its image one pixel right and down.
			if (pushed)
			{
				rectangle.X += 1;
				rectangle.Y += 1;
			}
			if (image != null)
			{
				// Custom style adds one more pixel to cancel the (-1,-1) shift made for the border
				// above.
				if (customStyle)
				{
					rectangle.X += 1;
					rectangle.Y += 1;
				}
				if (enabled)
				{
					// Centring uses the image's real width and height, while the target size is
					// fixed at 16x16; the extra -1 moves the vertical position up by half a pixel
					// before truncation.
					graphics.DrawImage(image,
						new Rectangle(rectangle.X + (rectangle.Width - image.Width) / 2,
							rectangle.Y + (rectangle.Height - image.Height - 1) / 2, 16, 16));
				}
				else
				{
					// Same placement as the enabled path, but a greyscale copy is drawn.
					DrawImageDisabled(graphics, image,
						new Rectangle(rectangle.X + (rectangle.Width - image.Width) / 2,
							rectangle.Y + (rectangle.Height - image.Height - 1) / 2, 16, 16));
				}
			}
		}

		public void DrawImage(Graphics graphics, Image image, int x, int y)
		{
			graphics.DrawImage(image, x, y);
		}

		public void DrawImage(Graphics graphics, Image image, Rectangle rectangle)
		{
			graphics.DrawImage(image, rectangle);
		}

		public void DrawImageDisabled(Graphics graphics, Image image, Rectangle rectangle)
		{
			// A greyscale bitmap is created and disposed on every call.
			using (Image disabledImage = GetDisabledImage(image))
				graphics.DrawImage(disabledImage, rectangle);
		}

		/// <summary>
		/// Returns a new bitmap that the caller owns. The matrix puts 0.3 of red, 0.59 of green and
		/// 0.11 of blue into every output channel and passes alpha through, so each pixel becomes a
		/// grey of its weighted brightness.
		/// </summary>
		private static Image GetDisabledImage(Image image)
		{
			Bitmap disabled = new Bitmap(image.Width, image.Height);
			Graphics disabledGraphics = Graphics.FromImage(disabled);
			ColorMatrix disabledMatrix = new ColorMatrix(new[]
			{
				new[] {0.3F, 0.3F, 0.3F, 0F, 0F},
				new[] {0.59F, 0.59F, 0.59F, 0F, 0F},
				new[] {0.11F, 0.11F, 0.11F, 0F, 0F},
				new float[] {0, 0, 0, 1, 0, 0},
				new float[] {0, 0, 0, 0, 1, 0},
				new float[] {0, 0, 0, 0, 0, 1}
			});

			// The attributes carry the matrix into the DrawImage call below, which copies the
			// source at full size pixel for pixel.
			ImageAttributes attributes = new ImageAttributes();
			attributes.SetColorMatrix(disabledMatrix);

			disabledGraphics.DrawImage(image,
				new Rectangle(0, 0, image.Width, image.Height),
				0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);

			disabledGraphics.Dispose();
			return disabled;
		}

		public Rectangle GetButtonRect(Rectangle rectangle, bool forceSystemBorders)
		{
			// Default width is one pixel narrower than the system scroll-bar arrow, and the button
			// is right-aligned.
			return GetButtonRect(rectangle, forceSystemBorders,
				SystemInformation.HorizontalScrollBarArrowWidth - 1);
		}

		public Rectangle GetButtonRect(Rectangle rectangle, bool forceSystemBorders, int buttonWidth)
		{
			return GetButtonRect(rectangle, forceSystemBorders, buttonWidth, ButtonAlign.Right);
		}

		/// <summary>
		/// forceSystemBorders replaces the system 3D border size with one pixel on every side.
		/// Example with it set, for (0,0,100,20) and width 16: a right button is (83,1,16,18); a
		/// left button starts at X = 0, with no border offset.
		/// </summary>
		public Rectangle GetButtonRect(Rectangle rectangle, bool forceSystemBorders, int buttonWidth, ButtonAlign alignment)
		{
			int borderLeftRight = SystemInformation.Border3DSize.Width;
			int borderTopBottom = SystemInformation.Border3DSize.Height;
			if (forceSystemBorders)
			{
				borderLeftRight = borderTopBottom = 1;
			}
			return new Rectangle(
				alignment == ButtonAlign.Right ? rectangle.Right - buttonWidth - borderLeftRight : rectangle.Left,
				rectangle.Top + borderTopBottom, buttonWidth, rectangle.Height - (borderTopBottom * 2));
		}

		public Rectangle GetContentRect(Rectangle rectangle, bool forceSystemBorders)
		{
			return GetContentRect(rectangle, forceSystemBorders, 0, ButtonAlign.Right);
		}

		public Rectangle GetContentRect(Rectangle rectangle, bool forceSystemBorders, int buttonWidth, ButtonAlign alignment)
		{
			// The button rectangle is only used for its width; a width of 0 or less falls back to
			// the system-derived default width, so the two-argument overload still reserves room
			// for a default button.
			Rectangle button = buttonWidth > 0 ? GetButtonRect(rectangle, forceSystemBorders, buttonWidth) : GetButtonRect(rectangle, forceSystemBorders);
			int borderLeftRight = SystemInformation.Border3DSize.Width;
			int borderTopBottom = SystemInformation.Border3DSize.Height;
			if (forceSystemBorders)
			{
				borderLeftRight = borderTopBottom = 1;
			}
			// Placement comes from this alignment argument alone. Example with forceSystemBorders,
			// (0,0,100,20) and width 16: left alignment gives (17,1,82,18); right alignment starts
			// at X = 1 with the same width.
			var buttonOffset = alignment == ButtonAlign.Left ? button.Width : 0;
			return new Rectangle(rectangle.Left + borderLeftRight + buttonOffset, rectangle.Top + borderTopBottom, rectangle.Width - (borderLeftRight * 2) - button.Width, rectangle.Height - (borderTopBottom * 2));
		}

		public void DrawControlBackground(PaintEventArgs e)
		{
			// Fills only the invalidated clip area, with a brush created and disposed per call.
			using (var brush = new SolidBrush(SystemColors.Control))
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
		}

		public int InchesToPixelsX(float inches)
		{
			// All DPI values and conversions delegate to the static DpiScaler, so every instance
			// reports the same numbers.
			return DpiScaler.InchesToPixelsX(inches);
		}

		public int InchesToPixelsY(float inches)
		{
			return DpiScaler.InchesToPixelsY(inches);
		}

		public int ScaleToCurrentDpiX(int pixels)
		{
			return DpiScaler.ScaleToCurrentDpiX(pixels);
		}


		public int ScaleToCurrentDpiY(int pixels)
		{
			return DpiScaler.ScaleToCurrentDpiY(pixels);
		}

		public float DpiX { get { return DpiScaler.DpiX; } }

		public float DpiY { get { return DpiScaler.DpiY; } }

		public ControlColors Colors { get; private set; }

		public ControlBrushes Brushes { get; private set; }

		public ControlPens Pens { get; private set; }

		public ControlFonts Fonts { get; private set; }

		/// <summary>
		/// The same static array is returned on every read.
		/// </summary>
		public Color[] CustomColors => _customColors;

		public ControlInfo ControlInfo(Type type)
		{
			// A registered factory is used first. Otherwise one is built and registered when the
			// provider is, or can supply, an IServiceContainer, so later calls reuse it; without a
			// container a new factory is built on every call.
			var factory = _serviceProvider.GetService(typeof(ControlInfoFactory)) as ControlInfoFactory;

			if (factory == null)
			{
				var container = _serviceProvider as IServiceContainer ?? _serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
				factory = new ControlInfoFactory(_serviceProvider, this);
				container?.AddService(typeof(ControlInfoFactory), factory);
			}

			return factory.GetControlInfo(type, _serviceProvider, this);
		}

		public ChartGalleryInfo ChartGalleryInfo
		{
			// Created lazily on the first access and then cached.
			get { return _chartGalleryInfo ?? (_chartGalleryInfo = new ChartGalleryInfo(_serviceProvider, this)); }
		}

		/// <summary>
		/// The brush angle sets the direction: 90 and 0 put the start colour at the top or left,
		/// while 270 and 180 reverse it, which gives the convex and concave looks.
		/// </summary>
		public void DrawHorizontalConcaveRectangle(Rectangle rect, Graphics graphics,
			 Color? startColor = null, Color? endColor = null)
			=> DrawGradientRectangle(rect, graphics, 270f, startColor, endColor);

		public void DrawHorizontalConvexRectangle(Rectangle rect, Graphics graphics,
			 Color? startColor = null, Color? endColor = null)
			=> DrawGradientRectangle(rect, graphics, 90, startColor, endColor);

		public void DrawVerticalConcaveRectangle(Rectangle rect, Graphics graphics,
			 Color? startColor = null, Color? endColor = null)
			=> DrawGradientRectangle(rect, graphics, 180f, startColor, endColor);

		public void DrawVerticalConvexRectangle(Rectangle rect, Graphics graphics,
			 Color? startColor = null, Color? endColor = null)
			=> DrawGradientRectangle(rect, graphics, 0, startColor, endColor);

		private void DrawGradientRectangle(Rectangle rect, Graphics graphics, float angle,
			Color? startColor = null, Color? endColor = null)
		{
			// HighMixed: Graphics.FillRectangle method can only draw rgiht and bottom lines when the rect.Width and rect.Height > 2 * pen.Width.
			// So decrease one pixel for rect.Width and rect.Height could be fix the problem.
			var rectForDraw = new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
			using (var brush = new LinearGradientBrush(rectForDraw, startColor ?? Colors.ControlStart, startColor ?? Colors.ControlEnd, angle))
				graphics.FillRectangle(brush, rectForDraw);

			// The frame is drawn over the edge of the fill, with endColor passed on as the frame
			// colour.
			DrawFrameRectangle(rect, graphics, endColor);
		}

		public void DrawFrameRectangle(Rectangle rect, Graphics graphics, Color? borderColor = null)
		{
			// HighMixed: Graphics.FillRectangle method can only draw rgiht and bottom lines when the rect.Width and rect.Height > 2 * pen.Width.
			// So decrease one pixel for rect.Width and rect.Height could be fix the problem.
			var rectForDraw = new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
			// Without a colour, the frame uses ControlEndDark, the darkest derived control shade.
			using (var pen = new Pen(borderColor ?? Colors.ControlEndDark))
				graphics.DrawRectangle(pen, rectForDraw);
		}

		/// <summary>
		/// Fixed palette exposed through CustomColors; its last entry is Transparent.
		/// </summary>
		private static readonly Color[] _customColors = {
					Color.FromArgb(0xff, 0xff, 0xff),
					Color.FromArgb(0xff, 0xc0, 0xc0),
					Color.FromArgb(0xff, 0xe0, 0xc0),
					Color.FromArgb(0xff, 0xff, 0xc0),
					Color.FromArgb(0xc0, 0xff, 0xc0),
					Color.FromArgb(0xc0, 0xff, 0xff),
					Color.FromArgb(0xc0, 0xc0, 0xff),
					Color.FromArgb(0xff, 0xc0, 0xff),
					Color.FromArgb(0xe0, 0xe0, 0xe0),
					Color.FromArgb(0xff, 0x80, 0x80),
					Color.FromArgb(0xff, 0xc0, 0x80),
					Color.FromArgb(0xff, 0xff, 0x80),
					Color.FromArgb(0x80, 0xff, 0x80),
					Color.FromArgb(0x80, 0xff, 0xff),
					Color.FromArgb(0x80, 0x80, 0xff),
					Color.FromArgb(0xff, 0x80, 0xff),
					Color.FromArgb(0xc0, 0xc0, 0xc0),
					Color.FromArgb(0xff, 0x00, 0x00),
					Color.FromArgb(0xff, 0x80, 0x00),
					Color.FromArgb(0xff, 0xff, 0x00),
					Color.FromArgb(0x00, 0xff, 0x00),
					Color.FromArgb(0x00, 0xff, 0xff),
					Color.FromArgb(0x00, 0x00, 0xff),
					Color.FromArgb(0xff, 0x00, 0xff),
					Color.FromArgb(0x80, 0x80, 0x80),
					Color.FromArgb(0xc0, 0x00, 0x00),
					Color.FromArgb(0xc0, 0x40, 0x00),
					Color.FromArgb(0xc0, 0xc0, 0x00),
					Color.FromArgb(0x00, 0xc0, 0x00),
					Color.FromArgb(0x00, 0xc0, 0xc0),
					Color.FromArgb(0x00, 0x00, 0xc0),
					Color.FromArgb(0xc0, 0x00, 0xc0),
					Color.FromArgb(0x40, 0x40, 0x40),
					Color.FromArgb(0x80, 0x00, 0x00),
					Color.FromArgb(0x80, 0x40, 0x00),
					Color.FromArgb(0x80, 0x80, 0x00),
					Color.FromArgb(0x00, 0x80, 0x00),
					Color.FromArgb(0x00, 0x80, 0x80),
					Color.FromArgb(0x00, 0x00, 0x80),
					Color.FromArgb(0x80, 0x00, 0x80),
					Color.FromArgb(0x00, 0x00, 0x00),
					Color.FromArgb(0x40, 0x00, 0x00),
					Color.FromArgb(0x80, 0x40, 0x40),
					Color.FromArgb(0x40, 0x40, 0x00),
					Color.FromArgb(0x00, 0x40, 0x00),
					Color.FromArgb(0x00, 0x40, 0x40),
					Color.FromArgb(0x00, 0x00, 0x40),
					Color.FromArgb(0x40, 0x00, 0x40),
					Color.Transparent
				};
	}

	/// <summary>
	/// Colour scheme used by the rendering helpers. Stored colours change only through the internal
	/// setters, while derived shades are recalculated on every read.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ControlColors
	{
		/// <summary>
		/// Override slots: while one is null, the matching property derives its value from other
		/// colours; once set, the stored value is returned.
		/// </summary>
		private Color? _toolbarBackgroundStart;
		private Color? _contentDark;
		private Color? _contentLight;
		private Color? _selectedHighlight;

		public ControlColors()
		{
			// These values are read once, so a system colour change after construction is not
			// picked up unless the properties are set again.
			ControlBackground = SystemColors.Control;
			ControlDark = SystemColors.ControlDark;
			ControlLightLight = SystemColors.ControlLightLight;
			ControlText = SystemColors.ControlText;
			// The title bar gradient comes from the application workspace colour, 40 lighter per
			// channel at the start and 20 darker at the end.
			TitleBarBackgroundStart = Light(SystemColors.AppWorkspace, 40);
			TitleBarBackgroundEnd = Dark(SystemColors.AppWorkspace, 20);
			ActiveCaptionStart = NativeMethods.GetSysColorEx(NativeMethods.SysColorIndex.COLOR_GRADIENTACTIVECAPTION);
			ActiveCaptionText = SystemColors.ActiveCaptionText;
			InactiveCaptionStart = NativeMethods.GetSysColorEx(NativeMethods.SysColorIndex.COLOR_GRADIENTINACTIVECAPTION);
			InactiveCaptionEnd = SystemColors.InactiveCaption;
			InactiveBorder = SystemColors.InactiveBorder;
			ToolbarBackgroundEnd = Color.Empty;
			Window = SystemColors.Window;
			WindowText = SystemColors.WindowText;
			GrayText = SystemColors.GrayText;
			Info = SystemColors.Info;
			InfoText = SystemColors.InfoText;
			Highlight = SystemColors.Highlight;
			HighlightText = SystemColors.HighlightText;
		}

		public Color ControlBackground { get; internal set; }

		/// <summary>
		/// Derived on each read: a background of (240,240,240) gives ControlStart (255,255,255)
		/// after clamping, ControlEnd (230,230,230) and ControlEndDark (210,210,210).
		/// </summary>
		public Color ControlStart { get { return Light(ControlBackground, 30); } }

		public Color ControlLightLight { get; internal set; }

		public Color ControlText { get; internal set; }

		public Color ControlStartLight { get { return Light(ControlStart, 20); } }

		public Color ControlStartDark { get { return Dark(ControlStart, 20); } }

		public Color ControlEnd { get { return Dark(ControlBackground, 10); } }

		public Color ControlEndLight { get { return Light(ControlEnd, 20); } }


		public Color ControlEndDark { get { return Dark(ControlEnd, 20); } }

		public Color ControlDark { get; internal set; }

		public Color ActiveCaptionStart { get; internal set; }

		public Color ActiveCaptionText { get; internal set; }

		public Color InactiveCaptionStart { get; internal set; }

		public Color InactiveCaptionEnd { get; internal set; }

		public Color InactiveBorder { get; internal set; }

		public Color TitleBarBackgroundStart { get; internal set; }

		public Color TitleBarBackgroundEnd { get; internal set; }

		/// <summary>
		/// Returns the override when set, otherwise ControlBackground darkened by 30 per channel.
		/// </summary>
		public Color ToolbarBackgroundStart { get { return _toolbarBackgroundStart ?? Dark(ControlBackground, 30); } internal set { _toolbarBackgroundStart = value; } }

		public Color ToolbarBackgroundEnd { get; internal set; }


		/// <summary>
		/// Blends Window and ControlBackground, with a weight of 200/255 on Window.
		/// </summary>
		public Color Content { get { return CalcColor(Window, ControlBackground, 200); } }

		public Color ContentLight { get { return _contentLight ?? Light(Content, 15); } internal set { _contentLight = value; } }

		public Color ContentDark { get { return _contentDark ?? Dark(Content, 10); } internal set { _contentDark = value; } }

		/// <summary>
		/// The three highlight shades differ only in how much Highlight they take against Window,
		/// out of 255: 130 for Focus, 90 for Selected and 220 for SelectedText.
		/// </summary>
		public Color Focus { get { return CalcColor(Highlight, Window, 130); } }

		public Color Selected { get { return CalcColor(Highlight, Window, 90); } }

		public Color SelectedText { get { return CalcColor(Highlight, Window, 220); } }


		public Color Window { get; internal set; }

		public Color WindowText { get; internal set; }

		public Color GrayText { get; internal set; }

		public Color Info { get; internal set; }

		public Color InfoText { get; internal set; }

		public Color Highlight { get; internal set; }

		public Color HighlightText { get; internal set; }

		public Color SelectedHighlight { get { return _selectedHighlight ?? Dark(Selected, 15); } internal set { _selectedHighlight = value; } }

		/// <summary>
		/// Adds value to each channel and saturates at 255. The sum is computed as int, so the test
		/// sees values above 255 before the byte could wrap. The result is always opaque:
		/// (250,100,0) lightened by 20 gives (255,120,20).
		/// </summary>
		public static Color Light(Color baseColor, byte value)
		{
			byte r = baseColor.R;
			byte g = baseColor.G;
			byte b = baseColor.B;
			if ((r + value) > 255)
			{
				r = 255;
			}
			else
			{
				r += value;
			}
			if ((g + value) > 255)
			{
				g = 255;
			}
			else
			{
				g += value;
			}
			if ((b + value) > 255)
			{
				b = 255;
			}
			else
			{
				b += value;
			}
			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Mirror of Light: it subtracts and clamps at 0, with int arithmetic letting the test see
		/// negative values; (10,100,200) darkened by 20 gives (0,80,180).
		/// </summary>
		public static Color Dark(Color baseColor, byte value)
		{
			byte r = baseColor.R;
			byte g = baseColor.G;
			byte b = baseColor.B;
			if ((r - value) < 0)
			{
				r = 0;
			}
			else
			{
				r -= value;
			}
			if ((g - value) < 0)
			{
				g = 0;
			}
			else
			{
				g -= value;
			}
			if ((b - value) < 0)
			{
				b = 0;
			}
			else
			{
				b -= value;
			}
			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Each channel is color × alpha/255 plus alphaOnWhite × (255 − alpha)/255, truncated by
		/// the byte cast, after both inputs are forced opaque. Example: (255,0,0) over (0,0,255)
		/// with alpha 51 gives (51,0,204).
		/// </summary>
		private static Color CalcColor(Color color, Color alphaOnWhite, int alpha)
		{
			var a = Color.FromArgb(255, color);
			var w = Color.FromArgb(255, alphaOnWhite);
			float aR = a.R;
			float aG = a.G;
			float aB = a.B;
			float wR = w.R;
			float wG = w.G;
			float wB = w.B;
			byte r = (byte)(((aR * alpha) / 255f) + (wR * ((255 - alpha) / 255f)));
			byte g = (byte)(((aG * alpha) / 255f) + (wG * ((255 - alpha) / 255f)));
			byte b = (byte)(((aB * alpha) / 255f) + (wB * ((255 - alpha) / 255f)));
			return Color.FromArgb(255, r, g, b);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ControlBrushes
	{
		/// <summary>
		/// Shared ControlColors read at each call, so later colour changes show up in brushes
		/// created afterwards.
		/// </summary>
		private readonly ControlColors _colors;

		public ControlBrushes(ControlColors colors)
		{
			_colors = colors;
		}

		/// <summary>
		/// Each read creates a new brush that the caller must dispose.
		/// </summary>
		public Brush ControlBackground { get { return new SolidBrush(_colors.ControlBackground); } }

		public Brush Focused { get { return new SolidBrush(_colors.Focus); } }

		public Brush Selected { get { return new SolidBrush(_colors.Selected); } }

		public Brush CreateControlBrush(Rectangle rectangle, float angle)
		{
			return new LinearGradientBrush(rectangle, _colors.ControlStart, _colors.ControlEnd, angle);
		}

		public Brush CreateControlLightBrush(Rectangle rectangle, float angle)
		{
			return new LinearGradientBrush(rectangle, _colors.ControlStartLight, _colors.ControlEndLight, angle);
		}

		public Brush ActiveCaptionText { get { return new SolidBrush(_colors.ActiveCaptionText); } }

		/// <summary>
		/// Returns the system-owned brush rather than a new one; disposing it throws.
		/// </summary>
		public Brush WindowText { get { return SystemBrushes.WindowText; } }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ControlPens
	{
		private readonly ControlColors _colors;

		public ControlPens(ControlColors colors)
		{
			_colors = colors;
		}

		/// <summary>
		/// Each read creates a new pen that the caller must dispose.
		/// </summary>
		public Pen SelectedText { get { return new Pen(_colors.SelectedText); } }

		public Pen ControlDark { get { return new Pen(_colors.ControlDark); } }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ControlFonts : IDisposable
	{
		public ControlFonts()
		{
			// TitleBar is two points larger than Dialog and bold; the other fonts use fixed sizes
			// whatever the dialog font is.
			Dialog = DefaultFontFactory.ApplicationDefaultFont;
			TitleBar = DefaultFontFactory.GetApplicationDefaultFont(Dialog.Size + 2f, FontStyle.Bold);
			ListHeader = DefaultFontFactory.GetApplicationDefaultFont(8f, FontStyle.Regular);
			ListItem = DefaultFontFactory.GetApplicationDefaultFont(7f, FontStyle.Regular);
			PageListItemTitle = DefaultFontFactory.GetApplicationDefaultFont(10f, FontStyle.Regular);
			PageListItemSubtitle = DefaultFontFactory.GetApplicationDefaultFont(7f, FontStyle.Regular);
			Tooltip = DefaultFontFactory.GetApplicationDefaultFont(9f, FontStyle.Regular);
		}

		public Font Dialog { get; }

		public Font TitleBar { get; }

		public Font ListItem { get; }

		public Font ListHeader { get; }

		public Font PageListItemTitle { get; }

		public Font PageListItemSubtitle { get; }

		public Font Tooltip { get; }

		/// <summary>
		/// Disposes all seven fonts, Dialog included.
		/// </summary>
		public void Dispose()
		{
			TitleBar?.Dispose();
			Dialog?.Dispose();
			ListItem?.Dispose();
			ListHeader?.Dispose();
			PageListItemTitle?.Dispose();
			PageListItemSubtitle?.Dispose();
			Tooltip?.Dispose();
		}
	}
}
