/*
 * Loads bitmaps with the GcImaging library and normalizes their EXIF orientation. LoadUsingGcDoc
 * applies a license key before loading from the stream. FixRotation either transforms the pixels
 * to match the EXIF orientation tag or, when told not to apply it, rewrites the tag to TopLeft so
 * viewers do not rotate the image again. Each transform returns a new bitmap and disposes the
 * input. Callers must keep the returned instance and must not reuse the one they passed in.
 */
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Imaging.Exif;
using System.Drawing.Imaging;
using System.IO;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	static class ImageUtils
	{

        internal static GcBitmap LoadUsingGcDoc(Stream stream)
		{
			var gcBitmap = new GcBitmap();
            gcBitmap.ApplyLicenseKey("YOUR-LICENSE-KEY");
            gcBitmap.Load(stream);
			return gcBitmap;
		}

        internal static GcBitmap FixRotation(this GcBitmap gcBitmap, bool applyExifOrientation)
		{
			var exifProfile = gcBitmap.ExifProfile;
			// Without EXIF data the same instance comes back unchanged.
			if (exifProfile == null)
				return gcBitmap;

			if (applyExifOrientation)
			{
				var orientation = exifProfile.Orientation;
				switch (orientation)
				{
					// TopLeft is already upright, so no copy is made.
					case ExifOrientation.TopLeft:
						return gcBitmap;
					case ExifOrientation.TopRight:
                        // FlipRotate returns a new bitmap, so the original is disposed right away
                        // to release its memory.
                        var gcBitmap1 = gcBitmap.FlipRotate(FlipRotateAction.FlipHorizontally);
						gcBitmap.Dispose();
						gcBitmap = gcBitmap1;

						break;
					case ExifOrientation.BottomRight:
                        var gcBitmap2 = gcBitmap.FlipRotate(FlipRotateAction.Flip180);
						gcBitmap.Dispose();
						gcBitmap = gcBitmap2;
						break;
					case ExifOrientation.BottomLeft:
                        var gcBitmap3 = gcBitmap.FlipRotate(FlipRotateAction.FlipVertically);
						gcBitmap.Dispose();
						gcBitmap = gcBitmap3;
						break;
					case ExifOrientation.LeftTop:
                        var gcBitmap4 = gcBitmap.FlipRotate(FlipRotateAction.TransposeThenFlipHorizontally);
						gcBitmap.Dispose();
						gcBitmap = gcBitmap4;
						break;
					case ExifOrientation.RightTop:
                        var gcBitmap5 = gcBitmap.FlipRotate(FlipRotateAction.Rotate90FlipNone);
						gcBitmap.Dispose();
						gcBitmap = gcBitmap5;
						
						break;
					case ExifOrientation.RightBottom:
                        var gcBitmap6 = gcBitmap.FlipRotate(FlipRotateAction.TransposeThenFlipVertically);
						gcBitmap.Dispose();
						gcBitmap = gcBitmap6;
						break;
					case ExifOrientation.LeftBottom:
                        var gcBitmap7 = gcBitmap.FlipRotate(FlipRotateAction.Rotate270FlipNone);
						gcBitmap.Dispose();
						gcBitmap = gcBitmap7;
						break;
					default:
                        // Any other orientation value still goes through FlipRotate with the
                        // enum's default action. The caller gets a new bitmap and the input is
                        // disposed.
                        var gcBitmap8 = gcBitmap.FlipRotate(default(FlipRotateAction));
						gcBitmap.Dispose();
						gcBitmap = gcBitmap8;
						break;
				}
			}
			else
			{
                // The profile is non-null here because of the check above.
                gcBitmap.ExifProfile.Orientation = ExifOrientation.TopLeft;
            }

			return gcBitmap;
		}

	}
}
