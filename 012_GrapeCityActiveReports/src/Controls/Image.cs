/*
 * Wraps the bytes of a report image and keeps both a decoded image (Value) and the raw bytes
 * (Stream). The constructors take either a drawing image or a raw stream. Where the option allows,
 * they pass JPEG data through the converter service to apply EXIF orientation, and they re-encode
 * formats outside the allowed list as PNG. They then record size, resolution (a zero dpi becomes
 * 96), format and a hash of the stored bytes. Save writes a magic header, a one-byte format tag,
 * an Int32 length and the bytes, and Load reads that same layout back through the stream
 * constructor, so both sides must keep the tag values and field order in step. The EXIF helpers
 * read Stream and cache their results per instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Controls
{
	[Serializable]
	internal sealed class Image
	{
		/// <summary>
		/// Computed by CalculateImageHash over all of Stream; stays null when a constructor returns
		/// early on null input.
		/// </summary>
		internal byte[] ImageHash { get; }

		/// <summary>
		/// Bytes that Save writes verbatim when present; a copy of Value.Data in the drawing-image
		/// constructor, the caller's stream (or a PNG re-encoding) in the stream constructor.
		/// </summary>
		internal MemoryStream Stream { get; }

		/// <summary>
		/// Header written by Save(Stream) and compared by Load when checkMagic is set.
		/// </summary>
		private static readonly byte[] _magic = new byte[] { 0x0d, 0x0d, 0x00, 0x04 };
		/// <summary>
		/// Standard 8-byte PNG file signature, used to tell whether the incoming bytes already are
		/// PNG.
		/// </summary>
		private static readonly byte[] _pngSignature = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };
		private const string MimeWmf = "image/wmf";
		private const string MimeEmf = "image/emf";
		/// <summary>
		/// Substituted when an image reports 0 dpi and used as the resolution for SVG measurement.
		/// </summary>
		private const float DefaultResolution = 96.0f;

		/// <summary>
		/// Byte values are the type tag in the serialized layout; Load casts the stored byte back
		/// and throws for any value not listed here, NotSet included, so renumbering breaks reading
		/// stored data.
		/// </summary>
		internal enum SupportedImageFormat : byte
		{
			Jpg,
			Emf,
			Png,
			Wmf,
			Svg,
			Gif,
			NotSet = 255,
		}

		public GrapeCity.ActiveReports.Document.Drawing.Image Value { get; }

		public int Width { get; private set; }

		public int Height { get; private set; }

		public float HorizontalResolution { get; private set; }

		public float VerticalResolution { get; private set; }

		/// <summary>
		/// Stays PNG when no image was loaded, so Save then uses the PNG writer.
		/// </summary>
		public GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat RawFormat { get; } = ImageFormat.Png;

		/// <summary>
		/// Formats kept as they are; EnsureCompressedFormat turns anything else into PNG, and the
		/// list is also the target set given to the converter.
		/// </summary>
		private static readonly GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat[] _allowedFormats = new ImageFormat[]
		{
			ImageFormat.Png, ImageFormat.Jpeg, ImageFormat.Emf, ImageFormat.Wmf, ImageFormat.Svg, ImageFormat.Gif
		};

		/// <summary>
		/// Picks the writer for RawFormat; Save falls back to the PNG entry when RawFormat is not a
		/// key.
		/// </summary>
		private static readonly Dictionary<ImageFormat, Action<Image, BinaryWriter>> _formatMap = new Dictionary<ImageFormat, Action<Image, BinaryWriter>>
		{
			{ ImageFormat.Emf, (i, w) => i.SaveMetafile(w) },
			{ ImageFormat.Wmf, (i, w) => i.SaveMetafile(w) },
			{ ImageFormat.Png, (i, w) => i.SavePng(w) },
			{ ImageFormat.Jpeg, (i, w) => i.SaveJpeg(w) },
			{ ImageFormat.Svg, (i, w) => i.SaveSvg(w) },
			{ ImageFormat.Gif, (i, w) => i.SaveGif(w) }
		};

		/// <summary>
		/// Used for EXIF orientation and for re-encoding in the Save paths.
		/// </summary>
		private readonly IImageConverterService _imageConverterService;

		/// <summary>
		/// Lazy cache for GetImageWithoutExif.
		/// </summary>
		private GrapeCity.ActiveReports.Document.Drawing.Image _imageWithoutExif;

		/// <summary>
		/// Lazy cache for GetImageWithExifApplied.
		/// </summary>
		private GrapeCity.ActiveReports.Document.Drawing.Image _imageWithExifApplied;

		/// <summary>
		/// Null until HasExifSidewaysRotation first computes it for a JPEG.
		/// </summary>
		private bool? _hasExifSidewaysRotation;

		/// <summary>
		/// NotSet until a constructor derives it from RawFormat or Load passes the tag read from
		/// the data.
		/// </summary>
		public SupportedImageFormat SupportedImageType { get; } = SupportedImageFormat.NotSet;

		/// <summary>
		/// Empty instance: Value and Stream are null, so ToString gives "(None)".
		/// </summary>
		internal Image()
		{
		}

		internal Image(System.Drawing.Image image,
			IImageConverterService imageConverterService,
			SectionReportModel.ApplyExifOrientation applyExifOrientation) : this(image.ToInternalImage(), imageConverterService, applyExifOrientation)
		{
		}

		internal Image(GrapeCity.ActiveReports.Document.Drawing.Image image,
			IImageConverterService imageConverterService,
			SectionReportModel.ApplyExifOrientation applyExifOrientation)
		{
			// A null image leaves every property at its default, Stream and ImageHash included.
			if (image == null)
				return;
			_imageConverterService = imageConverterService;
			// Only JPEG is reloaded through the converter, with orientation applied, when the
			// option is anything other than False.
			if (SectionReportModel.ApplyExifOrientation.False != applyExifOrientation
				&& image.RawFormat.Guid == ImageFormat.Jpeg.Guid)
			{
				image = GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(
					imageConverterService.Convert(new MemoryStream(image.Data),
						_allowedFormats,
						true).MemoryStream);
			}
			// Re-encode before sizes are read so they describe the image that is actually kept.
			image = EnsureCompressedFormat(image);
			Value = image;
			// SVG gets its size from measurement; other formats take the decoded size, with 0 dpi
			// replaced by 96.
			if (!SetImageSizeIfSvg(new MemoryStream(image.Data), image.RawFormat))
			{
				Height = Value.Height;
				Width = Value.Width;
				HorizontalResolution = Value.HorizontalResolution == 0.0f ? DefaultResolution : Value.HorizontalResolution;
				VerticalResolution = Value.VerticalResolution == 0.0f ? DefaultResolution : Value.VerticalResolution;
			}			
			RawFormat = Value.RawFormat;
			// A fresh copy of the final bytes, so Save writes exactly what Value holds.
			Stream = new MemoryStream(Value.Data);
			Stream.Position = 0;
			ImageHash = CalculateImageHash(Stream);
			SupportedImageType = GetSupportedImageType(Value.RawFormat);
		}
		
		/// <summary>
		/// Returns false for non-SVG so the caller reads sizes from the image. For SVG it rounds
		/// the measured size to int and fixes both resolutions at 96; for example, 99.6 x 40.2
		/// becomes 100 x 40.
		/// </summary>
		private bool SetImageSizeIfSvg(MemoryStream stream, ImageFormat format)
		{
			if (format.Guid != ImageFormat.Svg.Guid)
				return false;
			
			var imageSize = GetSvgImageSize(stream);
			Height = Convert.ToInt32(imageSize.Height);
			Width = Convert.ToInt32(imageSize.Width);
			HorizontalResolution = DefaultResolution;
			VerticalResolution = DefaultResolution;
			return true;
		}
		
		/// <summary>
		/// Loads the SVG and measures its bounds from the origin at DefaultResolution; only the
		/// size of those bounds is returned.
		/// </summary>
		private static System.Drawing.SizeF GetSvgImageSize(Stream stream)
		{
			using var image = GcSvgDocument.FromStream(stream.MakeUndisposable());
			var boundRect = image.Measure(System.Drawing.PointF.Empty, DefaultResolution);
			return boundRect.Size;
		}

		internal Image(MemoryStream stream, IImageConverterService imageConverterService,
			SectionReportModel.ApplyExifOrientation applyExifOrientation)
		{
			if (stream == null)
				return;
			_imageConverterService = imageConverterService;
			// Rejects oversized input before any conversion work is done.
			ThrowIfExceedsMaxDimension(stream);
			Stream = stream;
			GrapeCity.ActiveReports.Document.Drawing.Image image;
			ImageInfo2 info;
			// Both steps must succeed; otherwise Value stays null and sizes stay zero, but the raw
			// stream is still kept and hashed.
			if (TryConvertImage(Stream, out image, imageConverterService, applyExifOrientation)
				&& TryGetImageInfo(image, out info))
			{
				image = EnsureCompressedFormat(image);
				// If the result is PNG but the original bytes lack the PNG signature, Stream is
				// replaced so Save never writes non-PNG bytes under the PNG tag.
				if (image.RawFormat.Guid.Equals(ImageFormat.Png.Guid)
					&& !HasPngSignature(Stream))
				{
					Stream = new MemoryStream(image.Data);
				}
				// Read again because EnsureCompressedFormat may have returned a different image.
				TryGetImageInfo(image, out info);
				Value = image;
				Height = info.Height;
				Width = info.Width;
				HorizontalResolution = info.HorizontalResolution;
				VerticalResolution = info.VerticalResolution;
				RawFormat = Value.RawFormat;
				SupportedImageType = GetSupportedImageType(Value.RawFormat);
			}
			// Hash covers whichever bytes ended up in Stream.
			ImageHash = CalculateImageHash(Stream);
		}

		internal Image(MemoryStream stream, SupportedImageFormat format,
			IImageConverterService imageConverterService,
			SectionReportModel.ApplyExifOrientation applyExifOrientation) : this(stream, imageConverterService, applyExifOrientation)
		{
			// The tag read from stored data overrides the derived type; SaveMetafile relies on it
			// to choose WMF over EMF.
			SupportedImageType = format;
		}

		public override string ToString()
		{
			if (Value != null)
				return "(Image)";
			return Stream != null ? "(Stream)" : "(None)";
		}
		
		/// <summary>
		/// Copies the source into a private MemoryStream, reading from its current position up to
		/// Length bytes.
		/// </summary>
		public static Image FromStream(Stream stream, IImageConverterService imageConverterService,
			SectionReportModel.ApplyExifOrientation applyExifOrientation)
		{
			return new Image(new MemoryStream(ReadWholeStream(stream)), imageConverterService, applyExifOrientation);
		}

		internal void Save(Stream stream)
		{
			// The writer is not disposed, so the target stream stays open for the caller.
			BinaryWriter writer = new BinaryWriter(stream);
			Save(writer, true);
		}

		internal void Save(BinaryWriter writer, bool writeMagic)
		{
			if (writeMagic)
				writer.Write(_magic);
			// Any format without a writer is saved through the PNG path.
			if (!_formatMap.TryGetValue(RawFormat, out var action))
				action = _formatMap[ImageFormat.Png];
			action(this, writer);
		}

		internal static Image LoadFrom(Stream stream, bool bCheckMagic,
			IImageConverterService imageConverterService,
			SectionReportModel.ApplyExifOrientation applyExifOrientation)
		{
			return Load(stream, bCheckMagic, imageConverterService, applyExifOrientation);
		}

		internal static Image LoadFrom(BinaryReader reader, IImageConverterService imageConverterService,
			SectionReportModel.ApplyExifOrientation applyExifOrientation)
		{
			return Load(reader, imageConverterService, applyExifOrientation);
		}

		/// <summary>
		/// Loops because Read may return fewer bytes than asked. On early end of stream the array
		/// is shrunk; for example, asking for 8 bytes of a 5-byte stream returns 5.
		/// </summary>
		private static byte[] ReadFirstNBytesFromStream(Stream stream, int bytesToRead)
		{
			byte[] data = new byte[bytesToRead];
			int total = 0;
			while (total < bytesToRead)
			{
				int read = stream.Read(data, total, bytesToRead - total);
				if (read <= 0)
					break;
				total += read;
			}
			if (total < bytesToRead)
				Array.Resize(ref data, total);
			return data;
		}

		private static byte[] ReadWholeStream(Stream stream)
		{
			return ReadFirstNBytesFromStream(stream, (int)stream.Length);
		}

		private static void StoreWholeStream(MemoryStream streamToStore, BinaryWriter writer)
		{
			// Int32 length prefix that Load(BinaryReader) reads back; ToArray returns the whole
			// buffer regardless of Position.
			writer.Write((int)streamToStore.Length);
			writer.Write(streamToStore.ToArray());
		}

		/// <summary>
		/// Converts to a single target format without EXIF handling; if the converter yields no
		/// stream, the original bytes are stored under the tag already written.
		/// </summary>
		private void WriteImageAs(GrapeCity.ActiveReports.Document.Drawing.Image image, ImageFormat format, BinaryWriter writer)
		{
			using MemoryStream sourceStream = new MemoryStream(image.Data);
			var memoryStream = _imageConverterService.Convert(sourceStream, new[] { format }, false).MemoryStream;
			StoreWholeStream(memoryStream ?? sourceStream, writer);
		}

		private void SaveJpeg(BinaryWriter writer)
		{
			writer.Write((byte)SupportedImageFormat.Jpg);
			// Stored bytes take priority over re-encoding Value.
			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
				return;
			}
			WriteImageAs(Value, ImageFormat.Jpeg, writer);
		}

		private void SaveSvg(BinaryWriter writer)
		{
			writer.Write((byte)SupportedImageFormat.Svg);
			// Only stored bytes are written; there is no re-encoding path for SVG.
			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
			}
		}

		private void SaveGif(BinaryWriter writer)
		{
			writer.Write((byte)(SupportedImageFormat.Gif));
			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
				return;
			}
			WriteImageAs(Value, ImageFormat.Gif, writer);
		}

		private void SaveMetafile(BinaryWriter writer)
		{
			// WMF when either the tag or the decoded format says WMF, otherwise EMF.
			SupportedImageFormat format =
				(SupportedImageType == SupportedImageFormat.Wmf ||
				 Value.RawFormat.Guid.Equals(ImageFormat.Wmf.Guid))
					? SupportedImageFormat.Wmf
					: SupportedImageFormat.Emf;
			writer.Write((byte)format);

			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
				return;
			}

			using MemoryStream sourceStream = new MemoryStream(Value.Data);
			// Conversion target follows SupportedImageType only.
			var imageFormat = SupportedImageType == SupportedImageFormat.Wmf ? ImageFormat.Wmf : ImageFormat.Emf;
			var memoryStream = _imageConverterService.Convert(sourceStream, new[] { imageFormat }, false).MemoryStream;
			StoreWholeStream(memoryStream ?? sourceStream, writer);
		}

		private void SavePng(BinaryWriter writer)
		{
			writer.Write((byte)SupportedImageFormat.Png);
			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
				return;
			}
			WriteImageAs(Value, ImageFormat.Png, writer);
		}
		
		internal Document.Drawing.Image GetImageWithoutExif()
		{
			// Non-JPEG images have no EXIF handling and return Value itself.
			if (!RawFormat.Guid.Equals(ImageFormat.Jpeg.Guid))
				return Value;
			return _imageWithoutExif ?? (_imageWithoutExif = CreateImageWithoutExif());
		}

		private Document.Drawing.Image CreateImageWithoutExif()
		{
			// Rewinds because other readers may have moved the shared Stream.
			Stream.Position = 0;
			using var gcBitmap = GcBitmapHelper.LoadUsingGcDoc(Stream);
			// No EXIF block means nothing to strip, so Value is reused.
			if (gcBitmap.ExifProfile == null)
				return Value;
			gcBitmap.ExifProfile = null;
			var outStream = new MemoryStream();
			gcBitmap.SaveAsJpeg(outStream, null, 100);
			outStream.Position = 0;
			return GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(outStream);
		}

		internal Document.Drawing.Image GetImageWithExifApplied()
		{
			// Computed once per instance on first call.
			return _imageWithExifApplied ?? (_imageWithExifApplied = CreateImageWithExifApplied());
		}
		
		private Document.Drawing.Image CreateImageWithExifApplied()
		{
			Stream.Position = 0;
			// Runs the stored bytes through the converter with orientation applied, keeping the
			// current format.
			return GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(
				_imageConverterService.Convert(Stream, new[] { RawFormat }, true).MemoryStream);
		}

		internal bool HasExifSidewaysRotation()
		{
			if (!RawFormat.Guid.Equals(ImageFormat.Jpeg.Guid))
				return false;
			// Nullable cache so the bitmap is decoded at most once.
			if (!_hasExifSidewaysRotation.HasValue)
				_hasExifSidewaysRotation = ComputeHasExifSidewaysRotation();
			return _hasExifSidewaysRotation.Value;
		}

		private bool ComputeHasExifSidewaysRotation()
		{
			Stream.Position = 0;
			using var gcBitmap = GcBitmapHelper.LoadUsingGcDoc(Stream);
			if (gcBitmap.ExifProfile == null)
				return false;
			// These four EXIF orientations are the 90/270-degree cases (with or without mirroring)
			// that swap displayed width and height.
			return gcBitmap.ExifProfile.Orientation == Documents.Imaging.Exif.ExifOrientation.LeftTop ||
				   gcBitmap.ExifProfile.Orientation == Documents.Imaging.Exif.ExifOrientation.RightTop ||
				   gcBitmap.ExifProfile.Orientation == Documents.Imaging.Exif.ExifOrientation.RightBottom ||
				   gcBitmap.ExifProfile.Orientation == Documents.Imaging.Exif.ExifOrientation.LeftBottom;
		}

		private static void ThrowIfExceedsMaxDimension(MemoryStream stream)
		{
			if (ImageDimensions.ExceedsLimit(stream, out var width, out var height))
			{
				// The message reports the limit as 65535 x 65535.
				throw new InvalidOperationException($"The image size {width}x{height} exceeds the maximum supported size of " +
													$"{ushort.MaxValue}x{ushort.MaxValue} pixels.");
			}
		}
		
		private static bool HasPngSignature(MemoryStream stream)
		{
			if (stream == null)
				return false;
			// Fewer than 8 bytes cannot hold the signature.
			if (stream.Length < _pngSignature.Length)
				return false;
			var oldPosition = stream.Position;
			stream.Position = 0;
			var bytes = ReadFirstNBytesFromStream(stream, _pngSignature.Length);
			// Restores the caller's position so later reads are unaffected.
			stream.Position = oldPosition;
			return IsArraysMatch(_pngSignature, bytes);
		}

		private static bool IsAllowedFormat(ImageFormat format)
		{
			if (format == null)
				return false;
			foreach (var allowedFormat in _allowedFormats)
			{
				// Compared by Guid, so distinct ImageFormat instances of the same kind match.
				if (allowedFormat.Guid.Equals(format.Guid))
					return true;
			}
			return false;
		}

		private static Document.Drawing.Image EnsureCompressedFormat(Document.Drawing.Image image)
		{
			if (image == null || IsAllowedFormat(image.RawFormat))
				return image;
			try
			{
				using (var sourceStream = new MemoryStream(image.Data))
				{
					using (var bitmap = GcBitmapHelper.LoadUsingGcDoc(sourceStream))
					{
						var convertedStream = new MemoryStream();
						bitmap.SaveAsPng(convertedStream);
						convertedStream.Position = 0;
						return GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(convertedStream);
					}
				}
			}
			catch(Exception)
			{
				// Any load or encode failure keeps the original image unchanged.
				return image;
			}
		}

		private static bool TryConvertImage(MemoryStream stream, out GrapeCity.ActiveReports.Document.Drawing.Image image,
			IImageConverterService imageConverterService, SectionReportModel.ApplyExifOrientation applyExifOrientation)
		{
			image = null;
			if (stream == null)
				return false;
			ImageData imageData = imageConverterService.Convert(stream,
				_allowedFormats,
				applyExifOrientation != SectionReportModel.ApplyExifOrientation.False);
			
			// For SVG the image is built from the original stream with measured size and 96 dpi,
			// not from the converter output.
			if(imageData.ImageFormat != null && imageData.ImageFormat.Guid.Equals(ImageFormat.Svg.Guid))
			{
				var imageSize = GetSvgImageSize(stream);
				image = GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(stream, imageData.ImageFormat, Convert.ToInt32(imageSize.Width), Convert.ToInt32(imageSize.Height), DefaultResolution, DefaultResolution );
			}
			else if (imageData.MemoryStream != null)
			{
				image = GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(imageData.MemoryStream);
			}
			else
			{
				// The converter produced nothing usable, so the caller skips setting Value.
				return false;
			}
			return true;
		}

		private static bool TryGetImageInfo(GrapeCity.ActiveReports.Document.Drawing.Image image, out ImageInfo2 info)
		{
			info = new ImageInfo2();
			// Fails only for a null image; 0 dpi on either axis becomes 96.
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

		private static bool IsArraysMatch(byte[] expected, byte[] tested)
		{
			if (tested.Length != expected.Length)
				return false;
			for (int i = 0; i < expected.Length; ++i)
			{
				if (tested[i] != expected[i])
					return false;
			}
			return true;
		}

		private static Image Load(Stream stream, bool checkMagic,
			IImageConverterService imageConverterService, SectionReportModel.ApplyExifOrientation applyExifOrientation)
		{
			if (checkMagic)
			{
				byte[] magic = new byte[_magic.Length];
				stream.Read(magic, 0, _magic.Length);
				if (!IsArraysMatch(_magic, magic))
					throw new ApplicationException("Magic number is incorrect");
			}
			// Disposing the reader also closes the passed stream.
			using (BinaryReader reader = new BinaryReader(stream))
			{
				return Load(reader, imageConverterService, applyExifOrientation);
			}
		}

		private static Image Load(BinaryReader reader, IImageConverterService imageConverterService, SectionReportModel.ApplyExifOrientation applyExifOrientation)
		{
			// Layout: tag byte, Int32 length, then that many bytes.
			SupportedImageFormat type = (SupportedImageFormat)reader.ReadByte();

			switch (type)
			{
				case SupportedImageFormat.Jpg:
				case SupportedImageFormat.Emf:
				case SupportedImageFormat.Png:
				case SupportedImageFormat.Wmf:
				case SupportedImageFormat.Svg:
				case SupportedImageFormat.Gif:
					int length = reader.ReadInt32();
					return new Image(new MemoryStream(reader.ReadBytes(length)), type, imageConverterService, applyExifOrientation);
				default:
					throw new InvalidDataException("Unknown type of image: " + type);
			}
		}

		private static byte[] CalculateImageHash(Stream stream)
		{
			if (stream == null)
				return new byte[0];

			var position = stream.Position;
			stream.Position = 0;
			byte[] hash = HashCalculator.ComputeSimpleHash(stream);
			stream.Position = position;
			return hash;
		}

		private static SupportedImageFormat GetSupportedImageType(ImageFormat format)
		{
			if (format.Guid == ImageFormat.Jpeg.Guid)
				return SupportedImageFormat.Jpg;
			if (format.Guid == ImageFormat.Emf.Guid)
				return SupportedImageFormat.Emf;
			if (format.Guid == ImageFormat.Wmf.Guid)
				return SupportedImageFormat.Wmf;
			if (format.Guid == ImageFormat.Svg.Guid)
				return SupportedImageFormat.Svg;
			if (format.Guid == ImageFormat.Gif.Guid)
				return SupportedImageFormat.Gif;
			// PNG and any format not matched above both map to Png.
			return SupportedImageFormat.Png;
		}

		/// <summary>
		/// Plain holder for size and resolution while the stream constructor reads an image.
		/// </summary>
		private struct ImageInfo2
		{
			public float HorizontalResolution;
			public float VerticalResolution;
			public int Height;
			public int Width;
		}
	}
}
