/*
 * Writes System.Drawing images into a stream, keeping WMF/EMF content as a metafile when the
 * process is fully trusted and writing PNG otherwise, and wraps the result as the document's
 * internal image type. Metafile output replays the source image into a new Metafile bound to the
 * stream, using a throwaway 1x1 bitmap as the reference device context.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;

namespace GrapeCity.ActiveReports.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class ImageStreamExtensions
	{
		/// <summary>
		/// Shared with DocumentBase, so metafile creation here never overlaps other work guarded by
		/// that object.
		/// </summary>
		private static readonly object MetafileLockObject = Core.Document.DocumentBase<Core.Document.Page>.MetafileLockObject;

		#region basic

		private const float DefaultResolution = 96f;

		private static bool IsMetafile(this ImageFormat imageFormat)
		{
			return imageFormat.Guid == ImageFormat.Wmf.Guid || imageFormat.Guid == ImageFormat.Emf.Guid;
		}
		#endregion

		#region save

		/// <summary>
		/// Returns the format actually written, which can differ from RawFormat: a partially
		/// trusted metafile, or a MemoryBmp image built in memory, is written as PNG.
		/// </summary>
		internal static ImageFormat SaveToStream(this Image image, Stream stream)
		{
			var organizeImageFormat = image.RawFormat;
			if (organizeImageFormat.IsMetafile())
			{
				if (IsFullTrust)
				{
					return SaveAsMetafile(image, stream);
				}
				organizeImageFormat = ImageFormat.Png;
			}
			if (organizeImageFormat.Guid == ImageFormat.MemoryBmp.Guid)
			{
				organizeImageFormat = ImageFormat.Png;
			}
			image.Save(stream, organizeImageFormat);
			return organizeImageFormat;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static ImageFormat SaveAsMetafile(Image image, Stream stream)
		{
			lock (MetafileLockObject)
			{
				// The 1x1 bitmap only supplies a reference device context; CreateMetafile takes
				// its HDC, which must be released after drawing and before the graphics is
				// disposed.
				using (var temporaryImage = new Bitmap(1, 1))
				using (var temporaryGraphics = Graphics.FromImage(temporaryImage))
				{
					var metaFile = CreateMetafile(stream, temporaryGraphics, image);
					using (var metaFileGraphics = Graphics.FromImage(metaFile))
					{
						metaFileGraphics.DrawImageUnscaled(image, Point.Empty);
					}
					temporaryGraphics.ReleaseHdc();
					return metaFile.RawFormat;
				}
			}
		}
		#endregion

		#region trust
		private static bool? _isFullTrust;

		private static bool IsFullTrust
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (_isFullTrust.HasValue)
					return _isFullTrust.Value;
				// Only a SecurityException is cached; a successful demand returns IsFullyTrusted
				// without storing it, so the demand runs again on the next read.
				try
				{
					new PermissionSet(PermissionState.Unrestricted).Demand();
					return AppDomain.CurrentDomain.IsFullyTrusted;
				}
				catch (SecurityException)
				{
					_isFullTrust = false;
				}
				return _isFullTrust.Value;
			}
		}
		#endregion

		#region Metafile

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Image CreateMetafile(Stream dataStream, Graphics g, Image image)
		{
			var imageFormat = image.RawFormat.Guid;

			if (imageFormat.CompareTo(ImageFormat.Emf.Guid) == 0)
			{
				return new Metafile(dataStream, g.GetHdc(), new RectangleF(PointF.Empty, image.PhysicalDimension), MetafileFrameUnit.GdiCompatible, EmfType.EmfPlusDual);
			}

			var xDpi = g.DpiX;
			var yDpi = g.DpiY;
			// EMF sources keep their physical size in GDI-compatible units; others get a pixel
			// frame scaled to the reference DPI, and a zero resolution counts as 96. Example: 200
			// x 100 at 300 DPI on a 96 DPI reference gives 64 x 32.
			var xRes = image.HorizontalResolution == 0 ? DefaultResolution : image.HorizontalResolution;
			var yRes = image.VerticalResolution == 0 ? DefaultResolution : image.VerticalResolution;

			return new Metafile(dataStream, g.GetHdc(), new RectangleF(PointF.Empty, new SizeF(xDpi * image.Size.Width / xRes, yDpi * image.Size.Height / yRes)), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
		}
		#endregion

		#region Internal

		public static Document.Drawing.Image ToInternalImage(this Image image)
		{
			using (var ms = new MemoryStream())
			{
				SaveToStream(image, ms);
				return Document.Drawing.Image.FromStream(ms);
			}
		}
		#endregion
	}
}
