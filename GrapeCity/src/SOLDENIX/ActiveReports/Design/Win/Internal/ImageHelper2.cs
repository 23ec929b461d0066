using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Image helpers of the designer's lists and menus. Written from its callers (declared in no
	/// file of the tree).
	/// </summary>
	internal static class ImageHelper2
	{
		/// <summary>
		/// A copy of the image whose background color (the color of its lower left pixel, as
		/// <see cref="Bitmap.MakeTransparent()"/> takes it) is transparent; null for no image.
		/// </summary>
		public static Bitmap MakeTransparentCopy(Image image)
		{
			if (image == null)
				return null;
			var copy = new Bitmap(image);
			copy.MakeTransparent();
			return copy;
		}

		/// <summary>
		/// A copy of the image whose pixels of the given color are transparent; null for no image.
		/// </summary>
		public static Bitmap MakeTransparentCopy(Image image, Color transparentColor)
		{
			if (image == null)
				return null;
			var copy = new Bitmap(image);
			copy.MakeTransparent(transparentColor);
			return copy;
		}
	}
}
