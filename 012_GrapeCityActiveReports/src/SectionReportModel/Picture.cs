/*
 * A report control that holds one image and draws it on a page canvas, with an optional background
 * fill and border, sizing the image by clip, zoom or stretch and placing it by alignment. The
 * image lives in one wrapper field, `_image`, which is replaced by the Image, ImageBytes,
 * ImageData and ImageBase64String setters, by data binding through SetDefaultBoundValue, by
 * ReadXml and by QuickLoad. Render fills the background, then calls DrawBorder and then DrawImage,
 * which shrinks the bounds by the border, clips to a vertical slice when needed, and sends SVG
 * data through SvgImageConverter while other formats go straight to the canvas. WriteXml/ReadXml
 * and QuickSave/QuickLoad work as pairs: the writers mostly skip default values, and the readers
 * reset each property to the matching default before reading, so both sides must agree on defaults
 * and field order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Core.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	///   Defines a control that displays images.
	/// </summary>
	[DefaultSize(1f, 1f)]
	[ToolboxBitmap(typeof(Picture), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Picture.bmp")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportPictureDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[ToolboxItem(false), DefaultProperty("ImageData")]
	[DescriptionKey("Desc_Picture"), DisplayNameKey("PictureDisplayName")]
	public sealed class Picture : ARControl, IRenderableControl, ISupportInitialize
	{
		/// <summary>
		///   Initializes a new instance of the <see cref="Picture" /> class.
		/// </summary>
		public Picture()
		{
			// Starts at 1 x 1 to match the DefaultSize attribute.
			m_size = new SizeF(1, 1);
			// Seeds the images map under identity 0 and gives `_image` an empty, non-null wrapper;
			// DrawImage, WriteXml and other members read `_image.Value` without a null check on
			// `_image`.
			_imagesMap[_currentIdentity] = _image = new GrapeCity.ActiveReports.Controls.Image();
		}

		/// <summary>
		/// Read when most image setters build a new wrapper and again at render time by DrawImage
		/// and GetImageSizeForRuntimeDraw; changing it does not rebuild the wrapper already held.
		/// </summary>
		ApplyExifOrientation _applyExifOrientation;
		/// <summary>
		///   Adjusts the image orientation in accordance with EXIF metadata.
		/// </summary>
		[DefaultValue(ApplyExifOrientation.Auto)]
		[DescriptionKey("Desc_Picture_ApplyExifOrientation")]
		[Category("Appearance")]
		[Localizable(true)]
		public ApplyExifOrientation ApplyExifOrientation
		{
			get
			{
				return _applyExifOrientation;
			}

			set
			{
				_applyExifOrientation = value;
			}
		}

		/// <summary>
		/// Render skips the fill when this is Transparent or Empty; WriteXml writes BackStyle 1
		/// next to BackColor whenever it is not Transparent.
		/// </summary>
		private Color _backColor = Color.Transparent;
		/// <summary>
		///   Gets or sets a value that represents the background color of the image.
		/// </summary>
		[DefaultValue(typeof(Color), "Transparent")]
		[DescriptionKey("Desc_Picture_BackColor")]
		[Category("Appearance")]
		[TypeConverter(typeof(ColorWithTransparentTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
			}
		}

		/// <summary>
		/// For every style except Double, DrawBorder casts this value through byte to PenStyles, so
		/// the numeric values of the two enums must line up.
		/// </summary>
		private LineStyle _lineStyle;
		/// <summary>
		///   Gets or sets a value that specifies whether a line appears around the perimeter of the image and the style of the line if it appears.
		/// </summary>
		[DefaultValue(LineStyle.Transparent)]
		[DescriptionKey("Desc_Picture_LineStyle")]
		[Category("Appearance")]
		public LineStyle LineStyle
		{
			get
			{
				return _lineStyle;
			}
			set
			{
				_lineStyle = value;
			}
		}

		private Color _lineColor = Color.Transparent;
		/// <summary>
		///   Gets or sets a value that specifies the color of the line around the perimeter of the image.
		/// </summary>
		[DefaultValue(typeof(Color), "Transparent")]
		[DescriptionKey("Desc_Picture_LineColor")]
		[Category("Appearance")]
		[TypeConverter(typeof(ColorWithTransparentTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Color LineColor
		{
			get
			{
				return _lineColor;
			}
			set
			{
				_lineColor = value;
			}
		}

		/// <summary>
		/// DrawBorder insets by half of LineWeight / 144 and DrawImage by the full LineWeight /
		/// 144; for example a weight of 3 gives about 0.0104 per side for the border and about
		/// 0.0208 per side for the image.
		/// </summary>
		private float _lineWeight;
		/// <summary>
		///   Gets or sets a value that specifies the width of the line around the perimeter of the image.
		/// </summary>
		[DefaultValue(0f)]
		[DescriptionKey("Desc_Picture_LineWeight")]
		[Category("Appearance")]
		public float LineWeight
		{
			get
			{
				return _lineWeight;
			}
			set
			{
				_lineWeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the title of the picture. (PDF only)
		/// </summary>
		[DefaultValue("")]
		[DescriptionKey("Desc_Picture_Title")]
		[Category("Data")]
		[Localizable(true)]
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
			}
		}

		/// <summary>
		/// Gets or sets the alternate text displayed before the control's image content downloads. (HTML and PDF only)
		/// </summary>
		[DefaultValue("")]
		[DescriptionKey("Desc_Picture_Description")]
		[Category("Data")]
		[Localizable(true)]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		/// <summary>
		/// Passed with the title and description to each page.DrawImage call, so a link is attached
		/// to the raster and cached SVG output.
		/// </summary>
		private string _hyperLink = string.Empty;
		/// <summary>
		///   Gets or sets the destination of a hyperlink for the image.
		/// </summary>
		[DefaultValue("")]
		[DescriptionKey("Desc_Picture_HyperLink")]
		[Category("Data")]
		[Localizable(true)]
		public string HyperLink
		{
			get
			{
				return _hyperLink;
			}
			set
			{
				_hyperLink = value;
			}
		}

		/// <summary>
		/// Clip draws the image at its natural size, Zoom fits it while keeping its aspect ratio,
		/// and other values such as Stretch fill the bounds; for SVG, DrawSvg passes the stretch
		/// choice to SvgImageConverter.
		/// </summary>
		private SizeModes _sizeMode;
		/// <summary>
		///   Gets or sets a value that specifies how to display an image that is larger than the picture control.
		/// </summary>
		[DefaultValue(SizeModes.Clip)]
		[DescriptionKey("Desc_Picture_SizeMode")]
		[Category("Layout")]
		public SizeModes SizeMode
		{
			get
			{
				return _sizeMode;
			}
			set
			{
				_sizeMode = value;
			}
		}

		/// <summary>
		/// Used by GetClipBounds, GetZoomBounds and the SVG sizing call to place the image within
		/// the bounds.
		/// </summary>
		private PictureAlignment _pictureAlignment = PictureAlignment.Center;
		/// <summary>
		///   Gets or sets a value that specifies the position of the image within the picture control when part of the image is clipped.
		/// </summary>
		[DefaultValue(PictureAlignment.Center)]
		[DescriptionKey("Desc_Picture_PictureAlignment")]
		[Category("Appearance")]
		public PictureAlignment PictureAlignment
		{
			get
			{
				return _pictureAlignment;
			}
			set
			{
				_pictureAlignment = value;
			}
		}

		/// <summary>
		/// ReadXml reads straight into these backing fields by ref after resetting the matching
		/// properties.
		/// </summary>
		private string _title = string.Empty;
		private string _description = string.Empty;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Document.Drawing.Image Image
		{
			get
			{
				return _image?.Value;
			}
			set
			{
				// A null value is not stored; it becomes an empty wrapper through ResetImage.
				if (value == null)
				{
					ResetImage();
					return;
				}

				// Assigning an image equal to the current one keeps the same wrapper, so the
				// base64 cache, which is keyed on wrapper identity, stays valid.
				if (_image?.Value != null && _image.Value.Equals(value))
				{
					return;
				}

				// Every new image is wrapped with the current converter service and the current
				// EXIF setting.
				_image = new GrapeCity.ActiveReports.Controls.Image(value, ImageConverterService, ApplyExifOrientation);
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Use ImageBytes instead")]
		public Stream ImageData
		{
			get
			{
				// When the wrapper still holds its source stream, the result is a one-byte image
				// type, then the low four bytes of the stream length in platform byte order, then
				// the raw bytes; a 100-byte stream gives a 105-byte result with data starting at
				// offset 5.
				if (_image?.Stream != null)
				{
					byte[] back = new byte[_image.Stream.Length + 5];
					back[0] = (byte)_image.SupportedImageType;					
					Array.Copy(BitConverter.GetBytes(_image.Stream.Length), 0, back, 1, 4);
					Array.Copy(_image.Stream.ToArray(), 0, back, 5, _image.Stream.Length);
					return new MemoryStream(back);
				}
				// When no source stream is held, the decoded image is serialized through the
				// wrapper's own Save format instead.
				if (_image?.Value != null)
				{
					MemoryStream streamPicture = new MemoryStream();
					_image.Save(new BinaryWriter(streamPicture), false);
					streamPicture.Position = 0;
					return streamPicture;
				}

				return null;
			}
			set
			{
				// Null or unreadable streams clear the image; disposing the BinaryReader also
				// closes the caller's stream.
				if (value != null && value.CanRead)
				{
					using (BinaryReader br = new BinaryReader(value))
					{
						_image = GrapeCity.ActiveReports.Controls.Image.LoadFrom(br, ImageConverterService, ApplyExifOrientation);
					}
				}
				else
				{
					ResetImage();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ImageBytes
		{
			get
			{
				// Prefers the decoded image's data, falls back to the raw source stream, and
				// yields null when neither exists.
				return _image?.Value?.Data ?? _image?.Stream?.ToArray() ?? null;
			}
			set
			{
				// An empty array clears the image the same way null does.
				if (value != null && value.Length > 0)
				{
					_image = new GrapeCity.ActiveReports.Controls.Image(new MemoryStream(value), ImageConverterService, ApplyExifOrientation);
				}
				else
				{
					ResetImage();
				}
			}
		}

		/// <summary>
		/// Cache for ImageBase64String: `_base64` holds the encoded text and `_base64Source` the
		/// wrapper it was computed from.
		/// </summary>
		private string _base64;
		private GrapeCity.ActiveReports.Controls.Image _image;
		private GrapeCity.ActiveReports.Controls.Image _base64Source;

		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.PictureUIEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DescriptionKey("Desc_Picture_Image")]
		[Category("Data")]
		[TypeConverter(typeof(ImageBase64Converter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DisplayName("Image")]
		[Browsable(true)]
		public string ImageBase64String
		{
			get
			{
				// Because each setter assigns a new wrapper, a reference check is enough to detect
				// a change; reading this twice with no new image encodes only once.
				if (!ReferenceEquals(_base64Source, _image))
				{
					var data = ImageBytes;
					_base64 = data != null ? Convert.ToBase64String(data) : string.Empty;
					_base64Source = _image;
				}
				return _base64;
			}
			set
			{
				// This setter always builds the wrapper with ApplyExifOrientation.False, whatever
				// the property says; text that is not valid base64 makes Convert.FromBase64String
				// throw a FormatException.
				if (value != null && value.Length > 0)
				{
					_image = new GrapeCity.ActiveReports.Controls.Image(new MemoryStream(Convert.FromBase64String(value)), ImageConverterService, ApplyExifOrientation.False);
				}
				else
				{
					ResetImage();
				}
			}
		}

		/// <summary>
		/// `_currentIdentity` keys the images map; NewIdentity sets it, QuickSave writes it, and
		/// QuickLoad reads it back and uses it to pick the image, keeping the earlier value in
		/// `_previousIdentity`.
		/// </summary>
		int _currentIdentity, _previousIdentity, _identityCounter;

		bool _initialized;
		bool _isdisposed;

		readonly IDictionary<int, GrapeCity.ActiveReports.Controls.Image> _imagesMap =
			new Dictionary<int, GrapeCity.ActiveReports.Controls.Image>();

		/// <summary>
		/// The cookie is ignored; each call moves to a fresh key (1, 2, 3, …), and the map entry
		/// for it is made on the next QuickSave.
		/// </summary>
		void IRenderableControl.NewIdentity(int cookie)
		{
			_identityCounter++;
			_currentIdentity = _identityCounter;
		}

		/// <summary>
		///   Gets the type of the report control. Not intended to be used directly from your code.
		/// </summary>
		protected override ControlType ControlType
		{
			get { return ControlType.Image; }
		}

		void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			// Control-relative bounds are moved into page coordinates before any drawing.
			RectangleF bounds = new RectangleF(m_location, m_size);
			bounds.Offset(pageOffset);
			// The fill is drawn first so that the border and image paint over it.
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				page.BackColor = BackColor;
				page.FillRect(bounds);
			}

			DrawBorder(page, bounds);
			DrawImage(page, bounds, startPos, endPos);
		}

		private void DrawBorder(DrawCanvas page, RectangleF bounds)
		{
			// No border is drawn unless the style, color and weight are all visible; DrawImage
			// uses the same test to decide whether to inset the image.
			if (LineStyle == LineStyle.Transparent || LineColor == Color.Transparent || LineColor == Color.Empty ||
				LineWeight <= 0)
			{
				return;
			}
			float borderOffset = LineWeight / 144 /2;

			page.ForeColor = _lineColor;
			page.BackColor = Color.Transparent;
			// Double draws two rectangles with a pen one third of the weight: an outer one inset
			// by a third of the half offset, then an inner one inset a further four thirds; for
			// weight 6 the pen is 2, the outer inset about 0.0069 and the extra inner inset about
			// 0.0278.
			if (_lineStyle == LineStyle.Double)
			{
				page.PenWidth = (short)(_lineWeight / 3);
				page.PenStyle = PenStyles.Solid;
				bounds.Inflate(-borderOffset / 3, -borderOffset / 3);
				page.DrawRect(bounds);
				bounds.Inflate(-borderOffset / 3 * 4, -borderOffset / 3 * 4);
			}
			else
			{
				// Casting to short truncates fractional weights, so 2.5 becomes a pen width of 2.
				page.PenWidth = (short)_lineWeight;
				bounds.Inflate(-borderOffset, -borderOffset);
				page.PenStyle = (PenStyles)(byte)_lineStyle;
			}
			page.DrawRect(bounds);
		}

		private void DrawImage(DrawCanvas page, RectangleF bounds, float startPos, float endPos)
		{
			// Nothing is drawn for an empty wrapper or for bounds with no width or height.
			if (_image.Value == null || bounds.Height <= 0 || bounds.Width <= 0)
			{
				return;
			}

			// Holds the image object's lock for all sizing and drawing, so other code that locks
			// the same image object waits.
			lock (_image.Value)
			{
				float borderOffset = 0f;
				if (LineStyle != LineStyle.Transparent && LineColor != Color.Transparent &&
			LineColor != Color.Empty && LineWeight > 0)
				{
					borderOffset = _lineWeight / 144;
					bounds.Inflate(-borderOffset, -borderOffset);
				}
				// The slice covers startPos to endPos minus the border on both ends; startPos 0.5,
				// endPos 2 and an inset of 0.02 give a slice 0.5 lower and 1.46 high.
				RectangleF partialBounds = bounds;
				partialBounds.Offset(0, startPos);
				partialBounds.Height = endPos
									   - borderOffset
									   - (startPos + borderOffset);

				bool isClipped = false;
				// Clipping is only needed when the slice does not cover the whole control height.
				if (startPos > 0 || endPos < this.Size.Height)
				{
					page.SaveClip();
					page.IntersectClip(partialBounds);
					isClipped = true;
				}

				bool isSvg = _image.RawFormat.Guid.Equals(Document.Drawing.Imaging.ImageFormat.Svg.Guid);

				RectangleF clipRect = bounds;
				switch (SizeMode)
				{
					// In Clip mode raster images get their natural-size rectangle, and the drawing
					// is always clipped to the slice, since a larger image would spill past the
					// control.
					case SizeModes.Clip:
						if (!isSvg)
						{
							clipRect = GetClipBounds(bounds, GetImageSizeForRuntimeDraw());
						}
						if (!isClipped)
						{
							page.SaveClip();
							page.IntersectClip(partialBounds.X, partialBounds.Y, partialBounds.Width, partialBounds.Height);
							isClipped = true;
						}
						break;
					// Zoom replaces the rectangle with the aspect-fit one; any other mode keeps
					// the full bounds, which stretches the image.
					case SizeModes.Zoom:
						clipRect = GetZoomBounds(bounds, GetImageSizeForRuntimeDraw());
						break;
				}
				// Clipped SVGs get the whole bounds because DrawSvg passes the clip flag and
				// alignment on to SvgImageConverter, which does the placement.
				if (isClipped && isSvg)
				{ 
					clipRect = bounds;
				}
				DrawImage(page, clipRect, isClipped);

				// isClipped guarantees exactly one SaveClip was made, so this single RestoreClip
				// balances it.
				if (isClipped)
				{
					page.RestoreClip();
				}
			}
		}

		private void DrawImage(DrawCanvas page, RectangleF sizeModeRect, bool isClipped)
		{
			var isSvg = _image.RawFormat.Guid.Equals(Document.Drawing.Imaging.ImageFormat.Svg.Guid);
			if (isSvg)
			{
				// SVG data is read from a fresh stream over the stored bytes on each render, so
				// the stored image is never moved or consumed.
				using (var cached = new MemoryStream(_image.Value.Data))
				{
					DrawSvg(page, sizeModeRect, cached, isClipped);
				}
			}
			else
			{
				// Raster images are drawn with EXIF orientation applied unless the property is
				// False.
				var img = this.ApplyExifOrientation == ApplyExifOrientation.False ? _image.GetImageWithoutExif() : _image.GetImageWithExifApplied();
				page.DrawImage(img, sizeModeRect.X, sizeModeRect.Y, sizeModeRect.Width, sizeModeRect.Height, _hyperLink, _title, _description);
			}
		}

		private void DrawSvg(DrawCanvas page, RectangleF sizeModeRect, MemoryStream svgStream, bool isClipped)
		{
			// Rewinds the stream so the converter reads the SVG from its start.
			svgStream.Position = 0;
			var stretch = SizeMode == SizeModes.Stretch;
			// In Cache mode the sized SVG is turned into a PNG at the target rectangle size and
			// drawn as a raster; otherwise the sized SVG markup is handed to the canvas as text.
			if (CompatibilityMode == CompatibilityMode.Cache)
			{
				MemoryStream converted = SvgImageConverter
					.ApplyImageSizingToSvg(svgStream, sizeModeRect, PictureAlignment, isClipped, stretch);
				MemoryStream pngImage = SvgImageConverter.ConvertToPng(converted, sizeModeRect.Size);
				var img = Document.Drawing.Image.FromStream(pngImage);
				page.DrawImage(img, sizeModeRect.X, sizeModeRect.Y, sizeModeRect.Width, sizeModeRect.Height, _hyperLink, _title, _description);
			}
			else
			{
				MemoryStream converted = SvgImageConverter
					.ApplyImageSizingToSvg(svgStream, sizeModeRect, PictureAlignment, isClipped, stretch);
				page.DrawSvg(sizeModeRect.X, sizeModeRect.Y, sizeModeRect.Width, sizeModeRect.Height, 
					new StreamReader(converted, true).ReadToEnd());
			}
		}

		private SizeF GetImageSizeForRuntimeDraw()
		{
			// WMF sizes use the device DPI, while other formats use the image's own resolution.
			var isWmf = (_image.SupportedImageType == GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.Wmf);
			// With EXIF turned off but a sideways EXIF rotation present, width and height are
			// swapped: 300 x 150 pixels at 100 DPI gives 1.5 x 3 instead of 3 x 1.5.
			if (ApplyExifOrientation.False == ApplyExifOrientation)
				if (_image.HasExifSidewaysRotation())
					return new SizeF(_image.Height / (isWmf ? DeviceInfo.DpiY : _image.VerticalResolution), _image.Width / (isWmf ? DeviceInfo.DpiX : _image.HorizontalResolution));
			
			// Pixels divided by dots per inch gives a size in inches; 300 x 150 pixels at 100 DPI
			// gives 3 x 1.5.
			return new SizeF(_image.Width / (isWmf ? DeviceInfo.DpiX : _image.HorizontalResolution), _image.Height / (isWmf ? DeviceInfo.DpiY : _image.VerticalResolution));
		}

		private RectangleF GetClipBounds(RectangleF bounds, SizeF imageSize)
		{
			// Keeps the image at its natural size and only moves it; for Center with bounds (0, 0,
			// 4, 2) and image 3 x 1.5 the result is (0.5, 0.25, 3, 1.5). An image larger than the
			// bounds gets negative offsets and is trimmed by the clip.
			switch (PictureAlignment)
			{
				case PictureAlignment.TopRight:
					return new RectangleF(bounds.Right - imageSize.Width, bounds.Top, imageSize.Width, imageSize.Height);

				case PictureAlignment.Center:
					return new RectangleF(bounds.Left + (bounds.Width - imageSize.Width) / 2, bounds.Top + (bounds.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);

				case PictureAlignment.BottomLeft:
					return new RectangleF(bounds.Left, bounds.Bottom - imageSize.Height, imageSize.Width, imageSize.Height);

				case PictureAlignment.BottomRight:
					return new RectangleF(bounds.Right - imageSize.Width, bounds.Bottom - imageSize.Height, imageSize.Width, imageSize.Height);

				default:
					// TopLeft and any other value fall through to the top-left corner.
					return new RectangleF(bounds.Left, bounds.Top, imageSize.Width, imageSize.Height);
			}
		}

		private RectangleF GetZoomBounds(RectangleF bounds, SizeF size)
		{
			RectangleF back = bounds;
			// When the width ratio is larger, height is the limiting side: bounds 4 x 2 and image
			// 1 x 1 give ratios 4 and 2, so the width becomes 2, and Center moves it right by 1.
			if (bounds.Width / size.Width > bounds.Height / size.Height)
			{
				float width = (bounds.Height / size.Height) * size.Width;
				back.Width = width;
				if (PictureAlignment == PictureAlignment.Center)
				{
					back.X += (bounds.Width - width) / 2;
				}
				else if (PictureAlignment == PictureAlignment.TopRight || PictureAlignment == PictureAlignment.BottomRight)
				{
					back.X += (bounds.Width - width);
				}
			}
			else
			{
				// Otherwise width is the limiting side, and the height is scaled from it; vertical
				// alignment then places it at the middle or bottom.
				float height = (bounds.Width / size.Width) * size.Height;
				back.Height = height;
				if (PictureAlignment == PictureAlignment.Center)
				{
					back.Y += (bounds.Height - height) / 2;
				}
				else if (PictureAlignment == PictureAlignment.BottomLeft || PictureAlignment == PictureAlignment.BottomRight)
				{
					back.Y += (bounds.Height - height);
				}
			}

			return back;
		}

		void IRenderableControl.SetDefaultBoundValue(object val)
		{
			// Resetting first means any failed conversion below leaves an empty image rather than
			// the previous one.
			ResetImage();
			if (val is Array)
			{
				try
				{
					// Byte arrays are first tried as plain image data; if that throws, they are
					// tried as an OLE picture stream, and a null parse result gives an empty
					// image.
					_image = new GrapeCity.ActiveReports.Controls.Image(new MemoryStream((byte[])val), ImageConverterService, ApplyExifOrientation);
				}
				catch (Exception)
				{
					try
					{
						byte[] rawData = GrapeCity.ActiveReports.Rendering.Image.OleImageHelper.TryParseImageFromIPictureStream((byte[])val);
						_image = rawData == null
							? new GrapeCity.ActiveReports.Controls.Image()
							: new GrapeCity.ActiveReports.Controls.Image(new MemoryStream(rawData), ImageConverterService, ApplyExifOrientation);
					}
					catch (Exception)
					{
					}
					_ = Image;
				}
			}
			else if (val is Document.Drawing.Image)
			{
				_image = new GrapeCity.ActiveReports.Controls.Image((Document.Drawing.Image)val, ImageConverterService, ApplyExifOrientation);
			}
			else if (val is System.Drawing.Image)
			{
				_image = new GrapeCity.ActiveReports.Controls.Image((System.Drawing.Image)val, ImageConverterService, ApplyExifOrientation);
			}
			else if (val is string)
			{
				// Strings are looked up first as an image resource through the report's resource
				// locator; both lookup errors and unsupported resources are ignored.
				var theReport = (SectionReport)m_theReport;
				var locator = theReport.ResourceLocator;
				if (locator != null)
				{
					try
					{
						var res = locator.GetResource(new ResourceInfo((string)val, ResourceType.Image));
						if (res.Value != null)
						{
							MemoryStream stream = new MemoryStream();
							res.Value.CopyTo(stream);
							stream.Position = 0;
							_image = new GrapeCity.ActiveReports.Controls.Image(stream, ImageConverterService, ApplyExifOrientation);
						}
					}
					catch (Exception) { } // not an embedded resource
				}
				// If no resource produced an image, the string is tried as base64 image data, and
				// decode errors are ignored.
				if (_image.Value == null)
				{
					try
					{
						_image = new GrapeCity.ActiveReports.Controls.Image(new MemoryStream(Convert.FromBase64String((string)val)), ImageConverterService, ApplyExifOrientation);
					}
					catch (Exception) { } // not a base64 string
				}
			}
		}

		void ISupportInitialize.BeginInit()
		{
			// BeginInit sets the flag, and EndInit clears it.
			_initialized = true;
		}

		void ISupportInitialize.EndInit()
		{
			if (_initialized)
			{
				_initialized = false;
			}
		}

		protected override void Dispose(bool bdisposing)
		{
			// The images map is cleared on every call, but base disposal runs only once.
			_imagesMap.Clear();
			if (!_isdisposed)
				base.Dispose(bdisposing);
			_isdisposed = true;
		}

		public void ResetImage()
		{
			// Uses an empty wrapper instead of null so that other members can keep reading
			// `_image.Value` directly.
			_image = new GrapeCity.ActiveReports.Controls.Image();
		}

		internal static void WriteAldusWMFHeader(Stream stream, int twipsWidth, int twipsHeight)
		{
			// Neither the writer nor the reader is disposed, so the caller's stream stays open for
			// the metafile data that ReadXml appends after this header.
			var writer = new BinaryWriter(stream);
			long oldPos = stream.Position;
			var magic = new byte[] { 0xD7, 0xCD, 0xC6, 0x9A };
			stream.Write(magic, 0, magic.Length);
			writer.Write((short)0);
			writer.Write((short)0); // the resulting checksum
			writer.Write((short)0);
			// Extents are cast to 16 bits; ReadXml passes the control size times 1440, so a
			// 2-unit-wide control gives 2880.
			writer.Write((ushort)twipsWidth);
			writer.Write((ushort)twipsHeight);
			writer.Write((short)1440); // twips per inch, the unit of the extents
			writer.Write((short)0);
			writer.Write((short)0);
			// The checksum is the XOR of the ten 16-bit words just written (one read, then nine
			// more), and it is written at the end, making the header 22 bytes; the stream must be
			// seekable and readable.
			stream.Seek(oldPos, SeekOrigin.Begin);
			var reader = new BinaryReader(stream);
			short checkSum = reader.ReadInt16();
			for (var i = 0; i < 9; i++)
				checkSum ^= reader.ReadInt16();
			writer.Write((ushort)checkSum); // the resulting checksum
		}

		internal bool WriteXmlForTests(XmlElement controlNode)
		{
			return WriteXml(controlNode);
		}

		/// <summary>
		///   Writes the picture's definition to the specified report definition file (<c>.rpx</c>).
		///   This method is called automatically when a report is saved as an <c>.rpx</c> file.
		/// </summary>
		/// <param name="controlNode"> The XML node to add the picture to.</param>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type attribute is written before base.WriteXml, so it is present even when the
			// base write fails.
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.Image");

			if (!base.WriteXml(controlNode))
				return false;

			if (BackColor != Color.Transparent)
				PlatformInfo.WriteI4Attr(controlNode, "BackColor", PlatformInfo.ColorToRGBInt(BackColor));
			if (BackColor != Color.Transparent)
				PlatformInfo.WriteI4Attr(controlNode, "BackStyle", 1);
			if (LineColor != Color.Transparent)
				PlatformInfo.WriteI4Attr(controlNode, "LineColor", PlatformInfo.ColorToRGBInt(LineColor));
			if (LineStyle != LineStyle.Transparent)
				PlatformInfo.WriteI4Attr(controlNode, "LineStyle", (int)LineStyle);
			// LineWeight is skipped when it is 1 because ReadXml defaults to 1.
			if (LineWeight != 1)
				PlatformInfo.WriteSingleAttr(controlNode, "LineWeight", LineWeight);
			if (!string.IsNullOrEmpty(HyperLink))
				PlatformInfo.WriteStringAttr(controlNode, "HyperLink", HyperLink);
			if (SizeMode != SizeModes.Clip)
				PlatformInfo.WriteI4Attr(controlNode, "SizeMode", (int)SizeMode);
			if (PictureAlignment != PictureAlignment.Center)
				PlatformInfo.WriteI4Attr(controlNode, "PictureAlignment", (int)PictureAlignment);
			if (!string.IsNullOrEmpty(Description))
				PlatformInfo.WriteStringAttr(controlNode, "Description", Description);
			if (!string.IsNullOrEmpty(Title))
				PlatformInfo.WriteStringAttr(controlNode, "Title", Title);
			if (ApplyExifOrientation != ApplyExifOrientation.Auto)
				PlatformInfo.WriteI4Attr(controlNode, "ApplyExifOrientation", (int)ApplyExifOrientation);
			// ReadXml decodes this text after its first eight characters and uses the character at
			// index 1 to choose how to load it.
			if (_image.Value != null)
			{
				using (MemoryStream imgStream = new MemoryStream()) {
					_image.Save(imgStream);
					imgStream.Flush();
					imgStream.Position = 0;
					controlNode.InnerText = PlatformInfo.EncodedStreamCodec.Encode(imgStream, -1);
				}
			}
			return true;
		}

		internal bool ReadXmlForTests(XmlNode controlNode)
		{
			return ReadXml(controlNode);
		}

		/// <summary>
		///   Reads the picture's definition from the specified report definition file (<c>.rpx</c>).
		/// </summary>
		/// <param name="controlNode"> The XML node containing the picture definition.</param>
		protected override bool ReadXml(XmlNode controlNode)
		{

			// Listeners are notified even when the base read fails.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}

			int intTmp = 0;
			// BackStyle 0 gives Transparent even if BackColor is present; BackStyle 1 with no
			// BackColor gives White; with no BackStyle at all, BackColor is used if present,
			// otherwise Transparent.
			if (XmlAttributeReader.ReadInt32(controlNode, "BackStyle", ref intTmp))
			{
				if (intTmp == 0)
				{
					BackColor = Color.Transparent;
				}
				else
				{
					if (XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref intTmp))
						BackColor = PlatformInfo.RGBIntToColor(intTmp);
					else
						BackColor = Color.White;
				}
			}
			else
			{
				BackColor = Color.Transparent;

				if (XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref intTmp))
					BackColor = PlatformInfo.RGBIntToColor(intTmp);
			}

			// Each property is reset to the default that WriteXml omits, then overwritten only if
			// the attribute is present.
			LineColor = Color.Transparent;
			if (XmlAttributeReader.ReadInt32(controlNode, "LineColor", ref intTmp))
				LineColor = PlatformInfo.RGBIntToColor(intTmp);

			LineStyle = LineStyle.Transparent;
			if (XmlAttributeReader.ReadInt32(controlNode, "LineStyle", ref intTmp))
				LineStyle = (LineStyle)intTmp;

			LineWeight = 1f;
			// Reads by ref into the backing field, so a present attribute replaces the 1 just
			// assigned.
			XmlAttributeReader.ReadSingle(controlNode, "LineWeight", ref _lineWeight);

			Description = string.Empty;
			XmlAttributeReader.ReadString(controlNode, "Description", ref _description);

			Title = string.Empty;
			XmlAttributeReader.ReadString(controlNode, "Title", ref _title);

			HyperLink = null;
			XmlAttributeReader.ReadString(controlNode, "HyperLink", ref _hyperLink);

			SizeMode = SizeModes.Clip;
			if (XmlAttributeReader.ReadInt32(controlNode, "SizeMode", ref intTmp))
				SizeMode = (SizeModes)intTmp;
			PictureAlignment = PictureAlignment.Center;
			if (XmlAttributeReader.ReadInt32(controlNode, "PictureAlignment", ref intTmp))
				PictureAlignment = (PictureAlignment)intTmp;

			ApplyExifOrientation = ApplyExifOrientation.Auto;
			if (XmlAttributeReader.ReadInt32(controlNode, "ApplyExifOrientation", ref intTmp))
				ApplyExifOrientation = (ApplyExifOrientation)intTmp;

			string str = controlNode.InnerText;
			GrapeCity.ActiveReports.Controls.Image img = null;

			// Text shorter than eight characters, or that decodes to no data, leaves the control
			// with an empty image.
			if (str != null && str.Length >= 8)
			{
				Stream memStrm = PlatformInfo.EncodedStreamCodec.ConvertToStream(str, 8);
				BinaryReader reader = new BinaryReader(memStrm);
				if (memStrm.Length != 0)
				{
					int ch = (int)(str[1] - '0');
					// 1 means an OLE picture stream, and a failed parse leaves no image.
					if (ch == 1)
					{
						//Ole Image
						var rawImageData = reader.ReadBytes((int)(memStrm.Length - memStrm.Position));
						rawImageData = GrapeCity.ActiveReports.Rendering.Image.OleImageHelper.TryParseImageFromIPictureStream(rawImageData);
						if (rawImageData != null)
							img = new GrapeCity.ActiveReports.Controls.Image(new MemoryStream(rawImageData), ImageConverterService, ApplyExifOrientation.False);
						
					}
					else if (ch == 2)
					{
						// 2 means a 4-byte value to skip followed by metafile data, which is
						// prefixed with a header sized from the control, so the size must already
						// be read by base.ReadXml.
						reader.ReadInt32();
						MemoryStream m = new MemoryStream();
						int leftCount = (int)(memStrm.Length - memStrm.Position);
						var buf = new byte[leftCount];
						memStrm.Read(buf, 0, leftCount);
						WriteAldusWMFHeader(m, (int)(m_size.Width * 1440d), (int)(m_size.Height * 1440d));
						m.Write(buf, 0, leftCount);
						m.Seek(0, SeekOrigin.Begin);
						img = new GrapeCity.ActiveReports.Controls.Image(m, ImageConverterService, ApplyExifOrientation);
					}
					else if (ch == 3)
					{
						// 3 means a stream that FromStream can load directly; the older format
						// below is tried only for the exact prefix shown, and its errors are
						// ignored.
						img = GrapeCity.ActiveReports.Controls.Image.FromStream(memStrm, ImageConverterService, ApplyExifOrientation.False);
					}
					else if (ch != 0 && str.StartsWith("0D0D0004"))
					{
						// backward compatibility to .Net Framework version
						try
						{
							img = GrapeCity.ActiveReports.Controls.Image.LoadFrom(memStrm, false, ImageConverterService, ApplyExifOrientation.False);
						}
						catch { }
					}
				}
			}
			// Any case that produced nothing falls back to an empty wrapper.
			_image = img ?? new GrapeCity.ActiveReports.Controls.Image();
			RaiseOnComponentChanged();
			return true;
		}

		/// <summary>
		/// Each bit marks one optional field in the QuickSave stream; QuickLoad tests the same bits
		/// in the same order.
		/// </summary>
		private enum QuickSaveFlags : uint
		{
			BackColor = 0x1,
			Hyperlink = 0x2,
			LineColor = 0x10,
			LineStyle = 0x20,
			LineWeight = 0x40,
			PictAlign = 0x80,
			SizeMode = 0x100,
			ApplyExifOrientation = 0x200
		}

		protected override void QuickSave(BinaryWriter binWriter)
		{
			// Base data comes first, then the flags word, then each flagged field in flag order;
			// QuickLoad must read in exactly this sequence.
			base.QuickSave(binWriter);

			var flags = 0U;
			if (BackColor != Color.Transparent)
				flags |= (uint)QuickSaveFlags.BackColor;
			if (!string.IsNullOrEmpty(_hyperLink))
				flags |= (uint)QuickSaveFlags.Hyperlink;
			if (LineColor != Color.Transparent)
				flags |= (uint)QuickSaveFlags.LineColor;
			if (LineStyle != LineStyle.Transparent)
				flags |= (uint)QuickSaveFlags.LineStyle;
			if (LineWeight != 0)
				flags |= (uint)QuickSaveFlags.LineWeight;
			if (PictureAlignment != PictureAlignment.Center)
				flags |= (uint)QuickSaveFlags.PictAlign;
			if (SizeMode != SizeModes.Clip)
				flags |= (uint)QuickSaveFlags.SizeMode;
			// The EXIF flag is always set and its value is always written, and QuickLoad reads it
			// without checking the flag.
			flags |= (uint)QuickSaveFlags.ApplyExifOrientation;

			binWriter.Write(flags);

			if ((flags & (uint)QuickSaveFlags.BackColor) != 0)
			{
				binWriter.Write(BackColor.ToArgb());
			}

			if ((flags & (uint)QuickSaveFlags.Hyperlink) != 0)
			{
				binWriter.Write(HyperLink);
			}

			if ((flags & (uint)QuickSaveFlags.LineColor) != 0)
			{
				binWriter.Write(LineColor.ToArgb());
			}

			if ((flags & (uint)QuickSaveFlags.LineStyle) != 0)
			{
				binWriter.Write((int)LineStyle);
			}

			if ((flags & (uint)QuickSaveFlags.LineWeight) != 0)
			{
				binWriter.Write(LineWeight);
			}

			if ((flags & (uint)QuickSaveFlags.PictAlign) != 0)
			{
				binWriter.Write((int)PictureAlignment);
			}

			if ((flags & (uint)QuickSaveFlags.SizeMode) != 0)
			{
				binWriter.Write((int)SizeMode);
			}

			binWriter.Write((int)ApplyExifOrientation);

			// Continue keeping images map only for compatibility reasons
			binWriter.Write(_currentIdentity);
			// Stores the current image under the current identity when none is stored yet, or when
			// the identity has changed since the last QuickLoad; after NewIdentity gives 3, this
			// save writes 3 and stores `_image` at key 3.
			if (!_imagesMap.ContainsKey(_currentIdentity) || _currentIdentity != _previousIdentity)
				_imagesMap[_currentIdentity] = _image;
		}

		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);

			var flags = binReader.ReadUInt32();

			// Each property is reset to the default QuickSave omits before its optional value is
			// read.
			BackColor = Color.Transparent;
			if ((flags & (uint)QuickSaveFlags.BackColor) != 0)
			{
				BackColor = ReadColor(binReader);
			}

			HyperLink = string.Empty;
			if ((flags & (uint)QuickSaveFlags.Hyperlink) != 0)
			{
				HyperLink = binReader.ReadString();
			}

			LineColor = Color.Transparent;
			if ((flags & (uint)QuickSaveFlags.LineColor) != 0)
			{
				_lineColor = ReadColor(binReader);
			}

			LineStyle = LineStyle.Transparent;
			if ((flags & (uint)QuickSaveFlags.LineStyle) != 0)
			{
				LineStyle = (LineStyle)binReader.ReadInt32();
			}

			LineWeight = 0;
			if ((flags & (uint)QuickSaveFlags.LineWeight) != 0)
			{
				LineWeight = binReader.ReadSingle();
			}

			PictureAlignment = PictureAlignment.Center;
			if ((flags & (uint)QuickSaveFlags.PictAlign) != 0)
			{
				PictureAlignment = (PictureAlignment)binReader.ReadInt32();
			}

			SizeMode = SizeModes.Clip;
			if ((flags & (uint)QuickSaveFlags.SizeMode) != 0)
			{
				SizeMode = (SizeModes)binReader.ReadInt32();
			}

			ApplyExifOrientation = (ApplyExifOrientation)binReader.ReadInt32();

			// The saved identity selects the image from the map; an identity with no entry keeps
			// the current `_image`.
			_previousIdentity = _currentIdentity;
			_currentIdentity = binReader.ReadInt32();
			if (_imagesMap.TryGetValue(_currentIdentity, out var image))
				_image = image;
		}

		internal void SaveWithMagic(Stream memStream)
		{
			// Writes the image in the format that LoadWithMagic reads back.
			_image.Save(memStream);
		}

		internal void LoadWithMagic(Stream memStream)
		{
			_image = GrapeCity.ActiveReports.Controls.Image.LoadFrom(memStream, true, ImageConverterService, ApplyExifOrientation);
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Can be dropped in future versions.")]
		public static Stream LoadFrom(string path)
		{
			IImageConverterService converter = null;
			// On Windows it tries the GDI converter factory and ignores any failure; otherwise, or
			// on failure, it uses GcImageConverterService with the global fonts.
			if (PlatformInfo.IsWindows)
			{
				try
				{
					converter = WinCoreTools.GetGdiImageConvertServiceFactory()?.Create();
				}
				catch
				{
					// couldn't create
				}
			}

			converter = converter
				?? new GcImageConverterService(new CustomDocumentFontsFactory(() => GlobalFonts.Fonts));

			GrapeCity.ActiveReports.Controls.Image labelPicture;
			using (FileStream fileOject = new FileStream(path, FileMode.Open,
				FileAccess.Read, FileShare.Read))
			{
				GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat format = GetImageFormat(path);
				// Unknown extensions let FromStream detect the format; known ones load the whole
				// file into memory with the format set explicitly.
				if (format == GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.NotSet)
				{
					labelPicture = GrapeCity.ActiveReports.Controls.Image.FromStream(fileOject, converter, ApplyExifOrientation.Auto);
				}
				else
				{
					byte[] buffer = new byte[fileOject.Length];
					BinaryReader loBinaryReader = new BinaryReader(fileOject);
					loBinaryReader.Read(buffer, 0, buffer.Length);
					labelPicture = new GrapeCity.ActiveReports.Controls.Image(new MemoryStream(buffer), format, converter, ApplyExifOrientation.Auto);
				}
			}

			// The result uses the same Save(BinaryWriter, false) format as the ImageData getter's
			// fallback, rewound to position 0.
			MemoryStream memStrm = new MemoryStream();
			labelPicture.Save(new BinaryWriter(memStrm), false);
			memStrm.Position = 0;
			return memStrm;
		}

		//returns image format by file extension
		private static GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat GetImageFormat(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.NotSet;
			}
			var extension = Path.GetExtension(path);
			if (string.IsNullOrEmpty(extension))
			{
				return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.NotSet;
			}
			// The match is case-insensitive, so "Logo.JPEG" maps to Jpg, while a missing or
			// unlisted extension gives NotSet.
			var formatName = extension.ToLowerInvariant();
			switch (formatName)
			{
				case ".png":
					return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.Png;
				case ".jpeg":
				case ".jpg":
					return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.Jpg;
				case ".wmf":
					return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.Wmf;
				case ".emf":
					return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.Emf;
				case ".svg":
					return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.Svg;
				case ".gif":
					return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.Gif;
				default:
					return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.NotSet;
			}
		}

		internal bool ImageEquals(GrapeCity.ActiveReports.Controls.Image image1, GrapeCity.ActiveReports.Controls.Image image2)
		{
			// Two nulls are equal, and one null is not; otherwise the same reference is equal, and
			// different references are compared byte by byte by image hash, with hashes of
			// different lengths counting as unequal.
			if (image1 != null)
			{
				if (image2 == null)
					return false;
			}
			else
			{
				return image2 == null;
			}

			if (ReferenceEquals(image1, image2))
				return true;
			if (image1.ImageHash.Length == image2.ImageHash.Length)
			{
				for (int i = 0; i < image1.ImageHash.Length; i++)
				{
					if (image1.ImageHash[i] != image2.ImageHash[i])
					{
						return false;
					}

				}

				return true;
			}

			return false;

		}

	}
}
