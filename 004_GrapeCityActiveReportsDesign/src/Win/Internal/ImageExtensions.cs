/*
 * Copies an image with a colour made transparent, or rotates and flips an image in place so its
 * pixels match the EXIF orientation tag. Each copy is a new Bitmap for the caller to dispose, and
 * the source image is left unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ImageExtensions
	{
		public static Bitmap MakeTransparentCopy(this Image image)
		{
			var bitmap = new Bitmap(image);
			bitmap.MakeTransparent();
			return bitmap;
		}

		public static Bitmap MakeTransparentCopy(this Image image, Color color)
		{
			var bitmap = new Bitmap(image);
			bitmap.MakeTransparent(color);
			return bitmap;
		}

		public static void ApplyExifOrientation(this Image image)
		{
			var idx = Array.IndexOf(image.PropertyIdList, 0x0112); // https://docs.microsoft.com/en-us/dotnet/api/system.drawing.imaging.propertyitem.id?view=netframework-4.7.2#System_Drawing_Imaging_PropertyItem_Id
			if(idx <= -1) //Orientation tag is absent
				return;
			// Only the first byte of the tag value is read. Values outside 1 to 8 leave both the
			// image and the tag untouched. A value of 1 needs no turn, but the tag is still
			// removed.
			var orientation = image.GetPropertyItem(0x0112).Value[0];
			if(orientation < 1 || orientation > 8)
				return;
			switch(orientation)
			{
				case 2: // https://docs.microsoft.com/en-us/dotnet/api/system.drawing.rotatefliptype?view=netframework-4.7.2
					image.RotateFlip(RotateFlipType.RotateNoneFlipX);
					break;

				case 3:
					image.RotateFlip(RotateFlipType.RotateNoneFlipXY);
					break;

				case 4:
					image.RotateFlip(RotateFlipType.RotateNoneFlipY);
					break;

				case 5:
					image.RotateFlip(RotateFlipType.Rotate90FlipX);
					break;

				case 6:
					image.RotateFlip(RotateFlipType.Rotate90FlipNone);
					break;

				case 7:
					image.RotateFlip(RotateFlipType.Rotate90FlipY);
					break;

				case 8:
					image.RotateFlip(RotateFlipType.Rotate270FlipNone);
					break;
			}
			// Removing the tag keeps a second call, or a later reader of the saved image, from
			// applying the turn again.
			image.RemovePropertyItem(0x0112);
		}
	}
}
