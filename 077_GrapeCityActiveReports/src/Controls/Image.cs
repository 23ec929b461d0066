/*
 * Holds a report image both as a decoded value and as raw bytes, along with its pixel size,
 * resolution, format and a hash of the bytes, and reads and writes it as a binary record. One
 * constructor takes a decoded image, which the converter service may re-encode into one of the
 * allowed formats. Another takes a byte stream, which is hashed as supplied and then passed
 * through the converter before measuring. SVG sizes come from measuring the document at 96 DPI,
 * and a zero resolution falls back to 96. Save writes an optional four-byte marker, a format byte,
 * an Int32 length and the bytes; Load reads the same layout and rebuilds the image through the
 * stream constructor.
 */
namespace GrapeCity.ActiveReports.Controls
{
	using System.IO;
	using System;
	using Rendering.Tools;
	using GrapeCity.ActiveReports;
	using Core.Document;
	using Document.Drawing;
	using Core.Conditions;
	using Internal;
	using ActiveReports.Document.Drawing.Imaging;

	[Serializable]
	internal sealed class Image
	{
		#region Constants & Statics

		private const string MimeWmf = "image/wmf";
		private const string MimeEmf = "image/emf";
		private const float DefaultResolution = 96f;

		/// <summary>
		/// Marker written before a record when Save is asked for it and checked by Load when magic
		/// is true; any differing byte makes Load throw.
		/// </summary>
		private static readonly byte[] _magic = new byte[] { 13, 13, 0, 4 };
		/// <summary>
		/// Target formats handed to the converter service; in the decoded-image constructor, a
		/// format outside this set (or Jpeg) triggers conversion.
		/// </summary>
		private static readonly ImageFormat[] _allowedFormats =
			new[] {ImageFormat.Png, ImageFormat.Jpeg, ImageFormat.Emf, ImageFormat.Wmf, ImageFormat.Svg, ImageFormat.Gif};
		/// <summary>
		/// Maps a raw format to the writer Save uses; Emf and Wmf share SaveMetafile, and any
		/// format missing from the map is written with the Png writer.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<ImageFormat, Action<Image, BinaryWriter>> _formatMap =
			new System.Collections.Generic.Dictionary<ImageFormat, Action<Image, BinaryWriter>>();
		/// <summary>
		/// Set only by the constructors that receive non-null input; WriteImageAs and SaveMetafile
		/// call it when there is no Stream to write.
		/// </summary>
		private readonly IImageConverterService _imageConverterService;

		#endregion

		#region Static Constructors

		static Image()
		{
			_formatMap.Add(ImageFormat.Emf, (a, b) => a.SaveMetafile(b));
			_formatMap.Add(ImageFormat.Wmf, (a, b) => a.SaveMetafile(b));
			_formatMap.Add(ImageFormat.Png, (a, b) => a.SavePng(b));
			_formatMap.Add(ImageFormat.Jpeg, (a, b) => a.SaveJpeg(b));
			_formatMap.Add(ImageFormat.Svg, (a, b) => a.SaveSvg(b));
			_formatMap.Add(ImageFormat.Gif, (a, b) => a.SaveGif(b));
		}

		#endregion

		#region Public Enums

		/// <summary>
		/// The byte value of each member is the format tag stored in a serialized record, so the
		/// numbers must stay fixed; Load rejects any tag above Gif, including NotSet.
		/// </summary>
		internal enum SupportedImageFormat : byte
		{
			Jpg = 0,
			Emf = 1,
			Png = 2,
			Wmf = 3,
			Svg = 4,
			Gif = 5,
			NotSet = 255
		}

		#endregion

		#region Private Types

		/// <summary>
		/// Result of TryGetImageInfo, with zero resolutions already replaced by 96.
		/// </summary>
		private struct ImageInfo2
		{
			public float HorizontalResolution;
			public float VerticalResolution;
			public int Height;
			public int Width;
		}

		#endregion

		#region Public Attributes

		/// <summary>
		/// Computed once by the constructors from the bytes of Stream; it stays null when a
		/// constructor returns early on null input.
		/// </summary>
		internal byte[] ImageHash { get; }

		/// <summary>
		/// Bytes written by the Save methods when present; in the stream constructor this is the
		/// caller's stream instance itself, not a copy.
		/// </summary>
		internal MemoryStream Stream { get; }

