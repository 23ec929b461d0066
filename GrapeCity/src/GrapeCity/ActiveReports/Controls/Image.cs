/*
 * Wraps a report image together with its encoded bytes, a hash of those bytes, its pixel size and
 * resolution, and a one-byte format tag, and writes and reads it in a small binary layout.
 * Building from a decoded image first converts it into one of the allowed formats when needed.
 * Building from a stream hashes the bytes, then asks the converter service for a decoded image and
 * takes its size from that. Save picks a per-format writer from a map keyed by RawFormat, and each
 * writer emits the tag, a 32-bit length and the bytes. Load reads the optional four-byte marker,
 * the tag and the length-prefixed bytes back through the stream constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Rendering.Tools;
using SI = GrapeCity.ActiveReports.SectionReportModel;
using DI = GrapeCity.ActiveReports.Document;
using CORE = GrapeCity.ActiveReports.Core;
using System.Drawing;
using System.Collections.Concurrent;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Controls
{
	/// <summary>
	/// Holds a decoded image (Value), its encoded bytes (Stream), or both; a constructor given null
	/// returns early and leaves every property at its default.
	/// </summary>
	[System.Serializable]
	internal sealed class Image
	{
		/// <summary>
		/// Saved as the tag byte ahead of the data; stays NotSet unless a constructor reaches
		/// GetSupportedImageType or the three-argument constructor assigns it.
		/// </summary>
		public SupportedImageFormat SupportedImageType { get; } = SupportedImageFormat.NotSet;

		/// <summary>
		/// Filled by CalculateImageHash over the whole of Stream; stays null when a constructor
		/// returned early on null input.
		/// </summary>
		internal byte[] ImageHash { get; }

		/// <summary>
		/// When present, the save writers copy these bytes as they are instead of re-encoding
		/// Value.
		/// </summary>
		internal MemoryStream Stream { get; }

		/// <summary>
		/// Converted image
		/// </summary>
		public DI.Drawing.Image Value { get; }

		/// <summary>
		/// For SVG this comes from measuring the document at 96 DPI, rounded to an integer.
		/// </summary>
		public int Width { get; private set; }

		public int Height { get; private set; }

		/// <summary>
		/// A zero resolution reported by the source is replaced by DefaultResolution.
		/// </summary>
		public float HorizontalResolution { get; private set; }

		public float VerticalResolution { get; private set; }

		private const string MimeWmf = "image/wmf";
		private const string MimeEmf = "image/emf";

		/// <summary>
		/// Used by WriteImageAs and SaveMetafile; null for the parameterless constructor and after
		/// an early return on null input.
		/// </summary>
		private readonly CORE.Document.IImageConverterService _imageConverterService;

		/// <summary>
		/// The numeric values are the tag bytes that Load reads back, so reordering members changes
		/// the saved layout; Load rejects every other value, NotSet included.
		/// </summary>
		internal enum SupportedImageFormat : byte
		{
			Jpg,
			Emf,
			Png,
			Wmf,
			Svg,
			Gif,
			NotSet = 255
		}

		/// <summary>
		/// Selects the writer in _formatMap on save; the Png default is also the fallback writer.
		/// </summary>
		public DI.Drawing.Imaging.ImageFormat RawFormat { get; } = DI.Drawing.Imaging.ImageFormat.Png;

		/// <summary>
		/// Used for SVG measuring and wherever the source reports a resolution of zero.
		/// </summary>
		private const float DefaultResolution = 96;

		/// <summary>
		/// Leaves Value and Stream null, so ToString reports (None).
		/// </summary>
		internal Image() { }

		internal Image(DI.Drawing.Image image, CORE.Document.IImageConverterService imageConverterService)
		{
			if (image == null)
			{
				return;
			}

			_imageConverterService = imageConverterService;
			// Formats outside the allowed set are converted, so the saved tag matches the bytes.
			if (!Array.Exists(_allowedFormats, f => f.Guid == image.RawFormat.Guid))
				image = DI.Drawing.Image.FromStream(imageConverterService.Convert(new MemoryStream(image.Data), _allowedFormats, true).MemoryStream);

			Value = image;

			//For setting actual svg image size. Using for serialize/deserialize
			if (!SetImageSizeIfSvg(new MemoryStream(image.Data), image.RawFormat))
			{
				Height = Value.Height;
				Width = Value.Width;
				HorizontalResolution = Value.HorizontalResolution == 0 ? DefaultResolution : Value.HorizontalResolution;
				VerticalResolution = Value.VerticalResolution == 0 ? DefaultResolution : Value.VerticalResolution;
			}
			// Read after any conversion above, so it describes the stored bytes and picks the
			// matching save writer.
			RawFormat = Value.RawFormat;

			// The data is copied into a fresh stream and rewound; CalculateImageHash puts the
			// position back to 0 afterwards.
			Stream = new MemoryStream(Value.Data);
			Stream.Position = 0;

			ImageHash = CalculateImageHash(Stream);

			SupportedImageType = GetSupportedImageType(Value.RawFormat);
		}

		/// <summary>
		/// Returns false for non-SVG so the caller uses the decoded size. Convert.ToInt32 rounds
		/// half to even, so a measured 100.5 becomes 100 and 101.5 becomes 102.
		/// </summary>
		private bool SetImageSizeIfSvg(MemoryStream stream, DI.Drawing.Imaging.ImageFormat format)
		{
			if (format.Guid != DI.Drawing.Imaging.ImageFormat.Svg.Guid)
			{
				return false;
			}
			var size = GetSvgImageSize(stream);
			Height = Convert.ToInt32(size.Height);
			Width = Convert.ToInt32(size.Width);
			HorizontalResolution = DefaultResolution;
			VerticalResolution = DefaultResolution;
			return true;
		}

		/// <summary>
		/// Measures from point 0,0 at 96 DPI; the stream passes through MakeUndisposable before the
		/// document, which the using block disposes, takes it.
		/// </summary>
		private static SizeF GetSvgImageSize(Stream stream)
		{
			using (var svg = Documents.Svg.GcSvgDocument.FromStream(stream.MakeUndisposable()))
			{
				var size = svg.Measure(PointF.Empty, DefaultResolution);
				return size.Size;
			}
		}

		/// <summary>
		/// Keeps the given stream as Stream without copying it and hashes it before conversion.
		/// Value, size and format are set only when both conversion and the info lookup succeed;
		/// otherwise only Stream and ImageHash are set.
		/// </summary>
		internal Image(MemoryStream stream, CORE.Document.IImageConverterService imageConverterService)
		{
			if (stream == null)
			{
				return;
			}

			_imageConverterService = imageConverterService;

			Stream = stream;

			ImageHash = CalculateImageHash(Stream);

			DI.Drawing.Image image;

			if(TryConvertImage(Stream, out image, imageConverterService) && TryGetImageInfo(image, out var imageInfo))
			{
				Value = image;
				Height = imageInfo.Height;
				Width = imageInfo.Width;
				HorizontalResolution = imageInfo.HorizontalResolution;
				VerticalResolution = imageInfo.VerticalResolution;
				RawFormat = Value.RawFormat;

				SupportedImageType = GetSupportedImageType(Value.RawFormat);
			}
		}

		/// <summary>
		/// Replaces the tag derived from conversion with the tag read from saved data, so the saved
		/// tag decides SupportedImageType.
		/// </summary>
		internal Image(MemoryStream stream, SupportedImageFormat format, CORE.Document.IImageConverterService imageConverterService) :this(stream, imageConverterService)
		{
			SupportedImageType = format;
		}
		
		/// <summary>
		/// Formats kept as they are; any other input is converted by the converter service into one
		/// of these.
		/// </summary>
		private static readonly DI.Drawing.Imaging.ImageFormat[] _allowedFormats = new[]
		{
			DI.Drawing.Imaging.ImageFormat.Png,
			DI.Drawing.Imaging.ImageFormat.Jpeg,
			DI.Drawing.Imaging.ImageFormat.Emf,
			DI.Drawing.Imaging.ImageFormat.Wmf,
			DI.Drawing.Imaging.ImageFormat.Svg,
			DI.Drawing.Imaging.ImageFormat.Gif
		};

		/// <summary>
		/// Written before the tag when saveMagic is true and compared by Load when readMagic is
		/// true.
		/// </summary>
		private static readonly byte[] _magic = new byte[] { 13, 13, 0, 4 };
		
		/// <summary>
		/// Value is checked first, so an instance built from a stream whose conversion succeeded
		/// shows (Image).
		/// </summary>
		public override string ToString()
		{
			if (Value != null)
			{
				return "(Image)";
			}

			if (Stream != null)
			{
				return "(Stream)";
			}

			return "(None)";
		}

		/// <summary>
		/// Reads up to stream.Length bytes from the current position into a new buffer, so the
		/// caller's stream is not kept; the stream must report its Length.
		/// </summary>
		public static Image FromStream(Stream stream, CORE.Document.IImageConverterService imageConverterService)
		{
			return new Image(new MemoryStream(ReadWholeStream(stream)), imageConverterService);
		}

		/// <summary>
		/// The BinaryWriter is not disposed here, so the caller's stream is left open after
		/// writing.
		/// </summary>
		internal void Save(Stream stream)
		{
			var writer = new BinaryWriter(stream);
			Save(writer, true);
		}

		/// <summary>
		/// Layout is an optional four-byte marker, then one tag byte, then a 32-bit length and the
		/// bytes.
		/// </summary>
		internal void Save(BinaryWriter writer, bool saveMagic)
		{
			if (saveMagic)
			{
				writer.Write(_magic);
			}

			Action<Image, BinaryWriter> saver;

			// A RawFormat missing from the map falls back to the PNG writer.
			if (!_formatMap.TryGetValue(RawFormat, out saver))
				saver = _formatMap[DI.Drawing.Imaging.ImageFormat.Png];

			saver.Invoke(this, writer);
		}

		internal static Image LoadFrom(Stream stream, bool readMagic, CORE.Document.IImageConverterService imageConverterService)
		{
			return Load(stream, readMagic, imageConverterService);
		}

		internal static Image LoadFrom(BinaryReader reader, CORE.Document.IImageConverterService imageConverterService)
		{
			return Load(reader, imageConverterService);
		}

		/// <summary>
		/// Loops because Stream.Read may return fewer bytes than asked; it stops at n or at end of
		/// stream and shrinks the buffer, so n = 10 with 6 bytes left returns a 6-byte array.
		/// </summary>
		private static byte[] ReadFirstNBytesFromStream(Stream stream, int n)
		{
			var bytes = new byte[n];
			var total = 0;
			int read;
			while (total < n && (read = stream.Read(bytes, total, n - total)) > 0)
				total += read;
			if (total < n)
				Array.Resize(ref bytes, total);
			return bytes;
		}

		private static byte[] ReadWholeStream(Stream stream)
		{
			return ReadFirstNBytesFromStream(stream, (int)stream.Length);
		}

		/// <summary>
		/// ToArray copies the whole buffer whatever the Position is, matching the length prefix
		/// that Load reads.
		/// </summary>
		private static void StoreWholeStream(MemoryStream stream, BinaryWriter writer)
		{
			writer.Write((int)stream.Length);
			writer.Write(stream.ToArray());
		}
		
		/// <summary>
		/// Re-encodes through the converter service into the single requested format; the writers
		/// call it when there is no Stream.
		/// </summary>
		private void WriteImageAs(DI.Drawing.Image image, DI.Drawing.Imaging.ImageFormat format, BinaryWriter writer)
		{
			using (var memory = new MemoryStream(image.Data))
			{
				var imageData = _imageConverterService.Convert(memory, new[] { format }, true);
				StoreWholeStream(imageData.MemoryStream, writer);
			}
		}
		
		/// <summary>
		/// The writers share one pattern: the tag byte first, then the stored Stream when there is
		/// one, otherwise Value re-encoded.
		/// </summary>
		private void SaveJpeg(BinaryWriter writer)
		{
			writer.Write((byte)SupportedImageFormat.Jpg);
			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
			}
			else
			{
				WriteImageAs(Value, DI.Drawing.Imaging.ImageFormat.Jpeg, writer);
			}
		}

		/// <summary>
		/// SVG bytes are copied from Stream as they are.
		/// </summary>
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
				WriteImageAs(Value, DI.Drawing.Imaging.ImageFormat.Gif, writer);
			}
		}

		/// <summary>
		/// EMF and WMF both reach this writer; the tag is WMF when either the stored tag or the
		/// decoded format is WMF, otherwise EMF.
		/// </summary>
		private void SaveMetafile(BinaryWriter writer)
		{
			var formatType = SupportedImageType == SupportedImageFormat.Wmf || Value.RawFormat.Guid.Equals(DI.Drawing.Imaging.ImageFormat.Wmf.Guid)
				? SupportedImageFormat.Wmf
				: SupportedImageFormat.Emf;

			writer.Write((byte)formatType);
			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
			}
			else
			{
				using (var mem = new MemoryStream(Value.Data))
				{
					var imageData = _imageConverterService.Convert(mem, new[] { SupportedImageType == SupportedImageFormat.Wmf ? DI.Drawing.Imaging.ImageFormat.Wmf : DI.Drawing.Imaging.ImageFormat.Emf }, true);
					mem.Position = 0;
					StoreWholeStream(mem, writer);
				}
			}
		}

		/// <summary>
		/// Also the fallback for formats missing from _formatMap, so such data is tagged as PNG.
		/// </summary>
		private void SavePng(BinaryWriter writer)
		{
			writer.Write((byte)SupportedImageFormat.Png);
			if (Stream != null)
			{
				StoreWholeStream(Stream, writer);
			}
			else
			{
				WriteImageAs(Value, DI.Drawing.Imaging.ImageFormat.Png, writer);
			}
		}

		/// <summary>
		/// Each allowed format maps to its writer, with EMF and WMF sharing SaveMetafile.
		/// </summary>
		private static readonly Dictionary<DI.Drawing.Imaging.ImageFormat, Action<Image, BinaryWriter>> _formatMap = new Dictionary<DI.Drawing.Imaging.ImageFormat, Action<Image, BinaryWriter>>
		{
			{ DI.Drawing.Imaging.ImageFormat.Emf, (a, b ) => a.SaveMetafile(b) },
			{ DI.Drawing.Imaging.ImageFormat.Wmf, (a,b) => a.SaveMetafile(b) },
			{ DI.Drawing.Imaging.ImageFormat.Png, (a, b ) => a.SavePng(b) },
			{ DI.Drawing.Imaging.ImageFormat.Jpeg, (a, b) => a.SaveJpeg(b) },
			{ DI.Drawing.Imaging.ImageFormat.Svg, (a, b) => a.SaveSvg(b) },
			{ DI.Drawing.Imaging.ImageFormat.Gif, (a, b) => a.SaveGif(b) },
		};

		/// <summary>
		/// Returns true whenever the stream is non-null. For an SVG result the image is built from
		/// the input stream with its measured size and 96 DPI; other formats are decoded from the
		/// converter's output stream.
		/// </summary>
		private static bool TryConvertImage(MemoryStream stream, out DI.Drawing.Image convertedStream, CORE.Document.IImageConverterService imageConverterService)
		{
			convertedStream = null;

			if (stream == null)
				return false;

			//Converting to one of the formats in _allowedFormats
			var imageData = imageConverterService.Convert(stream, _allowedFormats, true);

			if (imageData.ImageFormat.Guid.Equals(DI.Drawing.Imaging.ImageFormat.Svg.Guid))
			{
				var size = GetSvgImageSize(stream);
				convertedStream = DI.Drawing.Image.FromStream(stream, imageData.ImageFormat, Convert.ToInt32(size.Width), Convert.ToInt32(size.Height), DefaultResolution, DefaultResolution);
			}
			else
				convertedStream = DI.Drawing.Image.FromStream(imageData.MemoryStream);

			return true;
		}

		/// <summary>
		/// Copies size and resolution from the decoded image, re-reads some metafiles through
		/// System.Drawing, then replaces any zero resolution with 96.
		/// </summary>
		private static bool TryGetImageInfo(DI.Drawing.Image image, out ImageInfo2 imageInfo)
		{
			imageInfo = default(ImageInfo2);

			if (image == null)
				return false;
			
			imageInfo.Width = image.Width;
			imageInfo.Height = image.Height;
			imageInfo.VerticalResolution = image.VerticalResolution;
			imageInfo.HorizontalResolution = image.HorizontalResolution;

			// && binds tighter than ||, so WMF always takes this path while EMF takes it only when
			// its size is empty.
			if ((image.Size.IsEmpty && image.RawFormat == DI.Drawing.Imaging.ImageFormat.Emf) || image.RawFormat == DI.Drawing.Imaging.ImageFormat.Wmf)
			{
				using (var memory = new MemoryStream(image.Data))
				{
					var img = System.Drawing.Image.FromStream(memory);
					imageInfo.Width = img.Width;
					imageInfo.Height = img.Height;
					imageInfo.VerticalResolution = img.VerticalResolution;
					imageInfo.HorizontalResolution = img.HorizontalResolution;
				}
			}
			if (imageInfo.HorizontalResolution == 0)
				imageInfo.HorizontalResolution = DefaultResolution;
			if (imageInfo.VerticalResolution == 0)
				imageInfo.VerticalResolution = DefaultResolution;

			return true;
		}

		/// <summary>
		/// Element-by-element equality, false at once when the lengths differ.
		/// </summary>
		private static bool IsArraysMatch(byte[] arr1, byte[] arr2)
		{
			if (arr2.Length != arr1.Length)
				return false;
			for (var i = 0; i < arr1.Length; i++)
				if (arr2[i] != arr1[i])
					return false;
			return true;
		}

		/// <summary>
		/// A wrong marker throws ApplicationException; disposing the BinaryReader also closes the
		/// underlying stream.
		/// </summary>
		private static Image Load(Stream stream, bool readMagic, CORE.Document.IImageConverterService imageConverterService)
		{
			if (readMagic)
			{
				var magic = new byte[_magic.Length];
				stream.Read(magic, 0, _magic.Length);			

				if (!IsArraysMatch(_magic, magic))
					throw new ApplicationException("Magic number is incorrect");
			}

			using (var reader = new BinaryReader(stream))
			{
				return Load(reader, imageConverterService);
			}
		}

		/// <summary>
		/// For any known tag, reads a 32-bit length and that many bytes and hands the tag to the
		/// three-argument constructor; any other tag throws InvalidDataException.
		/// </summary>
		private static Image Load(BinaryReader reader, CORE.Document.IImageConverterService imageConverterService)
		{
			var imageType = (SupportedImageFormat)reader.ReadByte();
			switch (imageType)
			{
				case SupportedImageFormat.Jpg:
				case SupportedImageFormat.Png:
				case SupportedImageFormat.Emf:
				case SupportedImageFormat.Wmf:
				case SupportedImageFormat.Svg:
				case SupportedImageFormat.Gif:
					var len = reader.ReadInt32();
					return new Image(new MemoryStream(reader.ReadBytes(len)), imageType, imageConverterService);
			}

			throw new InvalidDataException($"Unknown type of image: {imageType}");
		}
		
		/// <summary>
		/// Hashes from position 0 and then restores the caller's position, so the stream can go on
		/// being read or written from where it was.
		/// </summary>
		private static byte[] CalculateImageHash(Stream stream)
		{
			if (stream == null)
				return new byte[0];

			var streamPosition = stream.Position;
			
			stream.Position = 0;
			
			var hash = HashCalculator.ComputeSimpleHash(stream);
			
			stream.Position = streamPosition;

			return hash;
		}

		/// <summary>
		/// Compares by Guid; anything not matched, PNG included, maps to Png.
		/// </summary>
		private static SupportedImageFormat GetSupportedImageType(DI.Drawing.Imaging.ImageFormat format)
		{
			if (format.Guid == DI.Drawing.Imaging.ImageFormat.Jpeg.Guid)
			{
				return SupportedImageFormat.Jpg;
			}
			if (format.Guid == DI.Drawing.Imaging.ImageFormat.Emf.Guid)
			{
				return SupportedImageFormat.Emf;
			}
			if (format.Guid == DI.Drawing.Imaging.ImageFormat.Wmf.Guid)
			{
				return SupportedImageFormat.Wmf;
			}
			if (format.Guid == DI.Drawing.Imaging.ImageFormat.Svg.Guid)
			{
				return SupportedImageFormat.Svg;
			}
			if (format.Guid == DI.Drawing.Imaging.ImageFormat.Gif.Guid)
			{
				return SupportedImageFormat.Gif;
			}

			return SupportedImageFormat.Png;
		}

		/// <summary>
		/// Holds the size and resolution that TryGetImageInfo fills in.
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
