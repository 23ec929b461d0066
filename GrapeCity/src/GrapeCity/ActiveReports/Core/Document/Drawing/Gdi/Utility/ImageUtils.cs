/*
 * Loads, orients and serializes GDI+ images for the report document. Resource images are copied
 * into a memory stream, and their EXIF orientation is applied in place. ImageToStream is the
 * writer behind ToSection and ToByteArray, and it returns the format it actually wrote. A metafile
 * target is recorded as EMF under full trust and becomes PNG otherwise; a metafile source is
 * rasterized by MetafileSaver, and MemoryBmp becomes PNG. Recording holds the document's metafile
 * lock.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ImageUtils
	{
		/// <summary>
		/// This is the same object as DocumentBase&lt;Page&gt;.MetafileLockObject, so recording
		/// here is serialized with any code that locks it there.
		/// </summary>
		private static readonly object MetafileLockObject = DocumentBase<Page>.MetafileLockObject;
		private const float DefaultResolution = 96;
		private const int ExifOrientationTagId = 0x0112; // 274;

		private static bool? __isFullTrust;

		public static Image FixRotation(this Image image)
		{
			return image.FixRotationInternal(out _);
		}

		/// <summary>
		/// Reads the first byte of the EXIF orientation tag. Values 1 to 8 set changed and rotate
		/// or flip the image in place, and the tag is then removed so a second call does nothing.
		/// For example, 6 applies a 90° clockwise turn, while 1 changes no pixels.
		/// </summary>
		internal static Image FixRotationInternal(this Image image, out bool changed)
		{
			changed = false;
			if (Array.IndexOf(image.PropertyIdList, ExifOrientationTagId) <= -1)
				return image;

			var orientation = image.GetPropertyItem(ExifOrientationTagId).Value[0];
			if (orientation < 1 || 8 < orientation) 
				return image;

			changed = true;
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

			image.RemovePropertyItem(ExifOrientationTagId);

			return image;
		}

		public static Image LoadImage(this ResourcedCanvasItem rci)
		{
			// The data is copied into a memory stream that stays open for the lifetime of the
			// returned Image, since the Image may still depend on its stream.
			using (var dataStream = rci.GetImageStream())
			{
				var memStream = new MemoryStream();
				dataStream.CopyTo(memStream);
				memStream.Position = 0;
				return Image.FromStream(memStream).FixRotation();
			}
		}

		private static bool IsMetafile(this ImageFormat imageFormat)
			=> imageFormat.Guid == ImageFormat.Wmf.Guid || imageFormat.Guid == ImageFormat.Emf.Guid;

		private static bool IsMetafile(this Image image)
		{
			return image.RawFormat.IsMetafile();
		}

		/// <summary>
		/// Writes through ImageToStream in the image's raw format. The returned format, which may
		/// be PNG, is discarded, and the section image is read from whatever bytes were written.
		/// </summary>
		[Obsolete("Can be removed in the future.")]
		public static GrapeCity.ActiveReports.Document.Drawing.Image ToSection(this Image image)
		{
			using (var mem = new MemoryStream())
			{
				ImageToStream(image, image.RawFormat, mem);
				mem.Position = 0;

				return GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(mem);
			}
		}

		/// <summary>
		/// ImageFromIPictureDataImpl is tried only under full trust on Win32NT. Otherwise, or when
		/// it returns null or throws, BitmapFromIPictureData is used.
		/// </summary>
		public static Image ImageFromIPictureData(this byte[] data)
		{
			var isFullTrust = IsFullTrust;
			if (!isFullTrust)
				return PictureDataBridge.BitmapFromIPictureData(data);

			var isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
			if (!isWindows)
				return PictureDataBridge.BitmapFromIPictureData(data);

			try
			{
				return PictureDataBridge.ImageFromIPictureDataImpl(data) ?? PictureDataBridge.BitmapFromIPictureData(data);
			}
			catch
			{
				// ignored
			}

			return PictureDataBridge.BitmapFromIPictureData(data);
		}

		public static byte[] ToByteArray(this Image image, ImageFormat format)
		{
			using (var cs = new MemoryStream())
			{
				ImageToStream(image, format, cs);
				return cs.ToArray();
			}
		}

		/// <summary>
		/// For example, format Emf without full trust becomes Png. If the image is itself a WMF, it
		/// is then rasterized by MetafileSaver as PNG, and Png is returned.
		/// </summary>
		public static ImageFormat ImageToStream(Image image, ImageFormat format, Stream stream)
		{
			var returnedFormat = format;

			// GDI+ can't save Image in metafile format
			if (returnedFormat.IsMetafile())
			{
				if (IsFullTrust)
					return SaveAsMetafile(image, stream);

				returnedFormat = ImageFormat.Png;
			}

			if (image.IsMetafile())
			{
				// If rasterizing throws, control falls through to image.Save in returnedFormat.
				try
				{
					MetafileSaver.SaveMetafile(image, returnedFormat, stream);
					return returnedFormat;
				}
				catch (Exception)
				{
					bool fullyTrusted = AppDomain.CurrentDomain.IsFullyTrusted;
					// ignore
				}
			}

			// GDI+ can't save Image in MemoryBmp format
			if (returnedFormat.Guid == ImageFormat.MemoryBmp.Guid)
				returnedFormat = ImageFormat.Png;

			image.Save(stream, returnedFormat);
			return returnedFormat;
		}

		/// <summary>
		/// The 1×1 bitmap supplies the reference Graphics whose HDC CreateMetafile takes, so
		/// ReleaseHdc must come after the metafile is created and drawn into. Disposing g1 ends the
		/// recording into stream.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static ImageFormat SaveAsMetafile(Image image, Stream stream)
		{
			lock(MetafileLockObject)
			{
				using var emptyImage = new Bitmap(1, 1);
				using var g = Graphics.FromImage(emptyImage);
				using var mImage = CreateMetafile(stream, g, image);

				using (var g1 = Graphics.FromImage(mImage))
					g1.DrawImageUnscaled(image, Point.Empty);

				g.ReleaseHdc();

				return mImage.RawFormat; //MAKE SURE TO RETURN THE ACTUAL SAVED FORMAT!!!
			}
		}

		/// <summary>
		/// Only a failed demand is stored. Success leaves the field null, so the demand runs again
		/// on each read.
		/// </summary>
		private static bool IsFullTrust
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (__isFullTrust != null)
					return __isFullTrust.Value;

				try
				{
					new PermissionSet(PermissionState.Unrestricted).Demand();
					return AppDomain.CurrentDomain.IsFullyTrusted;
				}
				catch (SecurityException)
				{
					__isFullTrust = false;
					// ignored
				}

				return __isFullTrust.Value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Image CreateMetafile(Stream dataStream, Graphics g, Image image)
		{
			var imageFormat = image.RawFormat;
			var guid = imageFormat.Guid;
			if (guid.CompareTo(ImageFormat.Emf.Guid) == 0)
			{
				return new Metafile(dataStream, g.GetHdc(), new RectangleF(PointF.Empty, image.PhysicalDimension),
					MetafileFrameUnit.GdiCompatible, EmfType.EmfPlusDual);
			}

			// width and height hold the reference DPI, and the pixel frame rescales the image from
			// its own resolution, with 0 read as 96. For example, 300×150 pixels at 300 dpi with a
			// 96 dpi reference gives a 96×48 frame.
			float width = g.DpiX;
			float height = g.DpiY;
			var horizontalResolution = image.HorizontalResolution == 0 ? DefaultResolution : image.HorizontalResolution;
			var verticalResolution = image.VerticalResolution == 0 ? DefaultResolution : image.VerticalResolution;

			return new Metafile(dataStream, g.GetHdc(),
				new RectangleF(PointF.Empty, new SizeF(width * image.Size.Width / horizontalResolution,
					height * image.Size.Height / verticalResolution)),
				MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
		}
	}
}
