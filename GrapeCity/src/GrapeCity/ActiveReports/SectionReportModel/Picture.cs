/*
 * Holds a single report image with its background, border, sizing and hyperlink settings, and
 * draws it through IRenderableItem.Render in a fixed order: background fill, then border, then an
 * image placed inside the border by SizeMode and PictureAlignment. SVG images are either
 * rasterized to PNG or passed to the canvas as markup, depending on CompatibilityMode. The control
 * persists itself two ways: as XML attributes with hex-encoded image text (WriteXml/ReadXml), and
 * as a compact binary record whose leading flag word marks which values follow
 * (QuickSave/QuickLoad). _imagesMap keys images by an identity number that NewIdentity advances.
 * QuickSave stores the current image under that number, and a later QuickLoad reading the same
 * number puts that image back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Xml;

using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Internal;

using Image = GrapeCity.ActiveReports.Controls.Image;
using ImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents a picture or Ole control that can be added to a report
	/// </summary>
	[DefaultSize(1, 1)]
	[DefaultProperty("ImageData")]
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(Resources), "Resources.Picture.bmp")]
	[LocalizedDescription(@"Desc_Picture")]
	[LocalizedDisplayName("PictureDisplayName")]
	public sealed class Picture : ARControl, IRenderableItem, ISupportInitialize
	{
		/// <summary>
		/// Bit flags packed into the single uint that QuickSave writes. Each set bit means the
		/// matching value follows in the stream, in this enum's order, and QuickLoad reads the
		/// values back in that same order.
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
		}

		/// <summary>
		/// Current image wrapper. It is replaced rather than mutated, and ResetImage installs an
		/// empty wrapper instead of null, so members dereference _image and check only
		/// _image.Value.
		/// </summary>
		private Image _image;
		/// <summary>
		/// Key into _imagesMap for the image in effect. It starts at 0, which the constructor
		/// registers, and changes through NewIdentity or QuickLoad.
		/// </summary>
		private int _currentIdentity;
		/// <summary>
		/// Identity in effect just before the last QuickLoad. QuickSave compares it with
		/// _currentIdentity to decide whether to overwrite the map entry.
		/// </summary>
		private int _previousIdentity;
		/// <summary>
		/// Increasing source of new identities for NewIdentity. Because it starts at 0 and is
		/// incremented before use, the first new identity is 1 and never collides with the
		/// constructor's entry 0.
		/// </summary>
		private int _identityCounter;
		private bool _initialized;
		private bool _isdisposed;
		private Color _backColor = Color.Transparent;
		private LineStyle _lineStyle;
		private float _lineWeight;
		private string _description = string.Empty;
		private string _hyperLink = string.Empty;
		/// <summary>
		/// Identity-to-image snapshots, written by QuickSave, read by QuickLoad and emptied by
		/// Dispose.
		/// </summary>
		private readonly IDictionary<int, Image> _imagesMap = new Dictionary<int, Image>();
		private Color _lineColor = Color.Transparent;
		private PictureAlignment _pictureAlignment = PictureAlignment.Center;
		private string _title = string.Empty;
		private SizeModes _sizeMode;

		/// <summary>
		/// Constructs a new report image
		/// </summary>
		public Picture()
		{
			// Matches the 1 by 1 DefaultSize attribute on the class.
			m_size = new SizeF(1, 1);
			// Registers the initial empty image under identity 0, so a QuickLoad that reads
			// identity 0 finds an entry.
			_imagesMap[_currentIdentity] = _image = new Image();
		}

		/// <summary>
		/// Gets or sets the background color of the image.
		/// </summary>
		[TypeConverter(typeof(TransparentColorConverter))]
		[Editor(@"GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DefaultValue(typeof(Color), "Transparent")]
		[LocalizedDescription(@"Desc_Picture_BackColor")]
		[Category("Appearance")]
		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}

		/// <summary>
		/// Gets or sets the type of line that surrounds the image.
		/// </summary>
		[DefaultValue(typeof(LineStyle), "Transparent")]
		[LocalizedDescription(@"Desc_Picture_LineStyle")]
		[Category("Appearance")]
		public LineStyle LineStyle
		{
			get { return _lineStyle; }
			set { _lineStyle = value; }
		}

		/// <summary>
		/// Gets or sets the line color to be used with with line styles.
		/// </summary>
		[TypeConverter(typeof(TransparentColorConverter))]
		[Editor(@"GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DefaultValue(typeof(Color), "Transparent")]
		[LocalizedDescription(@"Desc_Picture_LineColor")]
		[Category("Appearance")]
		public Color LineColor
		{
			get { return _lineColor; }
			set { _lineColor = value; }
		}

		/// <summary>
		/// Gets or sets weight of all lines surrounding the control.
		/// </summary>
		[LocalizedDescription(@"Desc_Picture_LineWeight")]
		[Category("Appearance")]
		[DefaultValue(0.0f)]
		public float LineWeight
		{
			get { return _lineWeight; }
			set { _lineWeight = value; }
		}

		/// <summary>
		/// Gets or sets the image title attribute.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription(@"Desc_Picture_Title")]
		[Category("Data")]
		[Localizable(true)]
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		/// <summary>
		/// Gets or sets the image description attribute.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription(@"Desc_Picture_Description")]
		[Category("Data")]
		[Localizable(true)]
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Gets or sets the URL to hyperlink from this control.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription(@"Desc_Picture_HyperLink")]
		[Category("Data")]
		[Localizable(true)]
		public string HyperLink
		{
			get { return _hyperLink; }
			set { _hyperLink = value; }
		}

		/// <summary>
		/// Specify how the picture fits into the control boundaries.
		/// </summary>
		/// <remarks>Default is <see cref="SizeModes.Clip"/>.</remarks>
		[DefaultValue(typeof(SizeModes), "Clip")]
		[LocalizedDescription(@"Desc_Picture_SizeMode")]
		[Category("Layout")]
		public SizeModes SizeMode
		{
			get { return _sizeMode; }
			set { _sizeMode = value; }
		}

		/// <summary>
		/// Gets or sets the alignment for a picture that has been clipped or zoomed.
		/// </summary>
		[DefaultValue(typeof(PictureAlignment), "Center")]
		[LocalizedDescription(@"Desc_Picture_PictureAlignment")]
		[Category("Appearance")]
		public PictureAlignment PictureAlignment
		{
			get { return _pictureAlignment; }
			set { _pictureAlignment = value; }
		}

		/// <summary>
		/// Gets or sets the embedded image.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Document.Drawing.Image Image
		{
			// Returns null when the control holds the empty wrapper.
			get { return _image.Value; }
			set
			{
				// Null becomes an empty wrapper, never a null _image, so the drawing and saving
				// code can read _image.Value safely.
				if (value == null)
				{
					ResetImage();
					return;
				}
				// An equal image keeps the existing wrapper instance. QuickSave's ReferenceEquals
				// test therefore does not see it as a replacement.
				if (_image.Value != null)
				{
					if (_image.Value.Equals(value))
						return;
				}
				_image = new Image(value, ImageConverterService);
			}
		}

		/// <summary>
		/// Gets or sets image stream.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Use ImageBytes instead")]
		public Stream ImageData
		{
			get
			{
				if (_image?.Stream != null)
				{
					// Builds a 5-byte prefix ahead of the raw stream bytes: byte 0 is the image
					// type and bytes 1–4 are the first four bytes of the length as BitConverter
					// orders them. A 1000-byte stream yields a 1005-byte buffer.
					var buf = new byte[_image.Stream.Length + 5];
					buf[0] = (byte)_image.SupportedImageType;
					Array.Copy(BitConverter.GetBytes(_image.Stream.Length), 0, buf, 1, 4);
					Array.Copy(_image.Stream.ToArray(), 0, buf, 5, _image.Stream.Length);
					return new MemoryStream(buf);
				}
				// Without a raw stream, the decoded image is serialized through Save with false
				// and rewound so the caller can read it from the start.
				if (_image?.Value != null)
				{
					var memoryStream = new MemoryStream();
					_image.Save(new BinaryWriter(memoryStream), false);
					memoryStream.Position = 0;
					return memoryStream;
				}
				return null;
			}
			set
			{
				// A null or unreadable stream clears the image. A readable one is parsed by
				// LoadFrom, and the BinaryReader's disposal also closes the stream that was passed
				// in.
				if (value != null && value.CanRead)
				{
					using (var br = new BinaryReader(value))
						_image = GrapeCity.ActiveReports.Controls.Image.LoadFrom(br, ImageConverterService);
				}
				else
				{
					ResetImage();
				}
			}
		}

		/// <summary>
		/// Gets or sets image bytes.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ImageBytes
		{
			// Prefers the decoded image's bytes and falls back to the raw stream. Returns null
			// when the control holds neither.
			get => _image?.Value?.Data ?? _image?.Stream?.ToArray();
			set
			{
				// A null or zero-length array clears the image instead of building an empty
				// stream.
				if (value != null && value.Length > 0)
					_image = new Image(new MemoryStream(value), ImageConverterService);
				else
					ResetImage();
			}
		}

		/// <summary>
		/// Designer-visible form of the image. It is the Base64 text of ImageBytes, empty when
		/// there are no bytes, and its setter throws FormatException on text that is not valid
		/// Base64.
		/// </summary>
		[Editor(@"GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.PictureUIEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[LocalizedDescription(@"Desc_Picture_Image")]
		[Category("Data")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DisplayName("Image")]
		[TypeConverter(typeof(ImageBase64Converter))]
		public string ImageBase64String
		{
			get { return ImageBytes != null ? Convert.ToBase64String(ImageBytes) : string.Empty; }
			set
			{
				if (value != null && value.Length > 0)
					_image = new Image(new MemoryStream(Convert.FromBase64String(value)), ImageConverterService);
				else
					ResetImage();
			}
		}

		#region interface IRenderableItem
		/// <summary>
		/// The new identity comes from _identityCounter, not from imKey. After this call the next
		/// QuickSave files the current image under a fresh map key.
		/// </summary>
		void IRenderableItem.NewIdentity(int imKey)
		{
			_identityCounter++;
			_currentIdentity = _identityCounter;
		}
		#endregion

		/// <summary>
		/// Get the type of the Image control.
		/// </summary>
		protected override Document.Section.ControlType ControlType => Document.Section.ControlType.Picture;

        #region interface IRenderableItem
        void IRenderableItem.Render(Document.Section.DrawCanvas canvas, PointF offset, float top, float bottom)
        {
            // Control-relative location plus the caller's offset gives the drawing rectangle.
            // DrawBorder and DrawImage each shrink their own copy of it.
            var bounds = new RectangleF(m_location, m_size);
            bounds.Offset(offset);

            // Empty is treated like Transparent, so a default Color leaves the area unfilled.
            if (BackColor != Color.Transparent && BackColor != Color.Empty)
            {
                canvas.BackColor = BackColor;
                canvas.FillRect(bounds);
            }

            DrawBorder(canvas, bounds);
            DrawImage(canvas, bounds, top, bottom);
        }

        private void DrawBorder(Document.Section.DrawCanvas canvas, RectangleF bounds)
        {
            // Any one of these conditions turns the border off. DrawImage checks the same
            // conditions to decide whether to pad the image inward.
            if (LineStyle == LineStyle.Transparent || LineColor == Color.Transparent || LineColor == Color.Empty || LineWeight <= 0)
                return;

            // Half of LineWeight/144, so the stroke centre sits inset and the line stays inside
            // the bounds. For example, a LineWeight of 4 gives 4/144/2 ≈ 0.0139.
            var penWidth = LineWeight / 144 / 2;
            canvas.ForeColor = _lineColor;
            canvas.BackColor = Color.Transparent;
            // A double line is two rectangles drawn with a pen a third of the weight. With a
            // weight of 6, the pen is 2, the outer rectangle is inset by about 0.0069, and the
            // inner one, drawn by the final DrawRect, is inset a further 0.0278.
            if (_lineStyle == LineStyle.Double)
            {
                // The short cast truncates, so weights below 3 give a pen width of 0 here, just as
                // weights below 1 do on the single-line path.
                canvas.PenWidth = (short)(_lineWeight / 3);
                canvas.PenStyle = Document.Section.PenStyles.Solid;
                bounds.Inflate(-penWidth / 3, -penWidth / 3);
                canvas.DrawRect(bounds);
                bounds.Inflate(-penWidth / 3 * 4, -penWidth / 3 * 4);
            }
            else
            {
                canvas.PenWidth = (short)_lineWeight;
                bounds.Inflate(-penWidth, -penWidth);
                // Maps LineStyle to PenStyles by numeric value through a byte cast, so both enums
                // must keep matching numbering.
                canvas.PenStyle = (Document.Section.PenStyles)(byte)_lineStyle;
            }
            canvas.DrawRect(bounds);
        }

        private void DrawImage(Document.Section.DrawCanvas canvas, RectangleF bounds, float top, float bottom)
        {
            // No image, or a zero or negative area, draws nothing and saves no clip state.
            if (_image.Value == null || bounds.Height <= 0 || bounds.Width <= 0)
                return;

            // Locks on the shared image object so concurrent renders of the same image do not use
            // it at the same time.
            lock (_image.Value)
            {
                float borderPaddInches = 0;
                // Insets by the full LineWeight/144, twice DrawBorder's half-width inset, so the
                // image starts inside the drawn stroke.
                if (LineStyle != LineStyle.Transparent && LineColor != Color.Transparent && LineColor != Color.Empty && LineWeight > 0)
                {
                    borderPaddInches = _lineWeight / 144;
                    bounds.Inflate(-borderPaddInches, -borderPaddInches);
                }
                // top and bottom bound the visible vertical band. For top 0.5, bottom 2 and
                // padding 0.05, the clip rectangle starts 0.5 lower and is 2 − 0.05 − 0.55 = 1.4
                // tall.
                RectangleF clipBounds = bounds;
                clipBounds.Offset(0, top);
                clipBounds.Height = bottom - borderPaddInches - (top + borderPaddInches);
                bool clipSaved = false;
                // A clip is pushed only when just part of the control's height is drawn; Clip mode
                // below pushes one in any case.
                if (top > 0 || bottom < Size.Height)
                {
                    canvas.SaveClip();
                    canvas.IntersectClip(clipBounds);
                    clipSaved = true;
                }
                // SVG is recognised by the raw format's GUID. SVG sizing is left to
                // SvgImageConverter rather than to the rectangles computed here.
                bool isSvgImage = _image.RawFormat.Guid.Equals(ImageFormat.Svg.Guid);
				var imageBounds = bounds;
				switch (SizeMode)
                {
                    // Raster images keep their natural size, placed by alignment. The clip is
                    // always set so an image larger than the area gets cut at its edges.
                    case SizeModes.Clip:
                        if (!isSvgImage)
                            imageBounds = GetClipBounds(bounds, GetImageSizeForRuntimeDraw());
                        if (!clipSaved)
                        {
                            canvas.SaveClip();
                            canvas.IntersectClip(clipBounds.X, clipBounds.Y, clipBounds.Width, clipBounds.Height);
                            clipSaved = true;
                        }
                        break;
                    case SizeModes.Zoom:
                        // Stretch and any other mode leave imageBounds equal to the padded bounds,
                        // so the image fills them.
                        imageBounds = GetZoomBounds(bounds, GetImageSizeForRuntimeDraw());
                        break;
                }

                // A clipped SVG receives the full padded bounds and does its own alignment and
                // cropping inside DrawSvg.
                if (clipSaved && isSvgImage)
                    imageBounds = bounds;
                DrawImage(canvas, imageBounds, clipSaved);
                // Restores exactly the one SaveClip pushed above, whichever branch pushed it.
                if (clipSaved)
                    canvas.RestoreClip();
            }
        }

        private void DrawImage(Document.Section.DrawCanvas canvas, RectangleF bounds, bool clipSaved)
        {
			// Raster images go straight to the canvas with the hyperlink, title and description.
			// SVG bytes are handed to DrawSvg as a fresh MemoryStream.
			if (!_image.RawFormat.Guid.Equals(ImageFormat.Svg.Guid))
			{
				canvas.DrawImage(_image.Value, bounds.X, bounds.Y, bounds.Width, bounds.Height, _hyperLink, _title, _description);
				return;
			}

			var stream = new MemoryStream(_image.Value.Data);
			DrawSvg(canvas, bounds, stream, clipSaved);
		}

		private void DrawSvg(Document.Section.DrawCanvas canvas, RectangleF bounds, MemoryStream stream, bool clipSaved)
		{
			// ApplyImageSizingToSvg reads from the start of the stream, so it is rewound first.
			stream.Position = 0;

			// Stretch is the only size mode passed on as a flag. Alignment and clipping reach the
			// converter through PictureAlignment and clipSaved.
			bool stretch = SizeMode == SizeModes.Stretch;

			// Outside the GDI and CrossPlatform modes, the sized SVG is rasterized to PNG at the
			// target size and drawn as an ordinary image, so it keeps the hyperlink, title and
			// description.
			if (CompatibilityMode != Document.CompatibilityModes.GDI && CompatibilityMode != Document.CompatibilityModes.CrossPlatform)
			{
				var imageStream = SvgImageConverter.ApplyImageSizingToSvg(stream, bounds, PictureAlignment, clipSaved, stretch);
				imageStream = SvgImageConverter.ConvertToPng(imageStream, bounds.Size);
				
				var image = Document.Drawing.Image.FromStream(imageStream);

				canvas.DrawImage(image, bounds.X, bounds.Y, bounds.Width, bounds.Height, _hyperLink, _title, _description);
				return;
			}
				
			// In GDI and CrossPlatform modes the sized SVG is read as text and drawn as markup.
			// This call passes no hyperlink, title or description.
			var imgStream = SvgImageConverter.ApplyImageSizingToSvg(stream, bounds, PictureAlignment, clipSaved, stretch);
			canvas.DrawSvg(bounds.X, bounds.Y, bounds.Width, bounds.Height, new StreamReader(imgStream).ReadToEnd());
		}

		private SizeF GetImageSizeForRuntimeDraw()
		{
			// Natural size is pixels divided by resolution. WMF images use the device DPI instead
			// of their own resolution; for example, 300 pixels at 96 DPI gives 3.125.
			var isWmfImage = _image.SupportedImageType == GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.Wmf;
			return new SizeF(
				_image.Width / (isWmfImage ? DeviceInfo.DpiX : _image.HorizontalResolution),
				_image.Height / (isWmfImage ? DeviceInfo.DpiY : _image.VerticalResolution));
		}

		/// <summary>
		/// Places the image at its natural size inside the area. When the image is larger than the
		/// area, offsets go negative and the clip trims the overflow. Example: Center in a 2×2 area
		/// at (0,0) with a 1×0.5 image gives a rectangle at (0.5, 0.75).
		/// </summary>
		private RectangleF GetClipBounds(RectangleF area, SizeF imageSize)
		{
			switch (PictureAlignment)
			{
				case PictureAlignment.TopRight:
					return new RectangleF(area.Right - imageSize.Width, area.Top, imageSize.Width, imageSize.Height);
				case PictureAlignment.Center:
					return new RectangleF(
						area.Left + (area.Width - imageSize.Width) / 2,
						area.Top + (area.Height - imageSize.Height) / 2,
						imageSize.Width, imageSize.Height);
				case PictureAlignment.BottomLeft:
					return new RectangleF(area.Left, area.Bottom - imageSize.Height, imageSize.Width, imageSize.Height);
				case PictureAlignment.BottomRight:
					return new RectangleF(
						area.Right - imageSize.Width, area.Bottom - imageSize.Height,
						imageSize.Width, imageSize.Height);
                // TopLeft and any value not listed above anchor at the area's top-left corner.
                default:
                    return new RectangleF(area.Left, area.Top, imageSize.Width, imageSize.Height);
            }
        }

        /// <summary>
        /// Keeps the aspect ratio by scaling to whichever side is tighter. Example: area 4×2, image
        /// 2×2: 4/2 &gt; 2/2, so the width becomes 2/2×2 = 2, and Center shifts X by (4−2)/2 = 1.
        /// </summary>
        private RectangleF GetZoomBounds(RectangleF area, SizeF imageSize)
        {
            RectangleF zoomBounds = area;
            // When the area is relatively wider, height limits the scale and only horizontal
            // alignment applies; left-side alignments keep the original X.
            if (area.Width / imageSize.Width > area.Height / imageSize.Height)
            {
                float newWidth = area.Height / imageSize.Height * imageSize.Width;
                zoomBounds.Width = newWidth;
                if (PictureAlignment == PictureAlignment.Center)
                    zoomBounds.X += (area.Width - newWidth) / 2;
                else if (PictureAlignment == PictureAlignment.TopRight || PictureAlignment == PictureAlignment.BottomRight)
                    zoomBounds.X += area.Width - newWidth;
            }
            else
            {
                // Otherwise width limits the scale and only vertical alignment applies; top
                // alignments keep the original Y.
                float newHeight = area.Width / imageSize.Width * imageSize.Height;
                zoomBounds.Height = newHeight;
                if (_pictureAlignment == PictureAlignment.Center)
                    zoomBounds.Y += (area.Height - newHeight) / 2;
                else if (_pictureAlignment == PictureAlignment.BottomLeft || _pictureAlignment == PictureAlignment.BottomRight)
                    zoomBounds.Y += area.Height - newHeight;
            }

            return zoomBounds;
        }
        #endregion

        #region interface IRenderableItem
        void IRenderableItem.SetDefaultBoundValue(object value)
        {
            // Clearing first means any decode failure below leaves an empty image rather than the
            // previous one.
            ResetImage();
            if (value is Array)
            {
                // Arrays are treated as byte arrays. Failures are swallowed at each step: first
                // direct image bytes, then OLE picture bytes, ending with an empty image when
                // neither parse yields one.
                try
                {
                    _image = new Image(new MemoryStream((byte[])value), ImageConverterService);
                }
                catch (Exception)
                {
                    try
                    {
                        var bytes = OleImageHelper.TryParseImageFromIPictureStream((byte[])value);
                        _image = bytes == null ? new Image() : new Image(new MemoryStream(bytes), ImageConverterService);
                    }
                    catch (Exception) { }
                    _ = Image;
                }
            }
            else if (value is Document.Drawing.Image)
                _image = new Image((Document.Drawing.Image)value, ImageConverterService);
            else if (value is System.Drawing.Image)
                _image = new Image((Document.Drawing.Image)(System.Drawing.Image)value, ImageConverterService);
            else if (value is string imgValue)
            {
                // Strings are first looked up as image resources through the report, which must be
                // a SectionReport for this cast to succeed.
                var resources = ((SectionReport)m_theReport).ResourceLocator;
                if (resources != null)
                {
                    try
                    {
                        var res = resources.GetResource(new ResourceInfo(imgValue, ResourceType.Image));
                        if (res.Value != null)
                        {
                            // Copies the resource into a rewound memory stream so the new image
                            // does not depend on the resource's own stream.
                            var imageStream = new MemoryStream();
                            res.Value.CopyTo(imageStream);
                            imageStream.Position = 0;

                            _image = new Image(imageStream, ImageConverterService);
                        }
                    }
                    catch (Exception) { }
                }
                // If the resource lookup produced nothing, the string is tried as Base64 image
                // bytes. Invalid text leaves the empty image.
                if (_image.Value == null)
                {
                    try
                    {
                        _image = new Image(new MemoryStream(Convert.FromBase64String(imgValue)), ImageConverterService);
                    }
                    catch (Exception) { }
                }
            }
        }
        #endregion

        #region interface ISupportInitialize
        void ISupportInitialize.BeginInit()
        {
            // The flag is raised by BeginInit and lowered by EndInit; these two calls touch
            // nothing else.
            _initialized = true;
        }

        void ISupportInitialize.EndInit()
        {
            if (_initialized)
            {
                _initialized = false;
            }
        }
        #endregion

        #region Exported functions
        /// <summary>
        /// Disposes memory allocated by the image control
        /// </summary>
        /// <param name="bdisposing">Specifies whether to dispose the control</param>
        protected override void Dispose(bool bdisposing)
        {
            // The image map is cleared on every call, but the base class is disposed only once,
            // however many times Dispose runs.
            _imagesMap.Clear();
            if (!_isdisposed)
                base.Dispose(bdisposing);
            _isdisposed = true;
        }

        /// <summary>
        /// Erases image stream
        /// </summary>
        [LocalizedDescription(@"Desc_Picture_ResetImage")]
        public void ResetImage()
        {
			// Uses an empty wrapper rather than null; see _image.
			_image = new Image();
        }

        internal static void WriteAldusWMFHeader(Stream stream, int right, int bottom)
        {
            // Writes a fixed four-byte key followed by eight 16-bit words: three zeros, right,
            // bottom, 1440 and two zeros. It then appends a checksum, for 22 bytes in all, so the
            // stream must be readable and seekable.
            BinaryWriter wrt = new BinaryWriter(stream);
            long pos = stream.Position;
            byte[] key = new byte[] { 0xD7, 0xCD, 0xC6, 0x9A };
            stream.Write(key, 0, key.Length);
            wrt.Write((short)0);
            wrt.Write((short)0);
            wrt.Write((short)0);
            // The ushort casts keep only the low 16 bits. ReadXml passes size×1440, so a width of
            // 2 becomes 2880.
            wrt.Write((ushort)right);
            wrt.Write((ushort)bottom);
            wrt.Write((short)1440);
            wrt.Write((short)0);
            wrt.Write((short)0);

            stream.Seek(pos, SeekOrigin.Begin);
            BinaryReader rdr = new BinaryReader(stream);
            // XORs the ten 16-bit words just written: one read here plus nine in the loop. The
            // reader then sits right after them, which is where the checksum is written.
            short chksum = rdr.ReadInt16();
            for (int i = 0; i < 9; i++)
                chksum ^= rdr.ReadInt16();
            wrt.Write((ushort)chksum);
        }

        #endregion

        internal bool WriteXmlForTests(XmlElement node)
        {
            return WriteXml(node);
        }

        protected override bool WriteXml(XmlElement controlNode)
        {
            // The Type attribute is written before the base attributes, and a base failure stops
            // the write with false.
            ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.Image");

            if (!base.WriteXml(controlNode))
                return false;

            // Each attribute is written only when it differs from the default ReadXml restores
            // when that attribute is absent. BackStyle 1 accompanies any non-transparent
            // BackColor.
            if (BackColor != Color.Transparent)
                ReportUtilities.WriteI4Attr(controlNode, "BackColor", ReportUtilities.ColorToRGBInt(BackColor));
            if (BackColor != Color.Transparent)
                ReportUtilities.WriteI4Attr(controlNode, "BackStyle", 1);
            if (LineColor != Color.Transparent)
                ReportUtilities.WriteI4Attr(controlNode, "LineColor", ReportUtilities.ColorToRGBInt(LineColor));
            if (LineStyle != LineStyle.Transparent)
                ReportUtilities.WriteI4Attr(controlNode, "LineStyle", (int)LineStyle);
            // The XML default for LineWeight is 1.0, matching ReadXml's reset, while the binary
            // QuickSave format uses 0.
            if (LineWeight != 1.0f)
                ReportUtilities.WriteSingleAttr(controlNode, "LineWeight", LineWeight);
            if (!string.IsNullOrEmpty(HyperLink))
                ReportUtilities.WriteStringAttr(controlNode, "HyperLink", HyperLink);
            if (SizeMode != SizeModes.Clip)
                ReportUtilities.WriteI4Attr(controlNode, "SizeMode", (int)SizeMode);
            if (PictureAlignment != PictureAlignment.Center)
                ReportUtilities.WriteI4Attr(controlNode, "PictureAlignment", (int)PictureAlignment);
            if (!string.IsNullOrEmpty(Description))
                ReportUtilities.WriteStringAttr(controlNode, "Description", Description);
            if (!string.IsNullOrEmpty(Title))
                ReportUtilities.WriteStringAttr(controlNode, "Title", Title);

            // The image is saved and hex-encoded as the element's inner text. An empty image
            // writes no text.
            if (_image.Value != null)
            {
                using (var ms = new MemoryStream())
                {
                    _image.Save(ms);
                    ms.Flush();
                    ms.Position = 0;
                    controlNode.InnerText = ReportUtilities.HexCodec.Encode(ms, -1);
                }
            }
            return true;
        }
        internal bool ReadXmlForTests(XmlNode node)
        {
            return ReadXml(node);
        }

        protected override bool ReadXml(XmlNode controlNode)
        {
            // The change notification is raised on failure as well as on success.
            if (!base.ReadXml(controlNode))
            {
                RaiseOnComponentChanged();
                return false;
            }
            int intValue = default;

            // BackStyle 0 forces transparency. A nonzero BackStyle uses BackColor when present,
            // and White when it is missing. With no BackStyle, BackColor alone decides, defaulting
            // to Transparent.
            if (PropertyNames2.ReadInt32(controlNode, "BackStyle", ref intValue))
            {
                if (intValue == 0)
                    BackColor = Color.Transparent;
                else if (PropertyNames2.ReadInt32(controlNode, "BackColor", ref intValue))
                    BackColor = ReportUtilities.RGBIntToColor(intValue);
                else
                    BackColor = Color.White;
            }
            else
            {
                BackColor = Color.Transparent;
                if (PropertyNames2.ReadInt32(controlNode, "BackColor", ref intValue))
                    BackColor = ReportUtilities.RGBIntToColor(intValue);
            }

            // Each property is reset to its default before the optional read, so values from
            // earlier state do not survive a missing attribute.
            LineColor = Color.Transparent;
            if (PropertyNames2.ReadInt32(controlNode, "LineColor", ref intValue))
                LineColor = ReportUtilities.RGBIntToColor(intValue);
            LineStyle = LineStyle.Transparent;
            if (PropertyNames2.ReadInt32(controlNode, "LineStyle", ref intValue))
                LineStyle = (LineStyle)intValue;
            LineWeight = 1.0f;
            // ReadSingle and ReadString write straight into the backing fields by reference and
            // leave them unchanged when the attribute is absent.
            PropertyNames2.ReadSingle(controlNode, "LineWeight", ref _lineWeight);

            Description = string.Empty;
            PropertyNames2.ReadString(controlNode, "Description", ref _description);
            Title = string.Empty;
            PropertyNames2.ReadString(controlNode, "Title", ref _title);
            // When the HyperLink attribute is absent, HyperLink remains null rather than an empty
            // string.
            HyperLink = null;
            PropertyNames2.ReadString(controlNode, "HyperLink", ref _hyperLink);

            SizeMode = SizeModes.Clip;
            if (PropertyNames2.ReadInt32(controlNode, "SizeMode", ref intValue))
                SizeMode = (SizeModes)intValue;

            PictureAlignment = PictureAlignment.Center;
            if (PropertyNames2.ReadInt32(controlNode, "PictureAlignment", ref intValue))
                PictureAlignment = (PictureAlignment)intValue;

            //Read the Image
            string str = controlNode.InnerText;
            Image img = null;
            // Text shorter than 8 characters is not decoded. Otherwise decoding starts at offset
            // 8, and the second character, read as a digit, selects the stored format.
            if (str != null && str.Length >= 8)
            {
                Stream sSource = ReportUtilities.HexCodec.ConvertToStream(str, 8);
                BinaryReader source = new BinaryReader(sSource);
                if (sSource.Length != 0)
                    switch (str[1] - '0')
                    {
                        case 1:  // OLE
                            {
                                // OLE: the remaining bytes are parsed as an OLE picture. A null
                                // result leaves img null, so an empty image is installed.
                                var oleObject = source.ReadBytes((int)(sSource.Length - sSource.Position));
                                oleObject = OleImageHelper.TryParseImageFromIPictureStream(oleObject);
                                if (oleObject != null)
                                    img = new Image(new MemoryStream(oleObject), ImageConverterService);
                                break;
                            }
                        case 2:  // WMF
                            {
                                // WMF: skips 4 bytes and puts the header from WriteAldusWMFHeader,
                                // sized from the control, in front of the remaining bytes.
                                source.ReadInt32();
                                MemoryStream dest = new MemoryStream();
                                int nLen = (int)(sSource.Length - sSource.Position);
                                byte[] buf = new byte[nLen];
                                sSource.Read(buf, 0, nLen);
                                WriteAldusWMFHeader(dest, (int)(m_size.Width * 1440), (int)(m_size.Height * 1440));
                                dest.Write(buf, 0, nLen);
                                dest.Seek(0, SeekOrigin.Begin);
                                img = new Image(dest, ImageConverterService);
                                break;
                            }
                        case 3:
                            {
                                img = GrapeCity.ActiveReports.Controls.Image.FromStream(sSource, ImageConverterService);
                                break;
                            }
                        default:
                            // Any other format digit is loaded only when the text starts with this
                            // prefix; load failures leave img null.
                            if (str.StartsWith("0D0D0004"))
                            {
                                try
                                {
                                    img = GrapeCity.ActiveReports.Controls.Image.LoadFrom(sSource, false, ImageConverterService);
                                }
                                catch { }
                            }
                            break;
                    }
            }
            // An unrecognised or failed image falls back to an empty wrapper, never to null.
            _image = img ?? new Image();
            RaiseOnComponentChanged();
            return true;

        }

        protected override void QuickSave(BinaryWriter binWriter)
        {
            // The base record comes first, then the flag word, the flagged values in enum order,
            // and the identity. QuickLoad must read in exactly this order. Example: a red
            // BackColor with SizeMode Zoom writes flags 0x101, then the ARGB int, then the
            // SizeMode int.
            base.QuickSave(binWriter);

            //write changed properties (marked by 1 bit)
            uint binSet = 0;

            if (BackColor != Color.Transparent)
                binSet |= (uint)QuickSaveFlags.BackColor;
            if (!String.IsNullOrEmpty(_hyperLink))
                binSet |= (uint)QuickSaveFlags.Hyperlink;
            if (LineColor != Color.Transparent)
                binSet |= (uint)QuickSaveFlags.LineColor;
            if (LineStyle != LineStyle.Transparent)
                binSet |= (uint)QuickSaveFlags.LineStyle;
            // Unlike the XML format, the binary default for LineWeight is 0, and QuickLoad resets
            // to 0.
            if (LineWeight != 0.0)
                binSet |= (uint)QuickSaveFlags.LineWeight;
            if (PictureAlignment != PictureAlignment.Center)
                binSet |= (uint)QuickSaveFlags.PictAlign;
            if (SizeMode != SizeModes.Clip)
                binSet |= (uint)QuickSaveFlags.SizeMode;

            binWriter.Write(binSet);
            if ((binSet & (uint)QuickSaveFlags.BackColor) != 0)
                binWriter.Write(BackColor.ToArgb());
            if ((binSet & (uint)QuickSaveFlags.Hyperlink) != 0)
                binWriter.Write(HyperLink);
            if ((binSet & (uint)QuickSaveFlags.LineColor) != 0)
                binWriter.Write(LineColor.ToArgb());
            if ((binSet & (uint)QuickSaveFlags.LineStyle) != 0)
                binWriter.Write((int)LineStyle);
            if ((binSet & (uint)QuickSaveFlags.LineWeight) != 0)
                binWriter.Write(LineWeight);
            if ((binSet & (uint)QuickSaveFlags.PictAlign) != 0)
                binWriter.Write((int)PictureAlignment);
            if ((binSet & (uint)QuickSaveFlags.SizeMode) != 0)
                binWriter.Write((int)SizeMode);

            // Only the identity goes into the stream; the image stays in _imagesMap under that
            // key.
            binWriter.Write(_currentIdentity);

            // The image is stored for a new identity, when the identity changed since the last
            // load, or when the image was replaced. Otherwise the existing entry is kept.
            if (!_imagesMap.ContainsKey(_currentIdentity) || _currentIdentity != _previousIdentity
                || !ReferenceEquals(_imagesMap[_currentIdentity], _image))
                _imagesMap[_currentIdentity] = _image;
        }

        protected override void QuickLoad(BinaryReader binReader)
        {
            base.QuickLoad(binReader);

            // Every property is reset to its binary default, then overwritten only when its flag
            // bit is set, mirroring QuickSave.
            uint quickSet = binReader.ReadUInt32();
            BackColor = Color.Transparent;
            if ((quickSet & (uint)QuickSaveFlags.BackColor) != 0)
                BackColor = ReadColor(binReader);

            HyperLink = string.Empty;
            if ((quickSet & (uint)QuickSaveFlags.Hyperlink) != 0)
                HyperLink = binReader.ReadString();

            LineColor = Color.Transparent;
            if ((quickSet & (uint)QuickSaveFlags.LineColor) != 0)
                _lineColor = ReadColor(binReader);
            LineStyle = LineStyle.Transparent;
            if ((quickSet & (uint)QuickSaveFlags.LineStyle) != 0)
                LineStyle = (LineStyle)binReader.ReadInt32();

            LineWeight = 0.0f;
            if ((quickSet & (uint)QuickSaveFlags.LineWeight) != 0)
                LineWeight = binReader.ReadSingle();

            PictureAlignment = PictureAlignment.Center;
            if ((quickSet & (uint)QuickSaveFlags.PictAlign) != 0)
                PictureAlignment = (PictureAlignment)binReader.ReadInt32();

            SizeMode = SizeModes.Clip;
            if ((quickSet & (uint)QuickSaveFlags.SizeMode) != 0)
                SizeMode = (SizeModes)binReader.ReadInt32();

            // Records the identity in effect before this load, so the next QuickSave can tell
            // whether the identity changed.
            _previousIdentity = _currentIdentity;
            _currentIdentity = binReader.ReadInt32();
            Image image;
            // Swaps in the image stored for the loaded identity. With no entry, the current image
            // stays.
            if (_imagesMap.TryGetValue(_currentIdentity, out image))
                _image = image;
        }

        /// <summary>
        /// SaveWithMagic writes the image with Save(stream). LoadWithMagic reads it back through
        /// LoadFrom with the flag set to true, where ReadXml's prefix path passes false.
        /// </summary>
        internal void SaveWithMagic(Stream stream) { _image.Save(stream); }
        internal void LoadWithMagic(Stream stream) { _image = GrapeCity.ActiveReports.Controls.Image.LoadFrom(stream, true, ImageConverterService); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Can be dropped in future versions.")]
        public static Stream LoadFrom(string path)
        {
            // On Windows it tries the GDI converter, ignoring any failure, and falls back to the
            // cross-platform converter built on the global fonts.
            Core.Document.IImageConverterService imageConversionService = null;
            if (ReportUtilities.IsWindows)
            {
                try
                {
                    imageConversionService = Tools.WinCoreTools.GetGdiImageConvertServiceFactory()?.Create();
                }
                catch
                {
                }
            }
            imageConversionService ??= new Core.Document.Drawing.Gc.GcImageConverterService(new FontResolver.CustomDocumentFontsFactory(() => GlobalFonts.Fonts));

            Image image;
            // The file is opened read-only and shared for reading, and closed before the result is
            // built.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var imageFormat = GetImageFormat(path);
                // An unrecognised extension lets FromStream detect the format. A known one reads
                // all bytes and tags them with the format taken from the extension.
                if (imageFormat == GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.NotSet)
                {
                    image = GrapeCity.ActiveReports.Controls.Image.FromStream(stream, imageConversionService);
                }
                else
                {
                    var buf = new byte[stream.Length];
					var reader = new BinaryReader(stream);
					reader.Read(buf, 0, buf.Length);

					image = new Image(new MemoryStream(buf), imageFormat, imageConversionService);
                }
            }

            // Serializes with Save(writer, false), the same form the ImageData getter produces,
            // rewound to 0. The caller owns and must dispose the returned stream.
            var ms = new MemoryStream();
            image.Save(new BinaryWriter(ms), false);
            ms.Position = 0;

            return ms;
        }

        static Image.SupportedImageFormat GetImageFormat(string path)
        {
            // A null or empty path, a path without an extension, or an unknown extension all give
            // NotSet. Matching ignores case, so ".JPEG" maps to Jpg.
            if (string.IsNullOrEmpty(path))
                return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.NotSet;

            string fileExtention = Path.GetExtension(path);
            if (string.IsNullOrEmpty(fileExtention))
                return GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat.NotSet;
            switch (fileExtention.ToLowerInvariant())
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

        internal bool ImageEquals(Image a, Image b)
        {
            // Two nulls are equal, and a null and a non-null are not.
            if (a == null)
                return b == null;
            else if (b == null)
                return false;

            if (ReferenceEquals(a, b))
                return true;

            // Images count as equal when their ImageHash arrays have the same length and identical
            // bytes, without comparing pixel data.
            if (a.ImageHash.Length != b.ImageHash.Length)
                return false;

            for (int i = 0; i < a.ImageHash.Length; i++)
            {
                if (a.ImageHash[i] != b.ImageHash[i])
                    return false;
            }
            return true;
        }
    }
}