		public Document.Drawing.Image Value { get; }
		
		public int Width { get; private set; }
		
		public int Height { get; private set; }
		
		public float HorizontalResolution { get; private set; }
		
		public float VerticalResolution { get; private set; }

        /// <summary>
        /// Defaults to Png, so Save falls back to the Png writer when no image could be decoded.
        /// </summary>
        public Document.Drawing.Imaging.ImageFormat RawFormat { get; } = Document.Drawing.Imaging.ImageFormat.Png;

		/// <summary>
		/// Set from the decoded format; the constructor that takes a format overwrites it with the
		/// tag read from the record.
		/// </summary>
		public SupportedImageFormat SupportedImageType { get; } = SupportedImageFormat.NotSet;

		#endregion

		#region Public Constructors

		internal Image() {}

		/// <summary>
		/// Converts to the internal image type and then reuses the constructor below.
		/// </summary>
		internal Image(System.Drawing.Image image, IImageConverterService imageConverter, bool convert = true)
		:this(image.ToInternalImage(), imageConverter, convert: convert)
		{
		}

        internal Image(Document.Drawing.Image image, IImageConverterService imageConverter, bool convert = true)
		{			
			// A null image leaves every property at its default, so ToString reports (None).
			if (image == null)
				return;

			_imageConverterService = imageConverter;
			// Jpeg input and formats outside the allowed set are passed through the converter
			// here; other formats are kept as given.
			if (convert && (image.RawFormat.Guid == ImageFormat.Jpeg.Guid
			                || !Array.Exists(_allowedFormats, f => f.Guid == image.RawFormat.Guid)))
			{
                // The converter's output stream replaces the input and becomes the image that is
                // measured and stored.
                image = Document.Drawing.Image.FromStream(
					imageConverter.Convert(new MemoryStream(image.Data), _allowedFormats, true).MemoryStream);
			}

			Value = image;

			// For SVG the size comes from measuring the document; for other formats the decoded
			// dimensions are used and a zero resolution becomes 96.
			if (!SetImageSizeIfSvg(new MemoryStream(image.Data), image.RawFormat))
			{
				Height = Value.Height;
				Width = Value.Width;
				HorizontalResolution =
					Value.HorizontalResolution == 0 ? DefaultResolution : Value.HorizontalResolution;
				VerticalResolution = Value.VerticalResolution == 0 ? DefaultResolution : Value.VerticalResolution;
			}

			RawFormat = Value.RawFormat;
			// A fresh copy of the final image bytes, rewound so that hashing and saving start at
			// the beginning.
			Stream = new MemoryStream(Value.Data);
			Stream.Position = 0;
			ImageHash = CalculateImageHash(Stream);
			SupportedImageType = GetSupportedImageType(Value.RawFormat);
		}

		/// <summary>
		/// Returns false for non-SVG formats so the caller reads dimensions from the decoded image;
		/// for SVG, Convert.ToInt32 rounds half to even, so 120.5 becomes 120 and 121.5 becomes
		/// 122.
		/// </summary>
		private bool SetImageSizeIfSvg(MemoryStream stream, ImageFormat imageFormat)
		{
			if (imageFormat.Guid != ImageFormat.Svg.Guid)
				return false;

			var svgSize = GetSvgImageSize(stream);
			Height = System.Convert.ToInt32(svgSize.Height);
			Width = System.Convert.ToInt32(svgSize.Width);
			HorizontalResolution = DefaultResolution;
			VerticalResolution = DefaultResolution;

			return true;
		}

        private static System.Drawing.SizeF GetSvgImageSize(Stream stream)
        {
            using (var svgDocument = Documents.Svg.GcSvgDocument.FromStream(stream.MakeUndisposable()))
            {
                // Measures from the origin at 96 DPI, and only the size of the resulting rectangle
                // is used.
                var size = svgDocument.Measure(System.Drawing.PointF.Empty, DefaultResolution);
                return size.Size;
            }
        }

