/*
 * Converts images into byte payloads ready for PDF and removes duplicates, handing out stable
 * integer indexes into a list of ImageInfo records. Add encodes the pixels, either as raw indexed
 * bits or as JPEG. It builds an alpha soft mask when the format allows one and PDF/A-1 mode is
 * off. It then hashes the bytes, mask and, for masks, the palette into a key. An equal key returns
 * the earlier index instead of storing a second copy. A second map lets callers reuse an index by
 * their own integer key. The getters at the end read the stored records back by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	internal sealed class PdfImageCache : IDisposable
	{
		/// <summary>
		/// Maps the combined content hash string to an index in _infos.
		/// </summary>
		IDictionary<string, int> _hashes;
		IList<ImageInfo> _infos;
		int _resolution;
		/// <summary>
		/// Maps a caller-supplied key to an image index, so the same source is not encoded again.
		/// </summary>
		IDictionary<int, int> _innerKeyToImageIndexMap;

		public PdfImageCache()
		{
			_infos = new List<ImageInfo>();
			_hashes = new Dictionary<string, int>();
			_innerKeyToImageIndexMap = new Dictionary<int, int>();
		}

		public void Dispose()
		{
			_infos = null;
			_hashes = null;
		}

		public bool IsTransparencySupported { get; set; }

		public bool IsPdfA1 { get; set; }

		public int Resolution
		{
			get { return _resolution; }
			set { _resolution = value; }
		}

		public ImageInfo this[int index]
		{
			get { return _infos[index]; }
		}

		public int Count
		{
			get { return _infos.Count; }
		}

		public bool TryGetImageIndexByInnerKey(int innerKey, out int imageIndex)
		{
			// Returns false and leaves imageIndex at 0 when the key was never registered.
			if (_innerKeyToImageIndexMap.TryGetValue(innerKey, out imageIndex))
			{
				return true;
			}

			return false;
		}

		public int Add(Image sourceImage, int imageConversionQuality)
		{
			return Add(sourceImage, imageConversionQuality, false, null);
		}

		public int Add(Image sourceImage, int imageConversionQuality, int innerKey, byte[] originalImage = null)
		{
			// A negative key skips the key map, so the image is only deduplicated by its content
			// hash.
			if (innerKey < 0)
			{
				return Add(sourceImage, imageConversionQuality, false, originalImage);
			}

			if (_innerKeyToImageIndexMap.TryGetValue(innerKey, out int imageIndex))
			{
				return imageIndex;
			}
			else
			{
				// A new key is bound to whatever index the content hash gives. Two different keys
				// with identical pixels therefore share one index.
				imageIndex = Add(sourceImage, imageConversionQuality, false, originalImage);
				_innerKeyToImageIndexMap[innerKey] = imageIndex;
				return imageIndex;
			}
		}

		/// <summary>
		/// Numeric value of the GDI+ 32bpp CMYK pixel format, compared as a cast integer.
		/// </summary>
		internal const int PixelFormat32bppCMYK = 8207; // don't use  Format32bppCMYK here, not present in CF

		internal int Add(Image img, int imageConversionQuality, bool isMask, byte[] originalImage = null)
		{
			int cacheIndex;
			string imageDataString;

			// clear the APP transform and color tag bytes from 32bit CMYK images that breaks PDF format
			Image img2 = img;
			if (img != null && img.PixelFormat == (PixelFormat)PixelFormat32bppCMYK)
			{
				// The CMYK image is redrawn into a new Bitmap. The original bytes are dropped so
				// the JPEG pass-through in GetImageAsBytes cannot reuse the CMYK JPEG data.
				img2 = new Bitmap(img);
				originalImage = null;
			}

			ImageData imageData = new ImageData(img2);
			var imageBytes = GetImageAsBytes(img2, imageConversionQuality, originalImage);
			byte[] softmask = null;
			// A soft mask is only built outside PDF/A-1 mode and only for formats or palettes that
			// carry alpha.
			if (!IsPdfA1 && IsAlphaSupported(img2))
			{
				softmask = GetImageMask(img2);
			}

			if (isMask
				&& img2.PixelFormat == PixelFormat.Format1bppIndexed)
			{
				// For a 1bpp mask, each byte is XORed with 0xFF, which inverts every bit. Set and
				// clear pixels swap meaning before the data is hashed and stored.
				for (int i = 0; i < imageBytes.Length; i++)
				{
					imageBytes[i] = (byte)(imageBytes[i] ^ 0xFF);
				}
			}

			// The key joins the hash of the bytes, the soft-mask hash and, for masks, the palette
			// string. Images with the same pixels but a different mask or palette therefore get
			// separate entries.
			imageDataString = HashCalculator.ComputeSimpleStringHash(imageBytes);
			if (softmask != null)
			{
				imageDataString += HashCalculator.ComputeSimpleStringHash(softmask);
			}
			if (isMask)
			{
				imageDataString += GetPaletteString(img2);
			}
			if (_hashes.ContainsKey(imageDataString))
				return _hashes[imageDataString];
			else
			{
				ImageInfo info;
				info = new ImageInfo();
				// IsMask is only kept for 1bpp sources; for other formats it stays false even when
				// isMask was passed.
				if (imageData.Format == PixelFormat.Format1bppIndexed)
				{
					info.IsMask = isMask;
				}
				info.Data = imageBytes;
				info.Size = new SizeF(imageData.Width, imageData.Height);
				// Defaults to 24bpp RGB for the JPEG path. Indexed bitmaps below override this
				// with their own format and palette.
				info.PixelFormat = PixelFormat.Format24bppRgb;
				if (IsIndexedImage(img2))
				{
					info.PixelFormat = imageData.Format;

					switch (info.PixelFormat)
					{
						case PixelFormat.Format1bppIndexed:
							info.Palette = img2.Palette;
							break;
						case PixelFormat.Format4bppIndexed:
							info.Palette = img2.Palette;
							break;
						case PixelFormat.Format8bppIndexed:
							info.Palette = img2.Palette;
							break;

						default:
							info.Palette = null;
							break;
					}
				}

				_infos.Add(info);
				// Finds the index of the record just appended. Since each new record is a fresh
				// object, this is the last position in the list.
				cacheIndex = _infos.IndexOf(info);
				_hashes[imageDataString] = cacheIndex;
				if (!IsPdfA1 && IsAlphaSupported(img2))
				{
					info.SoftMask = softmask;
					info.SoftMaskSize = new Size(img2.Width, img2.Height);
				}

				return cacheIndex;
			}
		}

		static bool IsIndexedImage(Image img)
		{
			if (img == null)
				throw new ArgumentNullException(nameof(img));
			// Only Bitmap instances with 1, 4 or 8 bits per pixel count as indexed.
			return (img.PixelFormat == PixelFormat.Format1bppIndexed || img.PixelFormat == PixelFormat.Format4bppIndexed || img.PixelFormat == PixelFormat.Format8bppIndexed) && img is Bitmap;
		}

		static byte[] GetBitsFromIndexedImage(Image img, out int bitmapStride)
		{
			if (img == null)
				throw new ArgumentNullException(nameof(img));
			if (!PdfImageCache.IsIndexedImage(img))
				throw new ArgumentException(nameof(img));
			Bitmap bitmap = (Bitmap)img;
			// Locks the bitmap in its own pixel format, so the copied bytes are the raw palette
			// indexes, including each row's stride padding.
			BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, img.Width, img.Height), ImageLockMode.ReadWrite, img.PixelFormat);
			IntPtr scan0 = bitmapData.Scan0;
			int length = bitmapData.Height * bitmapData.Stride;
			var values = new byte[length];
			Marshal.Copy(scan0, values, 0, bitmapData.Height * bitmapData.Stride);
			bitmap.UnlockBits(bitmapData);
			bitmapStride = bitmapData.Stride;
			return values;
		}

		byte[] GetImageAsBytes(Image img, int imageConversionQuality, byte[] originalImage)
		{
			if (img == null)
				throw new ArgumentNullException(nameof(img));
			// Indexed bitmaps yield their packed palette indexes when SafeGraphics.IsFullTrust is
			// set. Every other case yields JPEG bytes.
			using (var stream = new MemoryStream())
			{
				if (IsIndexedImage(img) && SafeGraphics.IsFullTrust)
				{
					int stride;
					byte[] buffer = GetBitsFromIndexedImage(img, out stride);
					// Bytes of real pixel data per row. For example, 1bpp at width 10 gives
					// ceil(0.125 × 10) = 2 bytes. With a stride of 4, delta is 2, so each row i
					// copies 2 bytes starting at offset i × 4, and the padding is left out.
					var lineBytes = (int)Math.Ceiling(BitsPerSampleFromPixelFormat(img.PixelFormat) / 8.0 * img.Width);
					int delta = stride - lineBytes;

					if (delta != 0)
					{
						for (int i = 0; i < img.Height; i++)
						{
							stream.Write(buffer, i * (lineBytes + delta), lineBytes);
						}
					}
					else
					{
						stream.Write(buffer, 0, buffer.Length);
					}
				}
				else
				{
					// borrow original JPG when possible
					if (originalImage != null)
					{
						// The caller's original bytes are returned unchanged only when the image's
						// raw format is JPEG, which avoids a second lossy encode.
						if (img.RawFormat.Guid.CompareTo(ImageFormat.Jpeg.Guid) == 0)
						{
							return originalImage;
						}
					}

					using (Bitmap bmp = new Bitmap(img.Width, img.Height))
					{
						// The DPI of the re-encoded bitmap comes from the original image bytes
						// when they are given; otherwise it comes from the source image.
						if (originalImage != null)
						{
							var origimg = GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(new MemoryStream(originalImage));
							bmp.SetResolution(origimg.HorizontalResolution, origimg.VerticalResolution);
						}
						else
						{
							bmp.SetResolution(img.HorizontalResolution, img.VerticalResolution);
						}

						// Draw the image onto a drawing surface.
						using (Graphics g = Graphics.FromImage(bmp))
						{
							// Clearing to white before drawing flattens any transparent pixels
							// onto white in the JPEG output.
							g.Clear(Color.White);
							g.DrawImage(img, 0, 0, img.Width, img.Height);
						}

						var imageCodec = ImageCodecInfo.GetImageDecoders().First(decoder => decoder.FormatID == ImageFormat.Jpeg.Guid);

						var encoderParameters = new EncoderParameters(1);
						// The quality value passed by the caller goes straight to the JPEG
						// encoder's Quality parameter.
						encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)imageConversionQuality);

						bmp.Save(stream, imageCodec, encoderParameters);
					}
				}

				return stream.ToArray();
			}
		}

		static bool HasTransparency(Bitmap bitmap)
		{
			// Skips the pixel scan when GDI+ reports no alpha flag at all.
			if ((bitmap.Flags & (int)ImageFlags.HasAlpha) == 0)
			{
				return false;
			}

			if ((bitmap.PixelFormat & PixelFormat.Indexed) != 0)
			{
				//if all alphas are 255 this bitmap doesn't have transparency ImageFlags is return wrongly
				if (bitmap.Palette.Entries.All(c => c.A == 255))
					return false;
			}
			// Locking as 32bpp ARGB makes every pixel 4 bytes, with alpha at byte offset 3 of each
			// pixel.
			var bmpData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);
			byte[] bytes = new byte[bitmap.Height * bmpData.Stride];
			Marshal.Copy(bmpData.Scan0, bytes, 0, bytes.Length);

			var index = 3; //Alpha is 4 byte
			for (int j = 0; j < bmpData.Height; j++)
			{
				// Steps through one row 4 bytes at a time and stops at the first alpha below 255.
				// The bits are unlocked on that early return as well.
				for (int i = 0; i < bmpData.Width * 4; i += 4)
				{
					if (bytes[index + i] != 255)
					{
						bitmap.UnlockBits(bmpData);
						return true;
					}
				}
				// Moves to the next row's alpha byte by the stride, which can be larger than width
				// × 4.
				index += bmpData.Stride;
			}
			bitmap.UnlockBits(bmpData);
			return false;
		}

		static string GetPaletteString(ColorPalette pal)
		{
			if (pal == null)
			{
				return string.Empty;
			}
			if (pal.Entries.Length > 0)
			{
				Color black = Color.FromArgb(0, 0, 0);
				// The string starts with the palette flags, followed by the ARGB value of each
				// entry that is not opaque black.
				string palStr = pal.Flags.ToString(CultureInfo.InvariantCulture);
				foreach (Color c in pal.Entries)
				{
					if (c != black)
						palStr += c.ToArgb().ToString(CultureInfo.InvariantCulture);
				}

				return palStr;
			}

			return string.Empty;
		}

		static string GetPaletteString(Image image)
		{
			if (image == null)
			{
				return string.Empty;
			}

			try
			{
				return GetPaletteString(image.Palette);
			}
			catch (Exception)
			{
				// Any exception thrown while reading the Palette property gives an empty string,
				// so it adds nothing to the hash key.
				return string.Empty;
			}
		}

		static bool HasAlphaChannel(Color color)
		{
			return color.A < 255;
		}

		static bool IsAlphaSupported(Image image)
		{
			switch (image.PixelFormat)
			{
				case PixelFormat.Format16bppArgb1555:
				case PixelFormat.Format32bppPArgb:
				case PixelFormat.Format64bppPArgb:
				case PixelFormat.Format32bppArgb:
				case PixelFormat.Format64bppArgb:
					return true;
				default:
					// For formats without an alpha channel, alpha is supported only if some
					// palette entry has A below 255.
					return Array.Exists(image.Palette.Entries, HasAlphaChannel);
			}
		}

		internal static byte[] GetImageMask(Image img)
		{
			if (img == null)
			{
				throw new ArgumentNullException("image");
			}

			if (!IsAlphaSupported(img))
			{
				return null;
			}

			int height = img.Height;
			int width = img.Width;

			using (var temp = new Bitmap(width, height, PixelFormat.Format32bppArgb))
			{
				// A default ColorMatrix is the identity; setting Matrix33 to 1 keeps the alpha
				// scale at 1. Drawing onto a 32bpp ARGB bitmap in this way turns any source format
				// into per-pixel alpha.
				var matrix = new ColorMatrix();
				matrix.Matrix33 = 1.0f;
				var atts = new ImageAttributes();
				atts.SetColorMatrix(matrix);

				using (Graphics g = Graphics.FromImage(temp))
				{
					g.DrawImage(img, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, atts);
				}
				using (MemoryStream stream = new MemoryStream())
				{
					temp.Save(stream, ImageFormat.Bmp);
					// The alpha bytes are read from the saved BMP bytes.
					var buffer = stream.GetBuffer();
					var result = new byte[height * width];
					int r = 0;
					for (int i = height - 1; i >= 0; i--)
					{
						// Assumes a 54-byte BMP header and bottom-up rows of width × 4 bytes.
						// Reading stored rows from last to first fills result top-down. For
						// example, with width 2 and height 2, stored row 1 starts at 62, and its
						// alpha bytes at 65 and 69 become result[0] and result[1].
						int rowIndex = i * (width * 4) + 54;
						for (int j = 0; j < width; j++)
						{
							int pixel = rowIndex + j * 4 + 3;
							byte alfa = buffer[pixel];
							result[r * width + j] = alfa;
						}
						r++;
					}

					return result;
				}
			}
		}

		public static int BitsPerSampleFromPixelFormat(PixelFormat pixelFormat)
		{
			switch (pixelFormat)
			{
				case PixelFormat.Format16bppArgb1555:
				case PixelFormat.Format16bppGrayScale:
				case PixelFormat.Format16bppRgb555:
				case PixelFormat.Format16bppRgb565:
					return 16;
				case PixelFormat.Format1bppIndexed:
					return 1;
				case PixelFormat.Format24bppRgb:
					return 24;
				case PixelFormat.Format32bppArgb:
				case PixelFormat.Format32bppPArgb:
				case PixelFormat.Format32bppRgb:
					return 32;
				case PixelFormat.Format48bppRgb:
					return 48;
				case PixelFormat.Format4bppIndexed:
					return 4;
				case PixelFormat.Format64bppArgb:
				case PixelFormat.Format64bppPArgb:
					return 64;
				case PixelFormat.Format8bppIndexed:
					return 8;
				default:
					// Pixel formats not listed here are rejected with an ArgumentException.
					throw new ArgumentException("Invalid PixelFormat");
			}
		}

		public byte[] GetImageData(int imageIndex)
		{
			return _infos[imageIndex].Data;
		}

		public SizeF GetImageSize(int imageIndex)
		{
			return _infos[imageIndex].Size;
		}

		public PixelFormat GetPixelFormat(int imageIndex)
		{
			return _infos[imageIndex].PixelFormat;
		}

		public bool IsMask(int imageIndex)
		{
			return _infos[imageIndex].IsMask;
		}

		public ColorPalette Palette(int imageIndex)
		{
			return _infos[imageIndex].Palette;
		}

		public bool ContainsPalette(int imageIndex)
		{
			return _infos[imageIndex].Palette != null;
		}
		// we need to identify 'monochrome' image precisely.
		public static bool IsMonoPalette(ColorPalette pal)
		{
			if (pal == null)
			{
				return false;
			}
			if (pal.Entries.Length == 2)
			{
				bool hasBlack = Array.IndexOf(pal.Entries, Color.FromArgb(0, 0, 0)) >= 0;
				bool hasWhite = Array.IndexOf(pal.Entries, Color.FromArgb(255, 255, 255)) >= 0;
				return hasBlack && hasWhite;
			}
			else
			{
				return false;
			}
		}

		public class ImageInfo
		{
			public byte[] Data;

			public SizeF Size;

			public PixelFormat PixelFormat;

			public ColorPalette Palette;

			public bool IsMask;

			public byte[] SoftMask;

			public Size SoftMaskSize;

			public bool IsIndexed
			{
				get
				{
					var fmt = PixelFormat;
					if (fmt == PixelFormat.Format1bppIndexed
						|| fmt == PixelFormat.Format4bppIndexed
						|| fmt == PixelFormat.Format8bppIndexed)
					{
						return true;
					}
					return false;
				}
			}

			public bool HasPalete
			{
				get
				{
					return IsIndexed && !IsMask;
				}
			}

			public bool IsMonochrome
			{
				get
				{
					return IsMonoPalette(Palette);
				}
			}

			/// <summary>
			/// Counts the PDF objects the image needs: one for the image, one more for a soft mask,
			/// and one more for a palette when the image is indexed and not a mask.
			/// </summary>
			public int ObjectCount
			{
				get
				{
					int n = 1;
					if(SoftMask != null)
					{
						++n;
					}
					if(HasPalete)
					{
						++n;
					}
					return n;
				}
			}
		}

		/// <summary>
		/// Snapshot of the source image's format and size, taken before any encoding.
		/// </summary>
		private struct ImageData
		{
			private PixelFormat _format;
			private int _height;
			private int _width;

			public ImageData(Image img)
			{
				_format = img.PixelFormat;
				_height = img.Height;
				_width = img.Width;
			}

			public PixelFormat Format
			{
				get { return _format; }
				set { _format = value; }
			}

			public int Height
			{
				get { return _height; }
				set { _height = value; }
			}

			public int Width
			{
				get { return _width; }
				set { _width = value; }
			}
		}
	}
}
