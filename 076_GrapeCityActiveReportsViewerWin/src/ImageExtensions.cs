using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// Rotates or flips the image in place to match its EXIF orientation tag, then removes the tag
    /// so it isn't applied twice.
    /// </summary>
    internal static class ImageExtensions
    {
        // see https://stackoverflow.com/a/7879160
        public static void ApplyExifOrientation(this Image image)
        {
            // Check if image is contain exif data
            if (Array.IndexOf(image.PropertyIdList, 0x0112 /*PropertyTagOrientation*/) <= -1)
                return;

            // Only the first byte of the value is read. Anything outside 1 to 8 leaves both the
            // image and the tag unchanged.
            var orientation = image.GetPropertyItem(0x0112).Value[0];
            // Return if the value returned is not valid
            if (orientation < 1 || orientation > 8)
                return;

            // Value 1 needs no transform and falls through, but the tag is still removed.
            switch (orientation)
            {
                case 2:
                    image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    break;
                case 3:
                    image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case 4:
                    image.RotateFlip(RotateFlipType.Rotate180FlipX);
                    break;

                case 5:
                    image.RotateFlip(RotateFlipType.Rotate90FlipX);
                    break;

                case 6:
                    image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;

                case 7:
                    image.RotateFlip(RotateFlipType.Rotate270FlipX);
                    break;

                case 8:
                    image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
            }

            // This EXIF has now accounted for any rotation, so we can reset the orientation flag.
            image.RemovePropertyItem(0x0112 /*PropertyTagOrientation*/);
        }
    }
}
