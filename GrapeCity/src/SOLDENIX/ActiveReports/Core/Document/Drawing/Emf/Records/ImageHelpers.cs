/*
 * Bitmap helpers that load a bitmap from a stream, turn it upright according to its EXIF
 * orientation tag, save it as a chosen raster format, and tell whether a format is WMF or EMF.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Imaging.Exif;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class ImageHelpers
	{
		internal static GcBitmap LoadBitmap(Stream stream)
		{
			var img = new GcBitmap();
			img.ApplyLicenseKey("<license-key>");
			img.Load(stream);
			return img;
		}

		/// <summary>
		/// Returns the same instance when there is no EXIF profile or the orientation is TopLeft.
		/// Otherwise it returns a new bitmap and disposes the input, so callers must use only the
		/// return value.
		/// </summary>
		internal static GcBitmap ApplyExifOrientation(this GcBitmap img)
		{
			if (img.ExifProfile == null)
				return img;
			var value = img.ExifProfile.Orientation;
			if (value == ExifOrientation.TopLeft) return img;

			FlipRotateAction action;
			switch (value)
			{
				case ExifOrientation.TopRight:
					action = FlipRotateAction.FlipHorizontal;
					break;
				case ExifOrientation.BottomRight:
					action = FlipRotateAction.Rotate180;
					break;
				case ExifOrientation.BottomLeft:
					action = FlipRotateAction.FlipVertical;
					break;
				case ExifOrientation.LeftTop:
					action = FlipRotateAction.FlipHorizontalRotate270;
					break;
				case ExifOrientation.RightTop:
					action = FlipRotateAction.Rotate90;
					break;
				case ExifOrientation.RightBottom:
					action = FlipRotateAction.FlipHorizontalRotate90;
					break;
				case ExifOrientation.LeftBottom:
					action = FlipRotateAction.Rotate270;
					break;
				// Any other orientation value still goes through FlipRotate with None, so a new
				// bitmap is returned and the input is disposed.
				default:
					action = FlipRotateAction.None;
					break;
			}
			var newImg = img.FlipRotate(action);
			img.Dispose();
			img = newImg;

			return img;
		}

		internal static void SaveInFormat(this GcBitmap img, Stream destStream, ImageFormat imageFormat)
		{
			// MemoryBmp is written as BMP. Formats with no branch here, such as Emf, Wmf or Exif,
			// throw NotSupportedException.
			if (imageFormat.Equals(ImageFormat.Bmp) || imageFormat.Equals(ImageFormat.MemoryBmp))
				img.SaveAsBmp(destStream);
			else if (imageFormat.Equals(ImageFormat.Gif))
				img.SaveAsGif(destStream);
			else if (imageFormat.Equals(ImageFormat.Icon))
				img.SaveAsIco(destStream);
			else if (imageFormat.Equals(ImageFormat.Jpeg))
				img.SaveAsJpeg(destStream, null, 100);
			else if (imageFormat.Equals(ImageFormat.Png))
				img.SaveAsPng(destStream);
			else if (imageFormat.Equals(ImageFormat.Tiff))
				img.SaveAsTiff(destStream);
			else
				throw new NotSupportedException($"Image format \"{imageFormat}\" is not supported.");
		}

		internal static bool IsMetafile(this ImageFormat format)
		{
			// Compares Guids rather than instances, so any ImageFormat built with the WMF or EMF
			// Guid counts as a metafile.
			return format.Guid == ImageFormat.Wmf.Guid || format.Guid == ImageFormat.Emf.Guid;
		}
	}
}
