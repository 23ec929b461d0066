/*
 * Loads images into GcBitmap and rewrites their pixels upright according to the EXIF orientation
 * tag, so images display correctly without relying on metadata.
 */
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Imaging.Exif;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class GcBitmapExtensions
    {
        internal static GcBitmap LoadUsingGcDoc(Stream imageStream)
        {
            GcBitmap bitmap = new GcBitmap();
            bitmap.ApplyLicenseKey("<license-key>");

            bitmap.Load(imageStream, 0);

            return bitmap;
        }

        /// <summary>
        /// Returns the input unchanged when there is no EXIF profile or the orientation is
        /// undefined; otherwise it returns a new bitmap and disposes the input, so callers must use
        /// only the returned value.
        /// </summary>
        internal static GcBitmap FixRotation(this GcBitmap image)
        {
            if (image.ExifProfile == null) return image;
            var orientation = image.ExifProfile.Orientation;
            if (orientation == ExifOrientation.Undefined) return image;
            FlipRotateAction rot;
            switch (orientation)
            {
                // TopLeft is already upright, yet it still goes through FlipRotate with None,
                // producing a copy and disposing the original.
                case ExifOrientation.TopLeft: rot = FlipRotateAction.None; break;
                case ExifOrientation.TopRight: rot = FlipRotateAction.FlipHorizontal; break;
                case ExifOrientation.BottomRight: rot = FlipRotateAction.Rotate180; break;
                case ExifOrientation.BottomLeft: rot = FlipRotateAction.FlipVertical; break;
                case ExifOrientation.LeftTop: rot = FlipRotateAction.Transpose; break;
                case ExifOrientation.RightTop: rot = FlipRotateAction.RotateCW; break;
                case ExifOrientation.RightBottom: rot = FlipRotateAction.Transverse; break;
                // Any other orientation value is undone by a counter-clockwise rotation.
                default: rot = FlipRotateAction.RotateCCW; break;

            }
            var fixedImage = image.FlipRotate(rot);
            image.Dispose();
            image = fixedImage;
            return image;
        }
    }
}
