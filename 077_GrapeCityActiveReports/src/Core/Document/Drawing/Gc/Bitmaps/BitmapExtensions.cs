/*
 * Extension helpers around GcBitmap. LoadBitmap decodes a stream into a new bitmap.
 * ApplyExifOrientation either turns the pixels upright from the EXIF Orientation tag or returns a
 * copy stripped of EXIF data. SaveToStream encodes by choosing a GcBitmap save method from the
 * ImageFormat. IsVectorFormat tells Wmf and Emf apart from other formats. The methods share no
 * state.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc.Bitmaps
{
	using System;
	using System.ComponentModel;
	using GrapeCity.Documents.Imaging;
	using GrapeCity.Documents.Imaging.Exif;
	using ImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class BitmapExtensions
	{
		internal static GcBitmap LoadBitmap(System.IO.Stream content)
		{
			GcBitmap gcBitmap = new GcBitmap();
			gcBitmap.ApplyLicenseKey("YOUR-LICENSE-KEY");

			gcBitmap.Load(content);

			return gcBitmap;
		}

		// Exif orientation support
		internal static GcBitmap ApplyExifOrientation(this GcBitmap source, bool autoOrient)
		{
			// With no EXIF data or an undefined orientation, the same instance is returned rather
			// than a copy, so callers cannot rely on getting a separate bitmap.
			if (source.ExifProfile == null)
			{
				return source;
			}

			var orientation = source.ExifProfile.Orientation;
			if (orientation == ExifOrientation.Undefined)
			{
				return source;
			}

			if (!autoOrient)
			{
				// cloned image
				var cloned = source.Clone(false, false);
				// The copy then carries no orientation tag, while the source keeps its profile.
				cloned.ExifProfile = null;
				return cloned;
			}

			FlipRotateAction action;

			// Each orientation maps to the flip or rotation that undoes it. TopLeft is already
			// upright yet still passes through FlipRotate with Rotate0, and any value not listed,
			// such as LeftBottom, gets Rotate270.
			switch (orientation)
			{
				case ExifOrientation.TopLeft:
					action = FlipRotateAction.Rotate0;
					break;
				case ExifOrientation.TopRight:
					action = FlipRotateAction.FlipX;
					break;
				case ExifOrientation.BottomRight:
					action = FlipRotateAction.Rotate180;
					break;
				case ExifOrientation.BottomLeft:
					action = FlipRotateAction.FlipY;
					break;
				case ExifOrientation.LeftTop:
					action = FlipRotateAction.Rotate270FlipX;
					break;
				case ExifOrientation.RightTop:
					action = FlipRotateAction.Rotate90;
					break;
				case ExifOrientation.RightBottom:
					action = FlipRotateAction.Rotate90FlipX;
					break;
				default:
					action = FlipRotateAction.Rotate270;
					break;
			}
			var rv = source.FlipRotate(action);
			return rv;
		}

		internal static void SaveToStream(this GcBitmap gcBitmap, System.IO.Stream outStream, ImageFormat imageFormat)
		{
			// Formats are tested in order and the first match returns; Bmp and MemoryBmp both
			// encode as BMP.
			if (imageFormat.Equals(ImageFormat.Bmp) || imageFormat.Equals(ImageFormat.MemoryBmp))
			{
				gcBitmap.SaveAsBmp(outStream);
				return;
			}
			if (imageFormat.Equals(ImageFormat.Gif))
			{
				gcBitmap.SaveAsGif(outStream);
				return;
			}
			if (imageFormat.Equals(ImageFormat.Icon))
			{
				gcBitmap.SaveAsIco(outStream, null);
				return;
			}
			if (imageFormat.Equals(ImageFormat.Jpeg))
			{
				gcBitmap.SaveAsJpeg(outStream, null, 100);
				return;
			}
			if (imageFormat.Equals(ImageFormat.Png))
			{
				gcBitmap.SaveAsPng(outStream);
				return;
			}
			if (imageFormat.Equals(ImageFormat.Tiff))
			{
				gcBitmap.SaveAsTiff(outStream);
				return;
			}
			// Any other format, such as the vector ones IsVectorFormat recognizes, ends here.
			throw new NotSupportedException(string.Format("Image format \"{0}\" is not supported.", imageFormat));
		}

		internal static bool IsVectorFormat(this ImageFormat imageFormat)
		{
			// Compares by Guid, so any ImageFormat instance carrying the Wmf or Emf Guid counts as
			// vector.
			return imageFormat.Guid == ImageFormat.Wmf.Guid || imageFormat.Guid == ImageFormat.Emf.Guid;
		}
	}
}
