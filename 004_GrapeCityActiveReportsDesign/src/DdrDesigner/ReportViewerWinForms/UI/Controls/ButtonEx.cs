/*
 * Paints a push button entirely by hand: an optional shadow, a gradient background, a rounded
 * border, a focus rectangle, an image and text. OnPaint passes the full control rectangle to
 * DrawButton. DrawButton picks gradient colors from the hover and pressed flags and from
 * UseCustomRenderer, then paints the layers in order. It calls CalcRectangles to place the image
 * and text inside a 4-pixel inset, and DrawImage and DrawText then paint them. Mouse and focus
 * handlers update _isMouseOver and _isPressed and invalidate, and each color setter invalidates
 * too, so the next paint picks up the change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	public partial class ButtonEx : Button, ILayoutControl, ILayoutIndentable
	{
		/// <summary>
		/// UserPaint together with AllPaintingInWmPaint means OnPaint draws everything.
		/// SupportsTransparentBackColor with Opaque off lets the Transparent BackColor show the
		/// parent behind the corners. The font and default colors come from the theme's
		/// ControlRendering.
		/// </summary>
		public ButtonEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.Opaque, false);
			BackColor = Color.Transparent;
			_wordWrap = false;
			_controlRendering = new ControlRendering(serviceProvider, themeManager);
			_controlInfo = _controlRendering.ControlInfo(typeof(ButtonEx)) as ButtonInfo;
			Font = _controlInfo.Font;
			UseShadow = true;
			CornerRadius = 4;
			clStart = _controlRendering.Colors.ControlStart;
			clEnd = _controlRendering.Colors.ControlEnd;
			clBorderStart = _controlRendering.Colors.ControlStartDark;
			clBorderEnd = _controlRendering.Colors.ControlEndDark;
			_borderColor = _controlRendering.Colors.ControlStartDark;
		}

		/// <summary>
		/// The getter is private, so from outside this is write-only. Only the custom-renderer path
		/// reads it, for the border.
		/// </summary>
		public Color BorderColor
		{
			private get
			{
				return _borderColor;
			}
			set
			{
				_borderColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The clBorderStart and clBorderEnd fields feed only the shadow gradient here. They are
		/// seeded from the theme's dark control colors.
		/// </summary>
		internal Color ShadowStartColor
		{
			private get
			{
				return clBorderStart;
			}
			set
			{
				clBorderStart = value;
				Invalidate();
			}
		}

		internal Color ShadowEndColor
		{
			private get
			{
				return clBorderEnd;
			}
			set
			{
				clBorderEnd = value;
				Invalidate();
			}
		}

		internal Color BackStartColor
		{
			private get
			{
				return clStart;
			}
			set
			{
				clStart = value;
				Invalidate();
			}
		}

		internal Color BackEndColor
		{
			private get
			{
				return clEnd;
			}
			set
			{
				clEnd = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Layers are painted back to front: shadow, background, border, focus rectangle, image,
		/// text. shapeRect is cr inset by one pixel, so a 75x23 control gives 1,1,73,21.
		/// </summary>
		private void DrawButton(Graphics graphics, Rectangle cr, string text, Font font)
		{
			var shapeRect = new Rectangle(cr.X + 1, cr.Y + 1, cr.Width - 2, cr.Height - 2);
			Color startColor = BackStartColor;
			Color endColor = BackEndColor;
			if (UseCustomRenderer)
			{
				// The custom renderer derives its hover and pressed colors by lightening or
				// darkening the configured colors by 30. The default path takes fixed theme colors
				// instead.
				if (_isMouseOver)
				{
					startColor = ControlColors.Light(BackStartColor, 30);
					endColor = ControlColors.Light(BackEndColor, 30);
				}

				// This check runs after the hover check, so a press while hovering shows the
				// pressed colors.
				if (_isPressed)
				{
					startColor = ControlColors.Dark(BackStartColor, 30);
					endColor = ControlColors.Dark(BackEndColor, 30);
				}
			}
			else
			{
				if (_isMouseOver)
				{
					startColor = _controlRendering.Colors.ControlStartLight;
					endColor = _controlRendering.Colors.ControlEndLight;
				}

				if (_isPressed)
				{
					startColor = _controlRendering.Colors.ControlStartDark;
					endColor = _controlRendering.Colors.ControlEndDark;
				}
			}

			if (UseShadow)
			{
				// The shadow is shifted one pixel right and down. With shapeRect 1,1,73,21 it
				// covers 2,2,72,20, while the default background covers 2,2,71,19, leaving a
				// one-pixel shadow strip on the right and bottom. The custom background uses the
				// same rectangle as the shadow, so it paints over it.
				var r = new Rectangle(shapeRect.X + 1, shapeRect.Y + 1, shapeRect.Width - 1, shapeRect.Height - 1);
				using (var shadowBr = new LinearGradientBrush(r, ShadowStartColor, ShadowEndColor, 90.0f))
				{
					graphics.FillRectangle(shadowBr, r);
				}
			}

			var rBckgrd = UseCustomRenderer
				? new Rectangle(shapeRect.X + 1, shapeRect.Y + 1, shapeRect.Width - 1, shapeRect.Height - 1)
				: new Rectangle(shapeRect.X + 1, shapeRect.Y + 1, shapeRect.Width - 2, shapeRect.Height - 2);
			using (var br = new LinearGradientBrush(rBckgrd, startColor, endColor, 90.0f))
			{
				graphics.FillRectangle(br, rBckgrd);
			}

			// Antialiasing is switched on only for the rounded border and restored afterwards, so
			// the later rectangles, image and text draw with the caller's original mode.
			var sm = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			// Without the custom renderer, BorderColor is ignored and the border is the theme's
			// ControlDark darkened by 30.
			Color borderColor = UseCustomRenderer ? BorderColor : ControlColors.Dark(_controlRendering.Colors.ControlDark, 30);
			using (var borderPen = new Pen(borderColor))
			{
				nz.DrawRoundedRectangle(graphics, borderPen, shapeRect, new Size(CornerRadius, CornerRadius));
				// The default button gets a second, square outline just inside the rounded one,
				// giving it a heavier border.
				if (IsDefault && !UseCustomRenderer)
				{
					graphics.DrawRectangle(borderPen, new Rectangle(shapeRect.X + 1,
						shapeRect.Y + 1, shapeRect.Width - 2, shapeRect.Height - 2));
				}
			}
			graphics.SmoothingMode = sm;
			if (Focused && !UseCustomRenderer)
			{
				// The focus rectangle sits four pixels in, matching the content inset used for the
				// image and text below.
				var focusRect = new Rectangle(cr.X + 4, cr.Y + 4, cr.Width - 7, cr.Height - 7);
				ControlPaint.DrawFocusRectangle(graphics, focusRect, _controlRendering.Colors.ControlDark,
					_controlRendering.Colors.ControlBackground);
			}

			CalcRectangles(out var textRect, out var imageRect, new Rectangle(cr.X + 4, cr.Y + 4, cr.Width - 8, cr.Height - 8), graphics, ImageList,
				ImageIndex, Image, text, _wordWrap, RightToLeft, font, ImageAlign, TextAlign, _isPressed);

			DrawImage(graphics, Enabled, imageRect, ImageList, ImageIndex, Image);

			DrawText(graphics, text, _wordWrap, RightToLeft, Enabled, ForeColor,
				textRect, font, TextAlign, ImageAlign);
		}

		/// <summary>
		/// The image size comes from the ImageList when the index is valid, otherwise from Image,
		/// and is empty when neither applies. Text is measured with the same StringFormat that
		/// DrawText uses. When both alignments are MiddleCenter, the image and text form one
		/// centered block with the image first. For example, with r width 67, image 16 and text 30,
		/// offsetX is 10, so the image spans r.X+10 to r.X+26. The centered text in the narrowed
		/// bounds then starts right after it.
		/// </summary>
		private static void CalcRectangles(out Rectangle textBounds, out Rectangle imageRect,
			Rectangle r, Graphics graphics, ImageList imageList,
			int imageIndex, Image image, string text, bool wordWrap, RightToLeft rightToLeft, Font font,
			ContentAlignment imageAlign, ContentAlignment textAlign, bool isPressed)
		{
			var imageSize = Size.Empty;
			if (imageList != null && imageIndex >= 0)
			{
				// An out-of-range index leaves the size empty, so a set Image is used instead.
				if (imageIndex < imageList.Images.Count)
				{
					imageSize = imageList.ImageSize;
				}
			}
			if (imageSize.IsEmpty && image != null)
			{
				imageSize = new Size(image.Width, image.Height);
			}

			SizeF textSize;
			using (var sf = GetStringFormat(wordWrap, rightToLeft, textAlign, imageAlign))
			{
				textSize = graphics.MeasureString(text, font, new SizeF(r.Width, r.Height), sf);
			}

			textBounds = new Rectangle(r.X, r.Y, r.Width, r.Height);
			imageRect = new Rectangle(r.X, r.Y, imageSize.Width, imageSize.Height);
			if ((textAlign == ContentAlignment.MiddleCenter) && (imageAlign == ContentAlignment.MiddleCenter))
			{
				textBounds.X += imageSize.Width;
				textBounds.Width -= imageSize.Width;
				var offsetX = (int)((r.Width - imageSize.Width - textSize.Width) / 2);
				imageRect.X = r.X + offsetX;
				imageRect.Y = r.Y + (r.Height - imageSize.Height) / 2;
			}
			else
			{
				// In every other case the text keeps the whole rectangle and only the image moves,
				// so the two can overlap.
				switch (imageAlign)
				{
					case ContentAlignment.TopLeft:
						imageRect.X = r.X;
						imageRect.Y = r.Y;
						break;
					case ContentAlignment.TopCenter:
						imageRect.X = r.X + (r.Width - imageSize.Width) / 2;
						imageRect.Y = r.Y;
						break;
					case ContentAlignment.TopRight:
						imageRect.X = r.Right - imageSize.Width;
						imageRect.Y = r.Y;
						break;
					case ContentAlignment.MiddleLeft:
						imageRect.X = r.X;
						imageRect.Y = r.Y + (r.Height - imageSize.Height) / 2;
						break;
					case ContentAlignment.MiddleCenter:
						imageRect.X = r.X + (r.Width - imageSize.Width) / 2;
						imageRect.Y = r.Y + (r.Height - imageSize.Height) / 2;
						break;
					case ContentAlignment.MiddleRight:
						imageRect.X = r.Right - imageSize.Width;
						imageRect.Y = r.Y + (r.Height - imageSize.Height) / 2;
						break;
					case ContentAlignment.BottomLeft:
						imageRect.X = r.X;
						imageRect.Y = r.Bottom - imageSize.Height;
						break;
					case ContentAlignment.BottomCenter:
						imageRect.X = r.X + (r.Width - imageSize.Width) / 2;
						imageRect.Y = r.Bottom - imageSize.Height;
						break;
					case ContentAlignment.BottomRight:
						imageRect.X = r.Right - imageSize.Width;
						imageRect.Y = r.Bottom - imageSize.Height;
						break;
				}
			}
			// A pressed button shifts its image and text one pixel down and right.
			if (isPressed)
			{
				textBounds.X++;
				textBounds.Y++;
				imageRect.X++;
				imageRect.Y++;
			}
		}

		/// <summary>
		/// A valid ImageList entry takes precedence over Image. A disabled control draws either one
		/// through DrawImageDisabled, and nothing is drawn when neither is set.
		/// </summary>
		private void DrawImage(Graphics graphics, bool enabled, Rectangle imageRect, ImageList imageList, int imageIndex,
			Image image)
		{
			if ((imageList != null && imageIndex >= 0 && imageIndex < imageList.Images.Count) || (image != null))
			{
				if ((imageList != null && imageIndex >= 0 && imageIndex < imageList.Images.Count))
				{
					if (enabled)
					{
						imageList.Draw(graphics, imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height, imageIndex);
					}
					else
					{
						_controlRendering.DrawImageDisabled(graphics, imageList.Images[imageIndex], imageRect);
					}
				}
				else
				{
					if (enabled)
					{
						graphics.DrawImage(image, imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height);
					}
					else
					{
						_controlRendering.DrawImageDisabled(graphics, image, imageRect);
					}
				}
			}
		}

		/// <summary>
		/// Both callers dispose the returned StringFormat. Overlong text ends in an ellipsis, and
		/// it wraps only when wordWrap is set. HotkeyPrefix.Show draws an ampersand as an underline
		/// on the next character. Horizontal alignment maps to Alignment and vertical alignment to
		/// LineAlignment, and both are centered whenever both alignments are MiddleCenter.
		/// </summary>
		private static StringFormat GetStringFormat(bool wordWrap, RightToLeft rightToLeft, ContentAlignment textAlign,
			ContentAlignment imageAlign)
		{
			var stringFormat = new StringFormat()
			{
				Trimming = StringTrimming.EllipsisCharacter,
				FormatFlags = 0
			};
			if (!wordWrap)
				stringFormat.FormatFlags = StringFormatFlags.NoWrap;
			stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			if (rightToLeft == RightToLeft.Yes)
			{
				stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}

			if ((textAlign == ContentAlignment.MiddleCenter) && (imageAlign == ContentAlignment.MiddleCenter))
			{
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;
			}
			else
			{
				switch (textAlign)
				{
					case ContentAlignment.TopLeft:
						stringFormat.Alignment = StringAlignment.Near;
						stringFormat.LineAlignment = StringAlignment.Near;
						break;
					case ContentAlignment.TopCenter:
						stringFormat.Alignment = StringAlignment.Center;
						stringFormat.LineAlignment = StringAlignment.Near;
						break;
					case ContentAlignment.TopRight:
						stringFormat.Alignment = StringAlignment.Far;
						stringFormat.LineAlignment = StringAlignment.Near;
						break;
					case ContentAlignment.MiddleLeft:
						stringFormat.Alignment = StringAlignment.Near;
						stringFormat.LineAlignment = StringAlignment.Center;
						break;
					case ContentAlignment.MiddleCenter:
						stringFormat.Alignment = StringAlignment.Center;
						stringFormat.LineAlignment = StringAlignment.Center;
						break;
					case ContentAlignment.MiddleRight:
						stringFormat.Alignment = StringAlignment.Far;
						stringFormat.LineAlignment = StringAlignment.Center;
						break;
					case ContentAlignment.BottomLeft:
						stringFormat.Alignment = StringAlignment.Near;
						stringFormat.LineAlignment = StringAlignment.Far;
						break;
					case ContentAlignment.BottomCenter:
						stringFormat.Alignment = StringAlignment.Center;
						stringFormat.LineAlignment = StringAlignment.Far;
						break;
					case ContentAlignment.BottomRight:
						stringFormat.Alignment = StringAlignment.Far;
						stringFormat.LineAlignment = StringAlignment.Far;
						break;
				}
			}

			return stringFormat;
		}

		private void DrawText(Graphics graphics, string text, bool wordWrap, RightToLeft rightToLeft, bool enabled,
			Color foreColor, Rectangle textBounds, Font font, ContentAlignment textAlign, ContentAlignment imageAlign)
		{
			// Null or empty text draws nothing, which leaves an image-only button.
			if (string.IsNullOrEmpty(text))
				return;

			if (!enabled)
			{
				// A disabled button uses the theme's GrayText and ignores ForeColor.
				foreColor = _controlRendering.Colors.GrayText;
			}

			using (var sf = GetStringFormat(wordWrap, rightToLeft, textAlign, imageAlign))
			{
				using (var brush = new SolidBrush(foreColor))
				{
					graphics.DrawString(text, font, brush, textBounds, sf);
				}
			}
		}

		/// <summary>
		/// base.OnPaint is not called, so Button's own rendering never runs and DrawButton produces
		/// the whole look.
		/// </summary>
		protected override void OnPaint(PaintEventArgs p)
		{
			var graphics = p.Graphics;

			var clientRectangle = new Rectangle(0, 0, Width, Height);

			DrawButton(graphics, clientRectangle, Text, Font);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// The focus rectangle depends on Focused, so gaining or losing focus forces a repaint.
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			_isMouseOver = true;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			_isMouseOver = false;
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Only the left button sets the pressed look, and OnMouseUp clears it again.
			if ((e.Button & MouseButtons.Left) > 0)
			{
				_isPressed = true;
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if ((e.Button & MouseButtons.Left) > 0)
			{
				_isPressed = false;
				Invalidate();
			}
		}

		public ControlInfo ControlInfo => _controlInfo;

		/// <summary>
		/// The value is only stored here for ILayoutIndentable, and nothing in this class reads it.
		/// </summary>
		public int Indentions
		{
			get => _indentions;
			set => _indentions = value;
		}
	}
}
