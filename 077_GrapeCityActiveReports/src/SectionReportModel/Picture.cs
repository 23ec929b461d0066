/*
 * Defines a report control that holds one image and draws it, with an optional background fill and
 * border, onto a drawing canvas. The image sits in a wrapper field that many paths replace: the
 * property setters (image object, legacy stream, raw bytes, base64 text), bound data values, and
 * both persistence formats; an empty wrapper stands for no picture. XML persistence writes
 * attributes plus a hex-encoded image as inner text, while QuickSave/QuickLoad write a compact
 * binary record whose read order mirrors the write order. Rendering fills the background, draws
 * the border, then places the image by SizeMode and PictureAlignment, sending SVG through its own
 * path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Logging;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Exceptions;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Persistence;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Tools;
using Image = GrapeCity.ActiveReports.Controls.Image;
using SupportedImageFormat = GrapeCity.ActiveReports.Controls.Image.SupportedImageFormat;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// The Picture control is a graphic surface that can contain images of many types (.bmp, .tiff, .jpeg, etc.).
	/// Pictures are linked, not embedded, if they are stored in external files. 
	/// The inserted link is formed either when the image is converted to Reporting’s internal format (Page Report designer) 
	/// or when the report is saved (Standard Section Report designer), so changing the linked file 
	/// has no effect on the report display.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultSize(1, 1)]
	[DefaultProperty(nameof(ImageData))]
	[DescriptionResource(nameof(Resources.Desc_Picture))]
	[ToolboxBitmap(typeof(Resources), "Resources.Picture.bmp")]
	[DisplayNameResource(nameof(Resources.PictureDisplayName))]
	public sealed class Picture : ARControl, IRenderable, System.ComponentModel.ISupportInitialize
	{
		#region fields
		private Color _backColor = Color.Transparent;
		private string _description = string.Empty;
		private string _hyperLink = string.Empty;
		/// <summary>
		/// Current image wrapper; every reset path stores a new empty wrapper rather than null, so
		/// the render and save code can read _image.Value without a null check on the field.
		/// </summary>
		Image _image;
		/// <summary>
		/// Images keyed by render identity; QuickSave records the image in effect for the current
		/// identity and QuickLoad restores it, so a reloaded state draws the image it was saved
		/// with.
		/// </summary>
		readonly IDictionary<int, Image> _imagesMap = new Dictionary<int, Image>();
		private Color _lineColor = Color.Transparent;
		private LineStyle _lineStyle;
		private float _lineWeight;
		private PictureAlignment _pictureAlignment = PictureAlignment.Center;
		private SizeModes _sizeMode;
		private string _title = string.Empty;
		/// <summary>
		/// Identity written by QuickSave and read back by QuickLoad; starts at 0, where the
		/// constructor registers the initial empty image.
		/// </summary>
		private int _currentIdentity;
		/// <summary>
		/// Set only in QuickLoad to the identity that was current before the load, so the next
		/// QuickSave can tell the identity changed.
		/// </summary>
		private int _previousIdentity;
		/// <summary>
		/// Grows by one on each NewIdentity call, so identities handed out are 1, 2, 3 and so on
		/// and never collide with the constructor's 0.
		/// </summary>
		private int _identityCounter;
		private bool _initialized;

		private bool _isdisposed;
    #endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="Picture"/> class.
		/// </summary>
		public Picture()
		{
			// Default size of 1 by 1, matching the DefaultSize attribute.
			m_size = new SizeF(1, 1);
			// Registers the empty image under identity 0 so a QuickLoad of identity 0 finds a map
			// entry.
			_imagesMap[ _currentIdentity ] = _image = new Image();
		}

		/// <summary>
		/// Gets or sets the background color of the control. 
		/// </summary>
		[Category("Appearance")]
		[DescriptionResource(nameof(Resources.Desc_Picture_BackColor))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue(typeof(Color), "Transparent")]
		[TypeConverter(typeof(ColorWithTransparentConverter))]
		public new Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}

		/// <summary>
		/// Gets or sets a value that specifies the border style of the Picture control.
		/// </summary>
		[Category("Appearance")]
		[DescriptionResource(nameof(Resources.Desc_Picture_LineStyle))]
		[DefaultValue(typeof(LineStyle), "Transparent")]
		public LineStyle LineStyle
		{
			get { return _lineStyle; }
			set { _lineStyle = value; }
		}

		/// <summary>
		/// Gets or sets the border color of the Picture control.
		/// </summary>
		[Category("Appearance")]
		[DescriptionResource(nameof(Resources.Desc_Picture_LineColor))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue(typeof(Color), "Transparent")]
		[TypeConverter(typeof(ColorWithTransparentConverter))]
		public Color LineColor
		{
			get { return _lineColor; }
			set { _lineColor = value; }
		}

		/// <summary>
		/// Gets or sets a value that specifies the width of the control's border.
		/// </summary>
		[Category("Appearance")]
		[DescriptionResource(nameof(Resources.Desc_Picture_LineWeight))]
		[DefaultValue(typeof(float), "0")]
		public float LineWeight
		{
			get { return _lineWeight; }
			set { _lineWeight = value; }
		}

		/// <summary>
		/// Gets or sets the image title.
		/// </summary>
		[Category("Data")]
		[Localizable(true)]
		[DescriptionResource(nameof(Resources.Desc_Picture_Title))]
		[DefaultValue("")]
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		/// <summary>
		/// Gets or sets the image description.
		/// </summary>
		[Category("Data")]
		[Localizable(true)]
		[DescriptionResource(nameof(Resources.Desc_Picture_Description))]
		[DefaultValue("")]
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Gets or sets the target location of the hyperlink.
		/// </summary>
		[Category("Data")]
		[Localizable(true)]
		[DescriptionResource(nameof(Resources.Desc_Picture_HyperLink))]
		[DefaultValue("")]
		public string HyperLink
		{
			get { return _hyperLink; }
			set { _hyperLink = value; }
		}

		/// <summary>
		/// Gets or sets identification setting of the image resizing capacity within the Picture.
		/// </summary>
		[Category("Layout")]
		[DescriptionResource(nameof(Resources.Desc_Picture_SizeMode))]
		[DefaultValue(SizeModes.Clip)]
		public SizeModes SizeMode
		{
			get { return _sizeMode; }
			set { _sizeMode = value; }
		}

		/// <summary>
		/// Specifies where in the Picture control the image is positioned.
		/// </summary>
		[Category("Appearance")]
		[DescriptionResource(nameof(Resources.Desc_Picture_PictureAlignment))]
		[DefaultValue(PictureAlignment.Center)]
		public PictureAlignment PictureAlignment
		{
			get { return _pictureAlignment; }
			set { _pictureAlignment = value; }
		}

		/// <summary>
		/// Specifies an Image object to be displayed.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Document.Drawing.Image Image
		{
			get
			{
				return _image.Value;
			}
			set
			{
				// Null clears the picture to an empty wrapper instead of storing null.
				if (value == null)
				{
					ResetImage();
					return;
				}
				if (_image.Value != null)
				{
					// An equal image is kept as is, so the existing wrapper is not rebuilt.
					if (_image.Value.Equals(value))
					{
						return;
					}
				}

				_image = new Image(value, ImageConverterService , true);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use ImageBytes instead")]
		public Stream ImageData
		{
			get
			{
				// Encoded stream path: the result is one type byte, four length bytes, then the
				// data; for 100 data bytes the buffer is 105 long, with data at offsets 5 to 104.
				if (_image?.Stream != null)
				{
					byte[] buf = new byte[_image.Stream.Length+5];
					buf[0] = (byte)_image.SupportedImageType;
					// Copies the first four of the eight bytes BitConverter produces for the long
					// length.
					Array.Copy(BitConverter.GetBytes(_image.Stream.Length), 0, buf, 1, 4);
					Array.Copy(_image.Stream.ToArray(), 0, buf, 5, _image.Stream.Length);
					return new MemoryStream(buf);
				}

				// No encoded stream but a decoded image exists, so the wrapper serializes itself
				// into the returned stream.
				if (_image?.Value != null)
				{
					var stream = new MemoryStream();
					_image.Save(new BinaryWriter(stream), false);
					stream.Position = 0;
					return stream;
				}
				return null;
			}
			set
			{
				// A null or unreadable stream clears the picture; a readable one is consumed and
				// closed by the using block.
				if (value != null && value.CanRead)
				{
					using (BinaryReader br = new BinaryReader(value))
					{
						_image = GrapeCity.ActiveReports.Controls.Image.LoadFrom(br, ImageConverterService);
					}
				}
				else
				{
					ResetImage();
				}
			}
		}


		/// <summary>
		/// Specifies array of bytes to be displayed by the picture.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ImageBytes
		{
			// Prefers the decoded image's data, falls back to the raw stream bytes, and gives null
			// when the wrapper holds neither.
			get => _image?.Value?.Data ?? _image?.Stream?.ToArray();

			set
			{
				// Null and zero-length arrays both clear the picture.
				if (value != null && value.Length > 0)
				{
					_image = new Image(new MemoryStream(value), ImageConverterService, true);
				}
				else
				{
					ResetImage();
				}
			}
		}

        /// <summary>
		/// Gets or sets the image data from the picture control.
		/// </summary>
		[Category("Data")]
		[Browsable(true)]
		[DisplayName("Image")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DescriptionResource(nameof(Resources.Desc_Picture_Image))]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.PictureUIEditor, SOLDENIX.ActiveReports.Design.Win, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[TypeConverter(typeof(ImageBase64Converter))]
		public string ImageBase64String
		{
			// Reads ImageBytes, so an empty picture serializes as an empty string rather than
			// null.
			get { return ImageBytes == null ? string.Empty : Convert.ToBase64String(ImageBytes); }
			set
			{
				if (value != null && value.Length > 0)
				{
					// Convert.FromBase64String throws FormatException on text that is not valid
					// base64; nothing here catches it.
					_image = new Image(new MemoryStream(Convert.FromBase64String(value)), ImageConverterService, true);
				}
				else
				{
					ResetImage();
				}
			}
		}

		/// <summary>
		/// The identity argument is ignored; the control numbers its own identities from its
		/// counter.
		/// </summary>
		void IRenderable.NewIdentity(int identity)
		{
			_identityCounter++;
			_currentIdentity = _identityCounter;
		}

		protected override ControlType ControlType => ControlType.Picture;

		void IRenderable.Render(DrawCanvas canvas, PointF pageOrigin, float boundsTop, float boundsBottom)
        {
            // Bounds come from the control's own location and size, shifted by the page origin.
            var innerBounds = new RectangleF(m_location, m_size);
            innerBounds.Offset(pageOrigin);
            // Background is filled only for a real color, so Transparent and Empty leave the area
            // unpainted.
            if (BackColor != Color.Transparent && BackColor != Color.Empty)
            {
                canvas.BackColor = BackColor;
                canvas.FillRect(innerBounds);
            }
            // Border is drawn before the image, so the image paints over the border's inner side.
            DrawBorder(canvas, innerBounds);
            DrawImage(canvas, innerBounds, boundsTop, boundsBottom);
        }

        internal bool WriteXmlForTests(XmlElement controlNode)
        {
            return WriteXml(controlNode);
        }

		/// <summary>
		/// Writes only values that differ from their defaults; ReadXml resets each property before
		/// reading, so omitted attributes come back as defaults.
		/// </summary>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type attribute is written before the base attributes, and the method stops with
			// false if the base write fails.
			ReportHelpers.WriteStringAttr(controlNode, "Type", "AR.Image");
			if (base.WriteXml(controlNode) == false)
				return false;

			// An opaque background is written as an RGB color plus a BackStyle of 1, the pair
			// ReadXml checks for.
			if (BackColor != Color.Transparent)
				ReportHelpers.WriteI4Attr(controlNode, "BackColor", ReportHelpers.ColorToRGBInt(BackColor));

			if (BackColor != Color.Transparent)
				ReportHelpers.WriteI4Attr(controlNode, "BackStyle", 1);

			if (LineColor != Color.Transparent)
				ReportHelpers.WriteI4Attr(controlNode, "LineColor", ReportHelpers.ColorToRGBInt(LineColor));

			if (LineStyle != LineStyle.Transparent)
				ReportHelpers.WriteI4Attr(controlNode, "LineStyle", (int)LineStyle);

			if (LineWeight != 1.0f)
				ReportHelpers.WriteSingleAttr(controlNode, "LineWeight", LineWeight);

			if (!string.IsNullOrEmpty(HyperLink))
				ReportHelpers.WriteStringAttr(controlNode, "HyperLink", HyperLink);

			if (SizeMode != SizeModes.Clip)
				ReportHelpers.WriteI4Attr(controlNode, "SizeMode", (int)SizeMode);

			if (PictureAlignment != PictureAlignment.Center)
				ReportHelpers.WriteI4Attr(controlNode, "PictureAlignment", (int)PictureAlignment);

			if (!string.IsNullOrEmpty(Description))
				ReportHelpers.WriteStringAttr(controlNode, "Description", Description);

			if (!string.IsNullOrEmpty(Title))
				ReportHelpers.WriteStringAttr(controlNode, "Title", Title);

			// The image is saved through the wrapper and hex-encoded as the element's inner text;
			// an empty picture leaves the text unset.
			if (_image.Value != null)
				using (MemoryStream ms = new MemoryStream())
				{
					_image.Save(ms);
					ms.Flush();
					ms.Position = 0;
					controlNode.InnerText = ReportHelpers.HexEncoder.Encode(ms, -1);
				}

			return true;
		}

		internal bool ReadXmlForTests(XmlNode controlNode)
		{
			return ReadXml(controlNode);
		}

		protected override bool ReadXml(XmlNode controlNode)
		{
			// On a base read failure the change is still raised and the control's own properties
			// are left untouched.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}

			int backStyle = 0;
			// With BackStyle present, 0 means transparent, and any other value uses BackColor if
			// given or white if not; the backStyle variable is reused to hold the color.
			if (XmlAttributeReader.ReadInt32(controlNode, "BackStyle", ref backStyle))
			{
				if (backStyle == 0)
					BackColor = Color.Transparent;
				else if (XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref backStyle))
					BackColor = ReportHelpers.RGBIntToColor(backStyle);
				else
					BackColor = Color.White;
			}
			else
			{
				// Without BackStyle, the background is transparent unless a BackColor attribute
				// exists.
				BackColor = Color.Transparent;
				int serializedColor = 0;
				if (XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref serializedColor))
					BackColor = ReportHelpers.RGBIntToColor(serializedColor);
			}

			LineColor = Color.Transparent;
			int lineColor = 0;
			if (XmlAttributeReader.ReadInt32(controlNode, "LineColor", ref lineColor))
				LineColor = ReportHelpers.RGBIntToColor(lineColor);

			LineStyle = LineStyle.Transparent;
			int lineStyle = 0;
			if (XmlAttributeReader.ReadInt32(controlNode, "LineStyle", ref lineStyle))
				LineStyle = (LineStyle)lineStyle;

			LineWeight = 1.0f;
			XmlAttributeReader.ReadSingle(controlNode, "LineWeight", ref _lineWeight);

			Description = string.Empty;
			XmlAttributeReader.ReadString(controlNode, "Description", ref _description);

			Title = string.Empty;
			XmlAttributeReader.ReadString(controlNode, "Title", ref _title);

			HyperLink = null;
			XmlAttributeReader.ReadString(controlNode, "HyperLink", ref _hyperLink);

			SizeMode = SizeModes.Clip;
			int sizeMode = 0;
			if (XmlAttributeReader.ReadInt32(controlNode, "SizeMode", ref sizeMode))
				SizeMode = (SizeModes)sizeMode;

			PictureAlignment = PictureAlignment.Center;
			int pictureAlignment = 0;
			if (XmlAttributeReader.ReadInt32(controlNode, "PictureAlignment", ref pictureAlignment))
				PictureAlignment = (PictureAlignment)pictureAlignment;

			string imgText = controlNode.InnerText;

			Image createdImage = null;

			// Texts shorter than eight characters, and texts that decode to nothing, leave the
			// picture empty.
			if (imgText != null)
				if (imgText.Length >= 8)
				{
					var stream = ReportHelpers.HexEncoder.ConvertToStream(imgText, 8);
					BinaryReader reader = new BinaryReader(stream);
					if (stream.Length > 0)
					{
						// The image kind is the digit at index 1 of the text; for text starting
						// "03" it is 3.
						var value = (imgText[1] - '0');
						switch (value)
						{
							// 0 means that there is no image, this is a valid option.
							case 1:
								// a serialized IPicture COM object.
								byte[] data = reader.ReadBytes((int)(stream.Length - stream.Position));
								data = OleImageHelper.TryParseImageFromIPictureStream(data);
								if (data != null)
								{
									createdImage = new Image(new MemoryStream(data), ImageConverterService, true);
								}

								break;
							// After one 32-bit value is read and discarded, the remaining bytes
							// get a generated header in front, sized from the control size times
							// 576, the same figure the header stores as units per inch.
							case 2:
								var skip = reader.ReadInt32(); // skip
								var memoryStream = new MemoryStream();
								var length = (int)(stream.Length - stream.Position);
								var buf = new byte[length];
								stream.Read(buf, 0, length);
								WriteAldusWMFHeader(memoryStream, (int)(m_size.Width * 576d), (int)(m_size.Height * 576d));
								memoryStream.Write(buf, 0, length);
								memoryStream.Seek(0, SeekOrigin.Begin);
								createdImage = new Image(memoryStream, ImageConverterService, true);
								break;
							case 3:
								// just a raw data from .NET Image.Save(stream) method.
								createdImage = GrapeCity.ActiveReports.Controls.Image.FromStream(stream, ImageConverterService);
								break;
							default:
								// Kind 0 is a valid empty picture; other unknown kinds are tried
								// as a loaded image only when the text has the prefix checked
								// here, and any failure is swallowed.
								if (value == 0) break;
								if (imgText.StartsWith("0D0D0004"))
								{
									// if it looks like bitmap then it probably is bitmap.
									try
									{
										createdImage = GrapeCity.ActiveReports.Controls.Image.LoadFrom(stream, false, ImageConverterService);
									}
									catch
									{
									}
								}

								break;
						}
					}
				}

			// Whatever the branch, an unrecognized or failed image leaves an empty wrapper, never
			// null.
			_image = createdImage ?? new Image();
			RaiseOnComponentChanged();
			return true;
		}

		/// <summary>
		/// Bit flags marking which optional values follow in the QuickSave record; bits 2 and 3 are
		/// not used.
		/// </summary>
		private enum QuickSaveFlags : uint
		{
			BackColor = 1 << 0,
			Hyperlink = 1 << 1,
			LineColor = 1 << 4,
			LineStyle = 1 << 5,
			LineWeight = 1 << 6,
			PictAlign = 1 << 7,
			SizeMode = 1 << 8
		}

		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);

			// Each property with a non-default value sets its bit, and only flagged values are
			// written after the flag word, in the same order QuickLoad reads them.
			var flag = 0u;

			if (BackColor != Color.Transparent)
				flag |= (uint)QuickSaveFlags.BackColor;
			if (!string.IsNullOrEmpty(_hyperLink))
				flag |= (uint)QuickSaveFlags.Hyperlink;
			if (LineColor != Color.Transparent)
				flag |= (uint)QuickSaveFlags.LineColor;
			if (LineStyle != LineStyle.Transparent)
				flag |= (uint)QuickSaveFlags.LineStyle;
			if (LineWeight != 0)
				flag |= (uint)QuickSaveFlags.LineWeight;
			if (PictureAlignment != PictureAlignment.Center)
				flag |= (uint)QuickSaveFlags.PictAlign;
			if (SizeMode != SizeModes.Clip)
				flag |= (uint)QuickSaveFlags.SizeMode;

			binWriter.Write(flag);

			if ((flag & (uint)QuickSaveFlags.BackColor) != 0)
				binWriter.Write(BackColor.ToArgb());

			if ((flag & (uint)QuickSaveFlags.Hyperlink) != 0)
				binWriter.Write(HyperLink);

			if ((flag & (uint)QuickSaveFlags.LineColor) != 0)
				binWriter.Write(LineColor.ToArgb());

			if ((flag & (uint)QuickSaveFlags.LineStyle) != 0)
				binWriter.Write((int)LineStyle);

			if ((flag & (uint)QuickSaveFlags.LineWeight) != 0)
				binWriter.Write(LineWeight);

			if ((flag & (uint)QuickSaveFlags.PictAlign) != 0)
				binWriter.Write((int)PictureAlignment);

			if ((flag & (uint)QuickSaveFlags.SizeMode) != 0)
				binWriter.Write((int)SizeMode);

			// The identity is written last; the image is stored in the map when this identity has
			// no entry yet or differs from the one last loaded, so an unchanged reloaded identity
			// keeps its stored image.
			binWriter.Write(_currentIdentity);
			if (!_imagesMap.ContainsKey(_currentIdentity) || _currentIdentity != _previousIdentity)
				_imagesMap[_currentIdentity] = _image;
		}

		internal void SaveWithMagic(Stream stream)
		{
			_image.Save(stream);
		}

		internal void LoadWithMagic(Stream stream)
		{
			_image = GrapeCity.ActiveReports.Controls.Image.LoadFrom(stream, true, ImageConverterService);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Can be dropped in future versions.")]
		public static Stream LoadFrom(string path)
		{
			// Prefers the GDI converter on Windows, with any creation error swallowed; otherwise,
			// or on failure, it uses a converter backed by the global fonts.
			GrapeCity.ActiveReports.Core.Document.IImageConverterService converter = null;
			if (ReportHelpers.IsWindows)
			{
				try
				{
					converter = WinCoreTools.GetGdiImageConvertServiceFactory()?.Create();
				}
				catch
				{
				}
			}

			if (converter == null)
			{
				converter = new GrapeCity.ActiveReports.Core.Document.Drawing.Gc.GcImageConverterService(
					new GrapeCity.ActiveReports.FontResolver.CustomDocumentFontsFactory(
						() => GlobalFonts.Fonts));
			}

			Image img;
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// Without a recognized extension the format is detected from the stream; with one,
				// the whole file is read into memory and tagged with that format.
				var format = GetImageFormat(path);
				if (format == SupportedImageFormat.NotSet)
				{
					img = GrapeCity.ActiveReports.Controls.Image.FromStream(fs, converter);
				}
				else
				{
					var bytes = new byte[fs.Length];
					new BinaryReader(fs).Read(bytes, 0, bytes.Length);
					img = new Image(new MemoryStream(bytes), format, converter, true);
				}
			}

			// The result has the same layout the ImageData getter returns for a decoded image.
			var result = new MemoryStream();
			img.Save(new BinaryWriter(result), false);
			result.Position = 0;
			return result;
		}

		private static SupportedImageFormat GetImageFormat(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return SupportedImageFormat.NotSet;

			string ext = Path.GetExtension(fileName);
			if (string.IsNullOrEmpty(ext))
				return SupportedImageFormat.NotSet;

			// The extension is matched case-insensitively; extensions not listed here, such as
			// .bmp or .tiff, return NotSet and fall back to detection.
			switch (ext.ToLowerInvariant())
			{
				case ".png":
					return SupportedImageFormat.Png;
				case ".jpg":
				case ".jpeg":
					return SupportedImageFormat.Jpg;
				case ".wmf":
					return SupportedImageFormat.Wmf;
				case ".emf":
					return SupportedImageFormat.Emf;
				case ".svg":
					return SupportedImageFormat.Svg;
				case ".gif":
					return SupportedImageFormat.Gif;
			}
			return SupportedImageFormat.NotSet;
		}

		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);

			// Each property is reset to its default first, so a cleared flag bit restores the
			// default instead of keeping the old value.
			var flags = binReader.ReadUInt32();
			BackColor = Color.Transparent;
			if ((flags & (uint)QuickSaveFlags.BackColor) != 0)
				BackColor = ReadColor(binReader);

			HyperLink = string.Empty;
			if ((flags & (uint)QuickSaveFlags.Hyperlink) != 0)
				HyperLink = binReader.ReadString();

			LineColor = Color.Transparent;
			if ((flags & (uint)QuickSaveFlags.LineColor) != 0)
				_lineColor = ReadColor(binReader);

			LineStyle = LineStyle.Transparent;
			if ((flags & (uint)QuickSaveFlags.LineStyle) != 0)
				LineStyle = (LineStyle)binReader.ReadInt32();

			LineWeight = 0;
			if ((flags & (uint)QuickSaveFlags.LineWeight) != 0)
				LineWeight = binReader.ReadSingle();

			PictureAlignment = PictureAlignment.Center;
			if ((flags & (uint)QuickSaveFlags.PictAlign) != 0)
				PictureAlignment = (PictureAlignment)binReader.ReadInt32();

			SizeMode = SizeModes.Clip;
			if ((flags & (uint)QuickSaveFlags.SizeMode) != 0)
				SizeMode = (SizeModes)binReader.ReadInt32();

			// Remembers the prior identity, then restores the image stored for the loaded
			// identity; an identity with no map entry keeps the current image.
			_previousIdentity = _currentIdentity;
			_currentIdentity = binReader.ReadInt32();
			if (_imagesMap.TryGetValue(_currentIdentity, out var value))
				_image = value;
		}

		private void DrawBorder(DrawCanvas canvas, RectangleF bounds)
		{
			// No border is drawn when the weight is zero or less, the style is Transparent, or the
			// color is Transparent or Empty.
			if (LineWeight <= 0)
				return;

			if (LineStyle == LineStyle.Transparent || LineColor == Color.Transparent || LineColor == Color.Empty)
				return;

			float pw = LineWeight / 144 / 2; // convert to inches and divide by 2

			canvas.ForeColor = _lineColor;
			canvas.BackColor = Color.Transparent;

			// Double style draws two solid rectangles, each with a pen one third of the weight:
			// the first inset by a third of the half-width, the second by a further four thirds.
			if (LineStyle == LineStyle.Double)
			{
				canvas.PenWidth = (short)(_lineWeight / 3); // 1/3 of weight
				canvas.PenStyle = GrapeCity.ActiveReports.Document.Section.PenStyles.Solid; 
				bounds.Inflate(-pw / 3, -pw / 3);
				canvas.DrawRect(bounds);
				bounds.Inflate(-pw / 3 * 4, -pw / 3 * 4); // 2/3 of weight
			}
			else
			{
				canvas.PenWidth = (short)_lineWeight;
				bounds.Inflate(-pw, -pw);
				// Other styles are cast straight to pen styles, which relies on the two enums
				// sharing values.
				canvas.PenStyle = (GrapeCity.ActiveReports.Document.Section.PenStyles)LineStyle;
			}

			canvas.DrawRect(bounds);
		}

		private void DrawImage(DrawCanvas canvas, RectangleF bounds, float boundsTop, float boundsBottom)
		{
			// Nothing is drawn without an image or with a zero or negative width or height.
			if (_image.Value == null || bounds.Height <= 0 || bounds.Width <= 0)
				return;

			// Locks the shared image value while it is measured and drawn.
			lock (_image.Value)
			{
				float spw = 0f;
				if (LineStyle != LineStyle.Transparent && LineColor != Color.Transparent && LineColor != Color.Empty &&
				    LineWeight > 0f)
				{
					// A visible border shrinks the image area by the full converted weight on each
					// side, twice the half-width used for the border inset, so the image sits
					// inside the border.
					spw = _lineWeight / 144f;
					bounds.Inflate(-spw, -spw);
				}

				RectangleF clip = bounds;
				clip.Offset(0, boundsTop);
				// Clip height spans boundsTop to boundsBottom less the border inset at both ends;
				// for boundsTop 0.5, boundsBottom 2 and no border it is 1.5.
				clip.Height = boundsBottom - spw - (boundsTop + spw);

				bool clipped = false;
				// A clip is needed when only part of the control's height is visible on this page.
				if (boundsTop > 0 || boundsBottom < Size.Height)
				{
					canvas.SaveClip();
					canvas.IntersectClip(clip);
					clipped = true;
				}

				bool isSvg = _image.RawFormat.Guid.Equals(ImageFormat.Svg.Guid);

				RectangleF imageRect = bounds;

				switch (SizeMode)
				{
					// Clip mode draws raster images at natural size by alignment and always clips
					// to the visible area; SVG keeps the full bounds because its sizing is applied
					// inside the SVG text.
					case SizeModes.Clip:
						if (!isSvg)
							imageRect = GetClipBounds(bounds, GetImageSizeForRuntimeDraw());
						if (!clipped)
						{
							canvas.SaveClip();
							canvas.IntersectClip(clip.X, clip.Y, clip.Width, clip.Height);
							clipped = true; // restore later
						}

						break;
					// Zoom keeps the aspect ratio; Stretch and any other mode use the full bounds.
					case SizeModes.Zoom:
						imageRect = GetZoomBounds(bounds, GetImageSizeForRuntimeDraw());
						break;
				}
				// Clipped SVG always gets the full inner bounds, overriding any rectangle computed
				// above.
				if(clipped && isSvg)
					imageRect = bounds;
				DrawImage(canvas, imageRect, clipped);
				if (clipped)
					canvas.RestoreClip();
			}
		}

		void DrawImage(DrawCanvas canvas, RectangleF bounds, bool clipped)
		{
			// Raster images go straight to the canvas with hyperlink, title and description; SVG
			// is handed over as its raw data.
			if (!_image.RawFormat.Guid.Equals(ImageFormat.Svg.Guid))
			{
					canvas.DrawImage(_image.Value, bounds.X, bounds.Y, bounds.Width, bounds.Height, _hyperLink, _title, _description);
					return;
			}
			var svgStream = new MemoryStream(_image.Value.Data);
			DrawSvg(canvas,bounds,svgStream,clipped);
		}

		void DrawSvg(DrawCanvas canvas, RectangleF bounds, MemoryStream svg, bool clipped)
		{
			svg.Position = 0;
			// Stretch asks the SVG sizing helper to fill all of the bounds.
			bool useFullSpace = SizeMode == SizeModes.Stretch;
			// In this compatibility mode the sized SVG is rasterized to PNG at the bounds size and
			// drawn as a bitmap; otherwise the sized SVG text is drawn as vector content.
			if (CompatibilityMode == ActiveReports.CompatibilityModes.ActiveReports17)
			{
				var image = Document.Drawing.Image.FromStream(SvgImageHelper.ConvertToPng(SvgImageHelper.ApplyImageSizingToSvg(svg, bounds, PictureAlignment, clipped, useFullSpace), bounds.Size));
				canvas.DrawImage(image, bounds.X, bounds.Y, bounds.Width, bounds.Height, _hyperLink, _title, _description);
				return;
			}
			var svgStreamStyle = SvgImageHelper.ApplyImageSizingToSvg(svg, bounds, PictureAlignment, clipped, useFullSpace);
			canvas.DrawSvg(bounds.X, bounds.Y, bounds.Width, bounds.Height, new StreamReader(svgStreamStyle).ReadToEnd());
		}

		private SizeF GetImageSizeForRuntimeDraw()
		{
			bool isWmf = _image.SupportedImageType == SupportedImageFormat.Wmf;
			// Pixel size is divided by resolution; a 300-pixel width at 150 dpi gives 2. WMF
			// images use the device DPI instead of their own resolution.
			return new SizeF(_image.Width / (isWmf ? DeviceInfo.DpiX : _image.HorizontalResolution),
				_image.Height / (isWmf ? DeviceInfo.DpiY : _image.VerticalResolution));
		}

		/// <summary>
		/// Places the natural-size image by alignment; with 4x2 bounds at the origin and a 2x1
		/// image, Center gives (1, 0.5, 2, 1). Alignments not listed fall to the top-left corner.
		/// </summary>
		private RectangleF GetClipBounds(RectangleF editorBounds, SizeF imageBounds)
		{
			// calculate bounds with PictureAlignment
			switch (PictureAlignment)
			{
				case PictureAlignment.TopRight:
					return new RectangleF(editorBounds.Right - imageBounds.Width, editorBounds.Top,
						imageBounds.Width, imageBounds.Height);
				case PictureAlignment.Center:
					return new RectangleF(editorBounds.Left + (editorBounds.Width - imageBounds.Width) / 2,
						editorBounds.Top + (editorBounds.Height - imageBounds.Height) / 2,
						imageBounds.Width, imageBounds.Height);
				case PictureAlignment.BottomLeft:
					return new RectangleF(editorBounds.Left, editorBounds.Bottom - imageBounds.Height,
						imageBounds.Width, imageBounds.Height);
				case PictureAlignment.BottomRight:
					return new RectangleF(editorBounds.Right - imageBounds.Width,
						editorBounds.Bottom - imageBounds.Height, imageBounds.Width, imageBounds.Height);
				default:
					return new RectangleF(editorBounds.Left, editorBounds.Top, imageBounds.Width, imageBounds.Height);
			}
		}

		private RectangleF GetZoomBounds(RectangleF editorBounds, SizeF imageBounds)
		{
			RectangleF bounds = editorBounds;
			// Compares scale factors to find the limiting side; for 4x2 bounds and a 1x1 image, 4
			// > 2, so width becomes 2 and Center shifts X by 1, giving (1, 0, 2, 2).
			if (editorBounds.Width / imageBounds.Width > editorBounds.Height / imageBounds.Height)
			{
				var width = editorBounds.Height / imageBounds.Height * imageBounds.Width;
				bounds.Width = width;
				switch (PictureAlignment)
				{
					case PictureAlignment.Center:
						bounds.X += (editorBounds.Width - width) / 2;
						break;
					case PictureAlignment.TopRight:
					case PictureAlignment.BottomRight:
						bounds.X += editorBounds.Width - width;
						break;
				}
			}
			else
			{
				// Width is the limiting side here, so height is scaled and moved down for Center
				// or Bottom alignments.
				float height = editorBounds.Width / imageBounds.Width * imageBounds.Height;
				bounds.Height = height;
				switch (_pictureAlignment)
				{
					case PictureAlignment.Center:
						bounds.Y += (editorBounds.Height - height) / 2;
						break;
					case PictureAlignment.BottomLeft:
					case PictureAlignment.BottomRight:
						bounds.Y += editorBounds.Height - height;
						break;
				}
			}

			return bounds;
		}

		void IRenderable.SetDefaultBoundValue(object objBoundValue)
		{
			// Resets first so a bound value that fails to load leaves an empty picture.
			ResetImage();

			// Arrays are cast to byte arrays and tried as an image first, then parsed as a
			// serialized picture object; if both attempts throw, the reset image stays.
			if (objBoundValue is Array)
			{
				try
				{
					_image = new Image(new MemoryStream((byte[])objBoundValue), ImageConverterService, true);
				}
				catch (Exception)
				{
					try
					{
						var decodedStream = OleImageHelper.TryParseImageFromIPictureStream((byte[])objBoundValue);
						// decoding failed
						_image = decodedStream == null ? new Image() : new Image(new MemoryStream(decodedStream), ImageConverterService, true);
					}
					catch (Exception)
					{
					}
				}
			}
			else if (objBoundValue is Document.Drawing.Image)
			{
				_image = new Image(objBoundValue as Document.Drawing.Image, ImageConverterService ,true);
			}
			else if (objBoundValue is System.Drawing.Image)
			{
				_image = new Image(objBoundValue as System.Drawing.Image, ImageConverterService, true);
			}
			else if (objBoundValue is string si1)
			{
				// Strings are looked up as an image resource through the report's locator; if that
				// yields nothing, the text is tried as base64. Errors on both paths are swallowed.
				var locator = ((SectionReport)m_theReport).ResourceLocator;
				if (locator != null)
				{
					try
					{
						var resource = locator.GetResource(new ResourceInfo(si1, ResourceType.Image));
						if (resource.Value != null)
						{
							var stream = new MemoryStream();
							resource.Value.CopyTo(stream);
							stream.Position = 0;
							_image = new Image(stream, ImageConverterService, true);
						}
					}
					catch (Exception)
					{
					}
				}

				if (_image.Value == null)
				{
					try
					{
						var stream = new MemoryStream(Convert.FromBase64String(si1));
						_image = new Image(stream, ImageConverterService, true);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		void System.ComponentModel.ISupportInitialize.BeginInit()
		{
			_initialized = true;
		}

		void System.ComponentModel.ISupportInitialize.EndInit()
		{
			if (_initialized)
			{
				_initialized = false;
			}
		}

		/// <summary>
		/// Disposes the image data.
		/// </summary>
		/// <param name="bDisposing">True if disposal is required.</param>
		protected override void Dispose(bool bDisposing)
		{
			// The map is cleared on every call, while the base disposal runs only once.
			_imagesMap.Clear();
			if (!_isdisposed)
			{
				base.Dispose( bDisposing );
			}
			_isdisposed = true;
		}

		/// <summary>
		/// Resets the image data.
		/// </summary>
		[DescriptionResource(nameof(Resources.Desc_Picture_ResetImage))]
		public void ResetImage()
		{
			_image = new Image();
		}

		/// <summary>
		/// Writes a fixed 20-byte header at the stream's current position, then a checksum, so 22
		/// bytes are written in total.
		/// </summary>
		internal static void WriteAldusWMFHeader(Stream stream, int width, int height)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			var pos = stream.Position;

			byte[] id = { 0xd7, 0xcd, 0xC6, 0x9a };
			stream.Write(id, 0, id.Length);
			writer.Write((short)0);  //hMetafile
			writer.Write((short)0);  //x0
			writer.Write((short)0);  //y0
			writer.Write((ushort)width);  //x1
			writer.Write((ushort)height);  //y1
			writer.Write((short)576);  //units per inch
			writer.Write((short)0);  //reserved
			writer.Write((short)0);

			// Seeks back to the header start and XORs its ten 16-bit words (the first read plus
			// nine more); the reads leave the position at the header's end, where the checksum is
			// appended.
			stream.Seek(pos, SeekOrigin.Begin);
			BinaryReader reader = new BinaryReader(stream);

			short checksum = reader.ReadInt16();
			for (int i = 0; i < 9; i++)
			{
				checksum ^= reader.ReadInt16();
			}
			writer.Write((ushort)checksum);
		}

        /// <summary>
        /// Two nulls are equal, one null is not, the same instance is equal, and otherwise the
        /// images are equal only when their hash arrays match element by element.
        /// </summary>
        internal bool ImageEquals(Image image1, Image image2)
		{
			if (image1 == null)
				return image2 == null;

			if (image2 == null)
				return false;

			if (ReferenceEquals(image1, image2))
				return true;

			if (image1.ImageHash.Length != image2.ImageHash.Length)
				return false;

			for (var i = 0; i < image1.ImageHash.Length; i++)
			{
				if (image1.ImageHash[i] != image2.ImageHash[i])
					return false;
			}

			return true;
		}
    }
}
