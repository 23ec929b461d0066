/*
 * Draws a check-style toolbox button with a flat hover or press background, a vertically centered
 * image and an optional single-line label. CalcSize lays out cached image and text rectangles for
 * the current image alignment and sets the button's width. Draw later offsets those cached
 * rectangles to the tool's position, so it relies on CalcSize having run first. IsTextShown
 * controls both measuring and drawing of the label and repaints when changed. WndProc hands one
 * specific window message to the automation provider host.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Win.Internal;
using AutomationProviderHost = GrapeCity.ActiveReports.Viewer.Win.UIAutomationPluginLoader;
namespace GrapeCity.ActiveReports.Design.Toolbox
{
	[Serializable]
	internal class HoverToolButton : Button
	{
		private bool _isTextShown;

		/// <summary>
		/// These defaults apply unless the owner assigns colors; FlatToolbox sets its own grey
		/// shades.
		/// </summary>
		public Color HoverColor { get; set; } = Color.FromKnownColor(KnownColor.Control);

		public Color PressColor { get; set; } = Color.FromKnownColor(KnownColor.ControlDark);

		public HoverToolButton()
		{

		}

		/// <summary>
		/// Deserialization constructor that pairs with the Serializable attribute and forwards to
		/// the base.
		/// </summary>
		protected HoverToolButton(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public bool IsTextShown
		{
			get => _isTextShown;
			set
			{
				// Setting the same value returns early, so no repaint happens.
				if (_isTextShown == value)
				{
					return;
				}

				_isTextShown = value;
				Invalidate();
			}
		}

		internal override SizeF CalcSize(Graphics graphics, RectangleF bounds)
		{
			// Height is kept from the current Size, and only the width is computed below.
			var toolSize = new SizeF(0, Size.Height);

			// Reset on each call because Offset adds to the existing position, so offsets from an
			// earlier layout would otherwise pile up.
			_imageBounds = RectangleF.Empty;
			_textBounds = RectangleF.Empty;
			if (Image != null)
			{
				_imageBounds.Size = Image.Size;
			}

			var textSize = new SizeF(0, 0);
			// With text hidden, textSize stays zero, so width comes from the image and padding and
			// is then raised to the available bounds width.
			if (IsTextShown)
			{
				using (var stringFormat = (StringFormat)StringFormat.GenericDefault.Clone())
				{
					stringFormat.LineAlignment = _textLineAlignment;
					stringFormat.Alignment = _textAlignment;
					stringFormat.FormatFlags = 0;
					// Empty bounds measure the text without a width limit. Top or bottom images
					// leave the full width minus any scrollbar. Side images also subtract the
					// image plus padding and two paddings; for example, a 220 width, 16 image and
					// 15 padding give 220 − (31 + 30) = 159.
					if (RectangleF.Empty == bounds)
					{
						textSize = graphics.MeasureString(Text, Font);
					}
					else if (_imageAlignment == ImageAlignment.Bottom || _imageAlignment == ImageAlignment.Top)
					{
						textSize = graphics.MeasureString(Text, Font, (int)bounds.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0), stringFormat);
					}
					else
					{
						textSize = graphics.MeasureString(Text, Font, (int)bounds.Width - ((Image != null ? Image.Width + HorizontalPadding : 0) + (2 * HorizontalPadding) + (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0)), stringFormat);
					}
				}
			}

			_textBounds.Size = textSize;
			switch (_imageAlignment)
			{
				case ImageAlignment.Left:
					{
						// Example: image 16, padding 15 and text 100 give 16 + 15 + 100 + 15 =
						// 146, which the next line raises to a 220 bounds width when no scroll
						// button shows.
						toolSize.Width = (Image != null ? Image.Width + HorizontalPadding : 0) + _textBounds.Width + HorizontalPadding;
						toolSize.Width = Math.Max(toolSize.Width, bounds.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));
						_imageBounds.Offset(HorizontalPadding, VerticalPadding);
						// Text begins exactly at the image's right edge (15 + 16 = 31 in the
						// example) and is at least as tall as the image.
						_textBounds.Offset(_imageBounds.Right, VerticalPadding);
						_textBounds.Height = Math.Max(_textBounds.Height, _imageBounds.Height);
						switch (_textAlignment)
						{
							case StringAlignment.Near:
								SizeHitTest = new SizeF(textSize.Width + _imageBounds.Width + HorizontalPadding, _textBounds.Height);
								break;
							case StringAlignment.Center:
								var num = ((_textBounds.Width - textSize.Width) / 2f) + textSize.Width;
								SizeHitTest = new SizeF(num + _imageBounds.Width + HorizontalPadding, _textBounds.Height);
								break;
							case StringAlignment.Far:
								SizeHitTest = toolSize;
								break;
						}

						break;
					}
				case ImageAlignment.Top:
					{
						// Width is the larger of the image plus padding and the text plus two
						// paddings. The image is centered horizontally, and the text sits below it
						// with two vertical paddings between.
						toolSize.Width = Math.Max((Image != null ? Image.Width + HorizontalPadding : 0), _textBounds.Width + (2 * HorizontalPadding));
						toolSize.Width = Math.Max(toolSize.Width, bounds.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));
						_imageBounds.X = (toolSize.Width - _imageBounds.Width) / 2f;
						_imageBounds.Y = VerticalPadding;
						_textBounds.Width = toolSize.Width;
						_textBounds.Y += _imageBounds.Height + (2 * VerticalPadding);
						var hitLeft = _imageBounds.X;
						_ = VerticalPadding;
						var sizeX = _imageBounds.Width;
						var sizeY = toolSize.Height;
						switch (_textAlignment)
						{
							case StringAlignment.Near:
								{
									hitLeft = HorizontalPadding;
									if (hitLeft + textSize.Width > _imageBounds.Right)
									{
										sizeX = textSize.Width;
									}
									else
									{
										sizeX = _imageBounds.Right - hitLeft;
									}

									break;
								}
							case StringAlignment.Center:
								{
									var centeredTextLeft = (toolSize.Width - textSize.Width) / 2f;
									if (centeredTextLeft < hitLeft)
									{
										hitLeft = centeredTextLeft;
										sizeX = textSize.Width;
									}

									break;
								}
							case StringAlignment.Far:
								{
									var farTextLeft = toolSize.Width - HorizontalPadding - textSize.Width;
									if (farTextLeft < hitLeft)
									{
										hitLeft = farTextLeft;
									}

									sizeX = toolSize.Width - hitLeft;
									break;
								}
						}

						SizeHitTest = new SizeF(sizeX, sizeY);

						break;
					}
				case ImageAlignment.Right:
					{
						toolSize.Width = (Image != null ? Image.Width + HorizontalPadding : 0) + _textBounds.Width + (2 * HorizontalPadding);
						toolSize.Width = Math.Max(toolSize.Width, bounds.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));
						// Image is placed from the button's right edge, one pixel inside the
						// right padding.
						_imageBounds.X = toolSize.Width;
						_imageBounds.Offset(-(HorizontalPadding + _imageBounds.Width + 1), VerticalPadding);
						// Text starts at the left padding and spans the whole tool width.
						_textBounds.X = HorizontalPadding;
						_textBounds.Y = VerticalPadding;
						_textBounds.Height = Math.Max(_textBounds.Height, _imageBounds.Height);
						_textBounds.Width = toolSize.Width;
						switch (_textAlignment)
						{
							case StringAlignment.Near:
								SizeHitTest = toolSize;
								break;
							case StringAlignment.Center:
								var sizeX3 = ((_textBounds.Width - textSize.Width) / 2f) + textSize.Width + _imageBounds.Width + HorizontalPadding;
								var sizeY3 = _textBounds.Height;
								SizeHitTest = new SizeF(sizeX3, sizeY3);
								break;
							case StringAlignment.Far:
								var sizeX2 = textSize.Width + _imageBounds.Width + HorizontalPadding;
								SizeHitTest = new SizeF(sizeX2, _textBounds.Height);
								break;
						}

						break;
					}
				case ImageAlignment.Bottom:
					{
						toolSize.Width = Math.Max((Image != null ? Image.Width + HorizontalPadding : 0), _textBounds.Width + (2 * HorizontalPadding));
						toolSize.Width = Math.Max(toolSize.Width, bounds.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));
						_imageBounds.X = (toolSize.Width - _imageBounds.Width) / 2f;
						// The label is on top at one vertical padding, and the image sits below
						// the text height plus two paddings.
						_imageBounds.Y = _textBounds.Height + (2 * VerticalPadding);
						_textBounds.Width = toolSize.Width;
						_textBounds.Y = VerticalPadding;
						var hitLeft = _imageBounds.X;
						_ = VerticalPadding;
						var sizeX = _imageBounds.Width;
						var sizeY = toolSize.Height;
						switch (_textAlignment)
						{
							case StringAlignment.Near:
								{
									hitLeft = HorizontalPadding;
									if (hitLeft + textSize.Width > _imageBounds.Right)
									{
										sizeX = textSize.Width;
									}
									else
									{
										sizeX = _imageBounds.Right - hitLeft;
									}

									break;
								}
							case StringAlignment.Center:
								{
									var centeredTextLeft = (toolSize.Width - textSize.Width) / 2f;
									if (centeredTextLeft < hitLeft)
									{
										hitLeft = centeredTextLeft;
										sizeX = textSize.Width;
									}

									break;
								}
							case StringAlignment.Far:
								{
									var farTextLeft = toolSize.Width - HorizontalPadding - textSize.Width;
									if (farTextLeft < hitLeft)
									{
										hitLeft = farTextLeft;
									}

									sizeX = toolSize.Width - hitLeft;
									break;
								}
						}

						SizeHitTest = new SizeF(sizeX, sizeY);

						break;
					}
			}

			// The hit area ends up as the whole tool from its origin, and Size takes the computed
			// width.
			PointHitTest = new PointF(0, 0);
			Size = toolSize;
			SizeHitTest = toolSize;
			return Size;
		}

		internal override void Draw(Graphics g, PointF offset)
		{
			var rectangleF = ToolBounds;
			rectangleF.Offset(offset);
			// Tools outside the clip region are skipped entirely.
			if (!g.IsVisible(rectangleF))
			{
				return;
			}

			var imageBounds = _imageBounds;
			var textBounds = _textBounds;
			// The text is as tall as the tool minus two pixels. Both rectangles move from
			// tool-relative to drawing coordinates.
			textBounds.Height = rectangleF.Height - 2;
			imageBounds.Offset(rectangleF.Location);
			textBounds.Offset(rectangleF.Location);
			// Checked or pressed takes precedence over hover. In the idle state nothing is filled,
			// so the parent's background shows.
			if (Checked || Pressed)
			{
				using (var solidBrush = new SolidBrush(PressColor))
				{
					g.FillRectangle(solidBrush, Rectangle.Round(rectangleF));
				}
			}
			else if (Hover)
			{
				using (var solidBrush2 = new SolidBrush(HoverColor))
				{
					g.FillRectangle(solidBrush2, Rectangle.Round(rectangleF));
				}
			}

			if (Image != null)
			{
				// The stored Y is replaced so the image is centered vertically. For example, a
				// tool at Y 0 with height 40 and a 16-pixel image gives 20 − 8 = 12; integer
				// division applies to the image height.
				imageBounds.Y = rectangleF.Y + (rectangleF.Height / 2f) - (Image.Height / 2);
				var point = new Point((int)Math.Round(imageBounds.Left), (int)Math.Round(imageBounds.Top));
				if (Enabled)
				{
					g.DrawImage(Image, new Rectangle(point, Image.Size));
				}
				else
				{
					// A disabled button draws a greyed copy of the image at the same rounded
					// point.
					ControlPaint.DrawImageDisabled(g, Image, point.X, point.Y, Color.Transparent);
				}
			}

			// In image-only mode drawing stops here.
			if (!IsTextShown)
			{
				return;
			}

			g.TextRenderingHint = TextRenderingHint.SystemDefault;
			using (var stringFormat = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.Alignment = StringAlignment.Near;
				stringFormat.FormatFlags = StringFormatFlags.NoWrap;
				// The text width stretches to the tool's right edge. For example, a tool at X 0
				// with width 220 and text at X 31 gives 189. NoWrap keeps the label on one line,
				// centered vertically.
				textBounds.Width = rectangleF.Width + rectangleF.X - textBounds.X;
				using (Brush brush = new SolidBrush(ForeColor))
				{
					g.DrawString(Text, Font, brush, textBounds, stringFormat);
				}
			}
		}

		protected override void WndProc(ref Message m)
		{
			// Only this message with this lParam value is answered by the automation host with the
			// named provider. Every other message goes to the base handler.
			if (m.Msg == 0x3D && unchecked((int)m.LParam.ToInt64()) == -25)
			{
				m.Result = AutomationProviderHost.Instance.GetProviderResult(m.WParam, m.LParam, "UIAutomationProviders.HoverToolButtonProvider", this);
				return;
			}

			base.WndProc(ref m);
		}
	}
}
