/*
 * Loads images into GcBitmap and turns an EXIF orientation into the matching flip or rotation so
 * the pixels appear upright. LoadUsingGcDoc reads from the stream's current position, and the
 * result of FixRotation then replaces the loaded bitmap.
 */
using System.IO;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Imaging.Exif;

namespace GrapeCity.ActiveReports.Internal
{
    static class BitmapRotationHelper
    {
        internal static GcBitmap LoadUsingGcDoc(Stream stm)
        {
            var img = new GcBitmap();
            img.ApplyLicenseKey("YOUR_LICENSE_KEY");
            img.Load(stm);
            return img;
        }

        internal static GcBitmap FixRotation(this GcBitmap img)
        {
            // Without an EXIF profile, or with an Unspecified orientation, the same bitmap is
            // returned untouched.
            if(img.ExifProfile == null)
                return img;

            var orientation = img.ExifProfile.Orientation;
            if(orientation == ExifOrientation.Unspecified)
                return img;
            FlipRotateAction action;
            switch(orientation)
            {
                case ExifOrientation.TopRight: action = FlipRotateAction.FlipHorizontal; break;
                case ExifOrientation.BottomRight: action = FlipRotateAction.Rotate180_FlipNone; break;
                case ExifOrientation.BottomLeft: action = FlipRotateAction.FlipVertical; break;
                case ExifOrientation.LeftTop: action = FlipRotateAction.Transpose; break;
                case ExifOrientation.RightTop: action = FlipRotateAction.Rotate90_FlipNone; break;
                case ExifOrientation.RightBottom: action = FlipRotateAction.Transverse; break;
                case ExifOrientation.LeftBottom: action = FlipRotateAction.Rotate270_FlipNone; break;
                // TopLeft and any unlisted value map to no transform, yet they still produce a
                // copy.
                default: action = FlipRotateAction.RotateNone_FlipNone; break;
            }

            // The input is disposed once the transformed copy exists, so callers must use only the
            // returned bitmap.
            var im2 = img.FlipRotate(action);
            img.Dispose();
            img = im2;
            return img;
        }
    }
}
