namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Media.Imaging;
	using System.IO;

	using mq = System.Windows.Media;
	using mp = System.Windows.Point;

	internal static class ImageExtensions
	{
		#region Methods Internal

		public static BitmapImage ToBitmapImage(this Image image)
		{
			using (var ms = new MemoryStream())
			{
				var format = image.RawFormat;
				// An in-memory bitmap has no encoder to save with, so it is written as PNG
				// instead.
				if (format.Guid == ImageFormat.MemoryBmp.Guid)
				{
					format = ImageFormat.Png;
				}

				image.Save(ms, format);

				ms.Position = 0;

				var bitmap = new BitmapImage();
				bitmap.BeginInit();
				// OnLoad reads all pixels during EndInit, so the bitmap stays usable after the
				// stream is disposed on return.
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.StreamSource = ms;
				bitmap.EndInit();
				return bitmap;
			}
		}

		#endregion Methods Internal
	}
}