        /// <summary>
        /// The hash is taken from the input before conversion; if conversion or measuring fails,
        /// Value stays null, RawFormat stays Png and SupportedImageType stays NotSet, while Stream
        /// and ImageHash are still set.
        /// </summary>
        internal Image(MemoryStream stream, IImageConverterService imageConverter, bool convert = true)
		{
			if (stream == null)
				return;

			_imageConverterService = imageConverter;

			Stream = stream;
			ImageHash = CalculateImageHash(Stream);

			if (TryConvertImage(Stream, out var image, imageConverter, convert)
			    && TryGetImageInfo(image, out var info))
			{
				Value = image;
				Height = info.Height;
				Width = info.Width;
				HorizontalResolution = info.HorizontalResolution;
				VerticalResolution = info.VerticalResolution;
				RawFormat = Value.RawFormat;
				SupportedImageType = GetSupportedImageType(Value.RawFormat);
			}
		}

		/// <summary>
		/// The tag from the record overrides the inferred type; for example, a record tagged Wmf
		/// stays Wmf when SaveMetafile chooses its tag.
		/// </summary>
		internal Image(MemoryStream stream, SupportedImageFormat format, IImageConverterService imageConverter, bool convert = true)
		:this(stream, imageConverter, convert)
		{
			SupportedImageType = format;
		}

		#endregion

		#region Public Methods

		public override string ToString()
		{
			if (Value != null)
				return "(Image)";
			return Stream != null ? "(Stream)" : "(None)";
		}

		/// <summary>
		/// Copies the source into a new MemoryStream before construction, so the resulting image
		/// never holds the caller's stream.
		/// </summary>
		public static Image FromStream(Stream stream, IImageConverterService imageConverterService)
		{
			return new Image(new MemoryStream(ReadWholeStream(stream)), imageConverterService);
		}
        #endregion

        #region Internal Functions

        /// <summary>
        /// Always writes the marker; the BinaryWriter is not disposed, so the caller's stream stays
        /// open.
        /// </summary>
        internal void Save(Stream stream)
		{
			var writer = new BinaryWriter(stream);
			Save(writer, true);
		}

		/// <summary>
		/// Record layout: an optional marker, then the chosen writer emits one format byte, an
		/// Int32 length and the image bytes.
		/// </summary>
		internal void Save(BinaryWriter writer, bool magic)
		{
			if (magic)
				writer.Write(_magic);
			Action<Image, BinaryWriter> value;

			if (!_formatMap.TryGetValue(RawFormat, out value))
			{
				//ain't no else, interpret it as Png.
				value = _formatMap[Document.Drawing.Imaging.ImageFormat.Png];
			}

			value(this, writer);
		}

		internal static Image LoadFrom(Stream stream, bool magic, IImageConverterService imageConverter)
		{
			return Load(stream, magic, imageConverter);
		}

		internal static Image LoadFrom(BinaryReader binaryReader, IImageConverterService imageConverter)
		{
			return Load(binaryReader, imageConverter);
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Issues a single Read and returns the n-byte buffer whatever count that call reports.
		/// </summary>
		private static byte[] ReadFirstNBytesFromStream(Stream stream, int n)
		{
			var data = new byte[n];
			stream.Read(data, 0, n);
			return data;
		}

		private static byte[] ReadWholeStream(Stream stream)
		{
			return ReadFirstNBytesFromStream(stream, (int) stream.Length);
		}

		/// <summary>
		/// Writes the byte count as an Int32 followed by the whole buffer; ToArray copies from the
		/// start regardless of the stream's current position.
		/// </summary>
		private static void StoreWholeStream(MemoryStream stream, BinaryWriter writer)
		{
			writer.Write((int) stream.Length);
			writer.Write(stream.ToArray());
		}

		/// <summary>
		/// Re-encodes the decoded image into the given format; when the converter returns no
		/// stream, the original decoded bytes are stored instead.
		/// </summary>
		private void WriteImageAs(Document.Drawing.Image image, ImageFormat format, BinaryWriter target)
		{
			using (var stream = new MemoryStream(image.Data))
			{
                StoreWholeStream(_imageConverterService.Convert(stream, new[] { format }, false).MemoryStream ?? stream, target);
			}
		}

		private void SaveJpeg(BinaryWriter writer)
		{
			writer.Write((byte)SupportedImageFormat.Jpg);

			// An existing Stream is written unchanged; only when there is none is Value
			// re-encoded.
			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
			}
			else
			{
				WriteImageAs(Value, Document.Drawing.Imaging.ImageFormat.Jpeg, writer);
			}
		}

