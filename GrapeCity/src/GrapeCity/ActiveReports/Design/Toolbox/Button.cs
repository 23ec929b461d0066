/*
 * Lays out and paints a toolbox button that shows an optional image next to, above or below a text
 * caption. CalcSize picks the image from the parent's small or large image list, depending on the
 * group setting. It then measures the caption and caches the image and text rectangles relative to
 * the tool's origin. Draw later reads those cached rectangles, so CalcSize must run before Draw
 * after any layout change. Setters that change the geometry ask the parent to relayout and
 * repaint. Save and Load append the three alignment values to the base binary record.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Runtime.Serialization;
using System.IO;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	[Serializable]
	class Button : Tool
	{
		// properties
		protected ImageAlignment _imageAlignment;
		/// <summary>
		/// _textAlignment is the horizontal alignment given to the caption's StringFormat.
		/// _textLineAlignment below is the vertical one and starts at Center, matching the
		/// DefaultValue attribute on TextLineAlignment.
		/// </summary>
		protected StringAlignment _textAlignment;
		/// <summary>
		/// Neither the style nor the checked flag is written by Save or by the base serialization
		/// path, so both come back at their defaults after loading.
		/// </summary>
		private ButtonStyle _style;
		private bool _isChecked;

		// data
		protected StringAlignment _textLineAlignment = StringAlignment.Center;

		/// <summary>
		/// Both rectangles are relative to the tool's top-left corner and are rebuilt on every
		/// CalcSize call; callers offset them by Location or by the draw origin before use.
		/// </summary>
		protected RectangleF _imageBounds = RectangleF.Empty;
		protected RectangleF _textBounds = RectangleF.Empty;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the Button class.
		/// </summary>
		public Button()
		{
		}

		/// <summary>
		/// Initializes a new instance of the Button class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/>.</param>
		/// <param name="context">The streaming context.</param>
		protected Button(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion

		internal Image Image{ get; set; }

		internal RectangleF ImageBounds
		{
			get { return _imageBounds; }
		}

		internal RectangleF ButtonTextBounds
		{
			get { return _textBounds; }
		}

		internal StringAlignment ButtonTextAlignment
		{
			get { return _textAlignment; }
		}

		internal StringAlignment ButtonTextLineAlignment
		{
			get { return _textLineAlignment; }
		}

		/// <summary>
		/// Text bundary rect.
		/// </summary>
		internal override RectangleF TextBounds
		{
			get
			{
				var textBounds = ButtonTextBounds;
				// Shifts the cached relative caption rectangle into the coordinates of Location.
				// For example, text at (20,2) with Location (0,40) gives (20,42).
				textBounds.Offset(Location);
				return textBounds;
			}
		}

		internal override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// The alignments are written after the base fields as three Int32 values; Load must
			// read them back in exactly this order.
			writer.Write((int)_imageAlignment);
			writer.Write((int)_textAlignment);
			writer.Write((int)_textLineAlignment);
		}

		internal override void Load(BinaryReader reader)
		{
			base.Load(reader);
			// Each value is cast back from its integer without a range check, so the stream must
			// have come from Save.
			_imageAlignment = (ImageAlignment)reader.ReadInt32();
			_textAlignment = (StringAlignment)reader.ReadInt32();
			_textLineAlignment = (StringAlignment)reader.ReadInt32();
		}

		#region 0 Properties

		/// <summary>
		/// ImageAlignment
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(typeof(ImageAlignment), "Left")
		]
		public ImageAlignment ImageAlignment
		{
			get
			{
				return _imageAlignment;
			}
			set
			{
				// Returning on an unchanged value avoids a needless relayout; with no parent
				// attached, only the field changes and layout waits until the tool is hosted.
				if (_imageAlignment == value) return;
				_imageAlignment = value;
				if (ParentControl == null) return;
				ParentControl.PerformLayout();
				ParentControl.Invalidate();
			}
		}

		/// <summary>
		/// TextAlignment
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(typeof(StringAlignment), "Near")
		]
		public StringAlignment TextAlignment
		{
			get
			{
				return _textAlignment;
			}
			set
			{
				if (_textAlignment == value) return;
				_textAlignment = value;
				if (ParentControl == null) return;
				ParentControl.PerformLayout();
				ParentControl.Invalidate();
			}
		}

		/// <summary>
		/// TextLineAlignment
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(typeof(StringAlignment), "Center")
		]
		public StringAlignment TextLineAlignment
		{
			get
			{
				return _textLineAlignment;
			}
			set
			{
				if (_textLineAlignment == value) return;
				_textLineAlignment = value;
				if (ParentControl == null) return;
				ParentControl.PerformLayout();
				ParentControl.Invalidate();
			}
		}

		/// <summary>
		/// ButtonStyle
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(typeof(ButtonStyle), "Normal")
		]
		public ButtonStyle ButtonStyle
		{
			get
			{
				return _style;
			}
			set
			{
				if (_style == value) return;
				_style = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Checked
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(false)
		]
		public bool Checked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				// A disabled button ignores the assignment entirely, whether it checks or
				// unchecks.
				if (!Enabled) return;
				if (value)
				{
					// Checking goes through the group first: its checked state is cleared and this
					// tool becomes the selected one, before this button's own flag is set. Group
					// is dereferenced here, so it must be assigned before Checked is set to true.
					Group.ClearChecked();
					Group.SetSelectedTool(this);
				}
				// Unchecking skips the group calls and only clears this flag and repaints.
				if (_isChecked == value) return;
				_isChecked = value;
				if (ParentControl == null) return;
				ParentControl.Invalidate();
			}
		}

		#endregion

		/// <summary>
		/// Clone method. 
		/// </summary>
		/// <returns></returns>
		public override Tool Clone()
		{
			// The copy has no ParentControl, so the ImageAlignment setter only stores the value.
			// The text alignments are copied straight into the fields.
			var button = new Button
			{
				Font = Font,
				Enabled = Enabled,
				Visible = Visible,
				ForeColor = ForeColor,
				PressedColor = PressedColor,
				HighLightColor = HighLightColor,
				HorizontalPadding = HorizontalPadding,
				VerticalPadding = VerticalPadding,
				ImageAlignment = ImageAlignment,
				LargeImageId = LargeImageId,
				SmallImageId = SmallImageId,
				Text = Text,
				_textAlignment = _textAlignment,
				_textLineAlignment = _textLineAlignment,
				FlatLook = FlatLook
			};
			return button;
		}

		#region 1 Methods

		/// <summary>
		/// Returns the button size and stores it in Size. Image and caption placement, plus the
		/// hit-test origin, are derived from ImageAlignment and TextAlignment. An empty layoutRect
		/// measures the caption without a width limit.
		/// </summary>
		internal override SizeF CalcSize(Graphics graphics, RectangleF layoutRect)
		{
			SizeF size = SizeF.Empty;
			// Updates image size.
			_imageBounds = RectangleF.Empty;
			_textBounds = RectangleF.Empty;
		    Image = null;
		    // With no group, or a group that does not use small images, the large image list is
		    // used. ParentControl must be set here because it is read without a null check.
		    if (Group != null && Group.SmallImages)
			{
				Image = GetImage(ParentControl.SmallImages, SmallImageId);
			}
			else
			{
				Image = GetImage(ParentControl.LargeImages, LargeImageId);
			}
			if (Image != null)
			{
				// The image is rescaled for the current DPI before its size is taken, so all later
				// geometry uses the scaled size.
				Image = DpiScaler.ScaleToCurrentDpi(Image, Image.Size);
				_imageBounds.Size = Image.Size;
			}
			// Updates text size.
		    SizeF SizeText;
			using (var format = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				format.LineAlignment = _textLineAlignment;
				format.Alignment = _textAlignment;
				format.FormatFlags = 0;
				// For a side image, the width left for wrapping subtracts the image, the paddings
				// and any visible scroll bar. For example, width 200, image 16, padding 2 and a
				// 17-pixel scroll bar leave 200 - (18 + 4 + 17) = 161.
				if (Rectangle.Empty == layoutRect)
					SizeText = graphics.MeasureString(Text, Font);
				else if (_imageAlignment == ImageAlignment.Bottom || _imageAlignment == ImageAlignment.Top)
					SizeText = graphics.MeasureString(Text, Font, (int)layoutRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0), format);
				else
					SizeText = graphics.MeasureString(Text, Font, (int)layoutRect.Width - ((Image == null ? 0 : Image.Width + HorizontalPadding) + 2 * HorizontalPadding + (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0)), format);
			}
			// Only the size is set here; each alignment case below then positions the rectangle.
			_textBounds.Size = SizeText;
			// Layouts image & text
			switch (_imageAlignment)
			{
				// Image left: the total width is image + padding + text + two paddings, but never
				// less than the layout width minus the scroll bar.
				case ImageAlignment.Left:
					{
						// Calculates ButtonImage and ButtonText bounds
						size.Width = _imageBounds.Width + HorizontalPadding + _textBounds.Width + 2 * HorizontalPadding;
						size.Width = Math.Max(size.Width, layoutRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));
						size.Height = Math.Max(_textBounds.Height, _imageBounds.Height) + 2 * VerticalPadding;
						// Centres the image vertically. For example, text 13 high, image 16 and
						// padding 2 give height 20 and y = (20 - 16) / 2 = 2.
						var y = (int)((size.Height - _imageBounds.Height) / 2);
						_imageBounds.Offset(HorizontalPadding, y);
						_textBounds.Offset(_imageBounds.Right + HorizontalPadding, 0);
						// The caption rectangle grows to the image height plus its top and bottom
						// margins, then is shrunk by the padding on every side.
						_textBounds.Height = Math.Max(_textBounds.Height, _imageBounds.Height + _imageBounds.Y * 2);
						_textBounds.Inflate(-HorizontalPadding, -VerticalPadding);
						// Calculates the clickMap.
						PointHitTest = _imageBounds.Location;
						// The hit-test origin is the image's top-left corner; these branches size
						// the area to reach the end of the caption as aligned.
						switch (_textAlignment)
						{
							case StringAlignment.Near:
								SizeHitTest = new SizeF(SizeText.Width + _imageBounds.Width + HorizontalPadding, _textBounds.Height);
								break;
							case StringAlignment.Center:
								var texWidth = (_textBounds.Width - SizeText.Width) / 2 + SizeText.Width;
								SizeHitTest = new SizeF(texWidth + _imageBounds.Width + HorizontalPadding, _textBounds.Height);
								break;
							case StringAlignment.Far:
								SizeHitTest = size;
								break;
						}
					}
					break;
				// Image on top: the width is the wider of image and caption, with the same
				// scroll-bar-aware minimum as the other cases.
				case ImageAlignment.Top:
					{
						// Calculates ButtonImage and ButtonText bounds.
						size.Width = Math.Max((Image == null ? 0 : Image.Width + HorizontalPadding), _textBounds.Width + 2 * HorizontalPadding);
						size.Width = Math.Max(size.Width, layoutRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));
						// Three vertical paddings: above the image, between image and caption, and
						// below the caption.
						size.Height = _textBounds.Height + (Image == null ? 0 : Image.Height) + 3 * VerticalPadding;
						_imageBounds.X = (size.Width - _imageBounds.Width) / 2;
						_imageBounds.Y = VerticalPadding;
						_textBounds.Width = size.Width;
						// The caption starts below the image plus two paddings. For example, an
						// image 32 high with padding 2 puts the text at y = 36.
						_textBounds.Y += _imageBounds.Height + 2 * VerticalPadding;
						// Calculates the clickMap.
						var x = _imageBounds.X;
						var y = VerticalPadding;
						var width = _imageBounds.Width;
						var height = size.Height;
						// The hit-test area starts at the image and widens leftward or rightward
						// to cover where the caption lands for each text alignment.
						switch (_textAlignment)
						{
							case StringAlignment.Near:
								x = HorizontalPadding;
								if ((x + SizeText.Width) > _imageBounds.Right)
									width = SizeText.Width;
								else
									width = _imageBounds.Right - x;
								break;
							case StringAlignment.Center:
								float cx = (size.Width - SizeText.Width) / 2;
								if (cx < x)
								{
									x = cx;
									width = SizeText.Width;
								}
								break;
							case StringAlignment.Far:
								var cx1 = size.Width - HorizontalPadding - SizeText.Width;
								if (cx1 < x)
									x = cx1;
								width = size.Width - x;
								break;
						}
						SizeHitTest = new SizeF(width, height);
						PointHitTest = new PointF(x, y);
					}
					break;
				// Image on the right: the image is anchored to the layout rectangle's right edge
				// rather than to the computed width.
				case ImageAlignment.Right:
					{
						// Calculates ButtonImage and ButtonText bounds.
						size.Width = (Image == null ? 0 : Image.Width + HorizontalPadding) + _textBounds.Width + 2 * HorizontalPadding;
						size.Width = Math.Max(size.Width, layoutRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));
						size.Height = Math.Max(_textBounds.Height, (Image == null ? 0 : Image.Height)) + 2 * VerticalPadding;
						// For example, layout right 200, image 16 and padding 2 put the image at x
						// = 200 - 19 = 181, then it is moved down by one padding.
						_imageBounds.X = layoutRect.Right;
						_imageBounds.Offset(-(HorizontalPadding + _imageBounds.Width + 1), VerticalPadding);
						// The caption starts at the padding and spans the full button width.
						_textBounds.X = HorizontalPadding;
						_textBounds.Y = VerticalPadding;
						_textBounds.Height = Math.Max(_textBounds.Height, _imageBounds.Height);
						_textBounds.Width = size.Width;
						// Updates the ClickMap.
						switch (_textAlignment)
						{
							case StringAlignment.Near:
								SizeHitTest = size;
								PointHitTest = new PointF(HorizontalPadding, VerticalPadding);
								break;
							case StringAlignment.Center:
								var cx = (_textBounds.Width - SizeText.Width) / 2 + SizeText.Width + _imageBounds.Width + HorizontalPadding;
								var cy = _textBounds.Height;
								SizeHitTest = new SizeF(cx, cy);
								PointHitTest = new PointF(size.Width - cx, VerticalPadding);
								break;
							case StringAlignment.Far:
								var width = SizeText.Width + _imageBounds.Width + HorizontalPadding;
								SizeHitTest = new SizeF(width, _textBounds.Height);
								PointHitTest = new PointF(size.Width - width, VerticalPadding);
								break;
						}
					}
					break;
				// Image at the bottom: this mirrors the top case with the caption placed first.
				case ImageAlignment.Bottom:
					{
						size.Width = Math.Max((Image == null ? 0 : Image.Width + HorizontalPadding), _textBounds.Width + 2 * HorizontalPadding);
						size.Width = Math.Max(size.Width, layoutRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));
						size.Height = _textBounds.Height + (Image == null ? 0 : Image.Height) + 3 * VerticalPadding;
						_imageBounds.X = (size.Width - _imageBounds.Width) / 2;
						// The image sits below the caption plus two paddings; the caption keeps y
						// equal to one padding.
						_imageBounds.Y = _textBounds.Height + 2 * VerticalPadding;
						_textBounds.Width = size.Width;
						_textBounds.Y = VerticalPadding;
						// Calculates the clickMap.
						var x = _imageBounds.X;
						var y = VerticalPadding;
						var width = _imageBounds.Width;
						var height = size.Height;
						switch (_textAlignment)
						{
							case StringAlignment.Near:
								x = HorizontalPadding;
								if ((x + SizeText.Width) > _imageBounds.Right)
									width = SizeText.Width;
								else
									width = _imageBounds.Right - x;
								break;
							case StringAlignment.Center:
								float cx = (size.Width - SizeText.Width) / 2;
								if (cx < x)
								{
									x = cx;
									width = SizeText.Width;
								}
								break;
							case StringAlignment.Far:
								var cx1 = size.Width - HorizontalPadding - SizeText.Width;
								if (cx1 < x)
									x = cx1;
								width = size.Width - x;
								break;
						}
						SizeHitTest = new SizeF(width, height);
						PointHitTest = new PointF(x, y);
					}
					break;
			}
			// Size is what ToolBounds and Draw use.
			Size = size;
			// The hit-test size always ends as the full tool size; only PointHitTest keeps the
			// per-case origin.
			SizeHitTest = size;
			return Size;
		}


		/// <summary>
		/// Draws the tool.
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> instance.</param>
		/// <param name="location">The location.</param>
		internal override void Draw(Graphics graphics, PointF location)
		{
			// The tool rectangle is offset once more by the caller's origin. Tools outside the
			// visible region are skipped before any drawing.
			var clipRect = ToolBounds;
			clipRect.Offset(location);
			// Checks if it is visible for us!
			if (!graphics.IsVisible(clipRect))
				return;
			// Copies of the cached rectangles are offset, so the values from CalcSize stay
			// relative to the tool.
			var imageRect = _imageBounds;
			var textRect = _textBounds;
			// Move the bounds to the clip rectangle origin.
			imageRect.Offset(clipRect.Location);
			textRect.Offset(clipRect.Location);
			// Draws the background
			if (Checked)
			{
				// Draws the background.
				graphics.FillRectangle(SystemBrushes.ControlDark, Rectangle.Round(clipRect));
			}
			else if (Pressed)
			{
				// Draws the background.
				graphics.FillRectangle(SystemBrushes.ControlDark, Rectangle.Round(clipRect));
			}
			else if (Hover)
			{
				// Draws the background.
				graphics.FillRectangle(SystemBrushes.ControlLightLight, Rectangle.Round(clipRect));
			}
			// Draws the image.
			if (Image != null)
			{
				// Rounding to whole pixels makes DrawImage draw at the image's own size instead of
				// scaling it into a rectangle.
				var imagePoint = new Point((int)Math.Round(imageRect.Left), (int)Math.Round(imageRect.Top));
				if (Enabled)
				{
					graphics.DrawImage(Image, imagePoint);
				}
				else
				{
					// Disabled buttons get the system greyed rendering of the same image.
					ControlPaint.DrawImageDisabled(graphics, Image, imagePoint.X, imagePoint.Y, Color.Transparent);
				}
			}
			// Draws the text.
			using (var format = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				format.LineAlignment = _textLineAlignment;
				format.Alignment = _textAlignment;
				format.FormatFlags = 0;
				// The caption rectangle is stretched to the clip rectangle's right edge, so right-
				// and centre-aligned text use the full remaining width.
				textRect.Width = clipRect.Width + clipRect.X - textRect.X;
				using (Brush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
				{
					graphics.DrawString(Text, Font, brush, textRect, format);
				}
			}
		}

		/// <summary>
		/// Returns null for a missing list or an out-of-range index; the default id of -1 therefore
		/// means no image.
		/// </summary>
		protected static Image GetImage(ImageList element, int index)
		{
		    return element != null && 0 <= index && index < element.Images.Count ? element.Images[index] : null;
		}
		#endregion
	}
}