		private void SaveSvg(BinaryWriter writer)
		{
			writer.Write((byte)SupportedImageFormat.Svg);

			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
			}
		}

		private void SaveGif(BinaryWriter writer)
		{
			writer.Write((byte)SupportedImageFormat.Gif);

			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
			}
			else
			{
				WriteImageAs(Value, Document.Drawing.Imaging.ImageFormat.Gif, writer);
			}
		}

		private void SaveMetafile(BinaryWriter writer)
		{
			// The tag is Wmf when the stored type says so or the decoded format is WMF, and Emf
			// otherwise.
			var fmt = SupportedImageType == SupportedImageFormat.Wmf
			          || Value.RawFormat.Guid.Equals(Document.Drawing.Imaging.ImageFormat.Wmf.Guid)
				? SupportedImageFormat.Wmf
				: SupportedImageFormat.Emf;

			writer.Write((byte)fmt);

			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
			}
			else
			{
				// With no Stream, the decoded bytes are converted to Wmf or Emf according to
				// SupportedImageType, falling back to the original bytes when the converter
				// returns no stream.
				using (var stream = new MemoryStream(Value.Data))
				{
					StoreWholeStream(_imageConverterService.Convert(stream,
							new[]
							{
								SupportedImageType == SupportedImageFormat.Wmf
									? Document.Drawing.Imaging.ImageFormat.Wmf
									: Document.Drawing.Imaging.ImageFormat.Emf
							}, false)
						.MemoryStream ?? stream, writer);
				}
			}
		}

		private void SavePng(BinaryWriter writer)
		{
			writer.Write((byte)SupportedImageFormat.Png);

			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
			}
			else
			{
				WriteImageAs(Value, Document.Drawing.Imaging.ImageFormat.Png, writer);
			}
		}

        /// <summary>
        /// For SVG the image is built from the original stream, using the measured size at 96 DPI;
        /// otherwise it is built from the converter's output stream, and a null output means
        /// failure.
        /// </summary>
        private static bool TryConvertImage(MemoryStream stream, out Document.Drawing.Image image,
            IImageConverterService imageConverter, bool convert)
        {
            image = null;

            if (stream == null)
                return false;

            var data = imageConverter.Convert(stream, _allowedFormats, convert);

			if (data.ImageFormat != null && data.ImageFormat.Guid.Equals(ImageFormat.Svg.Guid))
            {
				var svgSize = GetSvgImageSize(stream);
                image = Document.Drawing.Image.FromStream(stream, data.ImageFormat, System.Convert.ToInt32(svgSize.Width), System.Convert.ToInt32(svgSize.Height), DefaultResolution, DefaultResolution);
            }
            else if (data.MemoryStream != null)
            {
                image = Document.Drawing.Image.FromStream(data.MemoryStream);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Zero resolutions become 96; for example, an image reporting 0 horizontal and 72 vertical
        /// yields 96 and 72.
        /// </summary>
        private static bool TryGetImageInfo(Document.Drawing.Image image, out ImageInfo2 info)
        {
            info = default;

            if (image == null)
                return false;

            info.Width = image.Width;
            info.Height = image.Height;
            info.VerticalResolution = image.VerticalResolution;
            info.HorizontalResolution = image.HorizontalResolution;

            if (info.HorizontalResolution == 0)
                info.HorizontalResolution = DefaultResolution;

            if (info.VerticalResolution == 0)
                info.VerticalResolution = DefaultResolution;

            return true;
        }

        /// <summary>
        /// Compares element by element; differing lengths fail immediately.
        /// </summary>
        private static bool IsArraysMatch(byte[] left, byte[] right)
		{
			if (right.Length != left.Length)
				return false;
			for (var i = 0; i < left.Length; i++)
			{
				if (right[i] != left[i])
					return false;
			}

			return true;
		}

		private static Image Load(Stream stream, bool magic, IImageConverterService imageConverter)
		{
			if (magic)
			{
				// Reads exactly as many bytes as the marker holds before comparing them.
				var tag = new byte[_magic.Length];
				stream.Read(tag, 0, _magic.Length);
				if (!IsArraysMatch(_magic, tag))
					throw new ApplicationException("Magic number is incorrect");
			}

			// Disposing the reader also closes the underlying stream, so the caller's stream
			// cannot be used after loading.
			using (var reader = new BinaryReader(stream))
			{
				return Load(reader, imageConverter);
			}
		}

		private static Image Load(BinaryReader binaryReader, IImageConverterService imageConverter)
		{
			// Tags above Gif are rejected; the next Int32 gives the byte count, and ReadBytes
			// returns fewer bytes if the data ends early.
			var type = (SupportedImageFormat) binaryReader.ReadByte();

			if (type > SupportedImageFormat.Gif)
				throw new InvalidDataException("Unknown type of image: " + type);

			var imageLength = binaryReader.ReadInt32();
			var stream = new MemoryStream(binaryReader.ReadBytes(imageLength));

			return new Image(stream, type, imageConverter);
		}

		/// <summary>
		/// Hashes from position zero and then restores the caller's position, so later reads or
		/// writes of Stream are unaffected; null yields an empty array.
		/// </summary>
		private static byte[] CalculateImageHash(Stream stream)
		{
			if (stream == null)
			{
				return new byte[0];
			}
			var initialPosition = stream.Position;
			stream.Position = 0;
			var fileHash = HashCalculator.ComputeSimpleHash(stream);
			stream.Position = initialPosition;
			return fileHash;
		}

		/// <summary>
		/// Checks Jpeg, Emf, Wmf, Svg and Gif in that order; any other format, Png included, maps
		/// to Png.
		/// </summary>
		private static SupportedImageFormat GetSupportedImageType(Document.Drawing.Imaging.ImageFormat imageFormat)
		{
			if (imageFormat.Guid == Document.Drawing.Imaging.ImageFormat.Jpeg.Guid)
				return SupportedImageFormat.Jpg;
			if (imageFormat.Guid == Document.Drawing.Imaging.ImageFormat.Emf.Guid)
				return SupportedImageFormat.Emf;
			if (imageFormat.Guid == Document.Drawing.Imaging.ImageFormat.Wmf.Guid)
				return SupportedImageFormat.Wmf;
			if (imageFormat.Guid == Document.Drawing.Imaging.ImageFormat.Svg.Guid)
				return SupportedImageFormat.Svg;
			return imageFormat.Guid == Document.Drawing.Imaging.ImageFormat.Gif.Guid
				? SupportedImageFormat.Gif
				: SupportedImageFormat.Png;
		}
		
		#endregion
	}

    /// <summary>
	/// Contains text formatting functions.
	/// </summary>
	/// <filterpriority>2</filterpriority>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class TextFormat
	{
		/// <summary>
		/// Formats text with specified named style to create output.
		/// </summary>
		/// <param name="expression">An expression to format.</param>
		/// <param name="style">Named text style with Srb[n] where n is number.</param>
		/// <param name="culture">Culture.</param>
		/// <param name="returnValue">The formatted string to be showed.</param>
		/// <param name="convertedExpression">The converted expression.</param>
		/// <param name="convertedStyle">The converted formatted style.</param>
		/// <returns>Return true if the text conversion by the text style is executed successfully.</returns>
		public static bool FormatNamed(object expression, string style, System.Globalization.CultureInfo culture, ref string returnValue, ref object convertedExpression, ref string convertedStyle)
		{
			return TextFormatter.FormatNamed(expression, style, culture, ref returnValue, ref convertedExpression, ref convertedStyle);
		}

		/// <summary>
		/// Formats the expression according to the specified <see cref="T:System.String" />/ instance that uses the invariant language and formatting conventions.
		/// </summary>
		/// <param name="expression">The expression to be formatted.</param>
		/// <param name="style">Format instruction with Srb[n] where n is a number of formatting instruction.</param>
		/// <param name="culture">An object that supplies culture-specific formatting information.</param>
		/// <param name="spaceDic">A dictionary that associates the position of the white space in the string obtained from this instance. The key is the character position, and the value is the length of white space in it.</param>
		/// <returns> A formatted string using the invariant language and formatting conventions.</returns>
		public static string Format(object expression, string style, System.Globalization.CultureInfo culture, out System.Collections.Generic.IDictionary<int, string> spaceDic)
		{
			return TextFormatter.Format(expression, style, culture, out spaceDic);
		}
	}
}
