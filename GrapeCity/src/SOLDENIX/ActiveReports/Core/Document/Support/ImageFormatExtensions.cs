/*
 * Saves an image in a format that can be read back. Metafiles are re-recorded as metafiles under
 * full trust and otherwise saved as PNG, in-memory bitmaps also become PNG, and other images keep
 * their raw format. The returned value is the format actually written.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal static class ImageFormatExtensions
  {
    private static bool IsMetafile(this System.Drawing.Imaging.ImageFormat format)
    {
      return format.Guid == ImageFormat.Wmf.Guid || format.Guid == ImageFormat.Emf.Guid;
    }

    internal static ImageFormat SaveImageCompatible(this System.Drawing.Image image, Stream stream)
    {
      ImageFormat format = image.RawFormat;
      if (IsMetafile(format))
      {
        if (IsFullTrust)
          return SaveAsMetafile(image, stream);
        format = ImageFormat.Png;
      }

      if (format.Guid == ImageFormat.MemoryBmp.Guid)
      {
        format = ImageFormat.Png;
      }

      image.Save(stream, format);
      return format;
    }

    private const float DefaultResolution = 96;
    private static readonly object MetafileLockObject = GrapeCity.ActiveReports.Core.Document.DocumentBase<GrapeCity.ActiveReports.Core.Document.Page>.MetafileLockObject;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static ImageFormat SaveAsMetafile(System.Drawing.Image image, Stream stream)
    {
      // The lock is shared with the document classes, so metafile recording never overlaps their
      // own metafile work.
      lock (MetafileLockObject)
      {
        // The 1x1 bitmap exists only to supply a Graphics whose device context and DPI serve as
        // the metafile's reference. Its handle is released after drawing.
        using (var b = new Bitmap(1, 1))
        {
          using (var g = Graphics.FromImage(b))
          {
            using (Image newImage = CreateMetafile(stream, g, image))
            {
              using (Graphics newgraph = System.Drawing.Graphics.FromImage(newImage))
              {
                // Drawing into the new metafile records the image into the stream that was passed
                // to CreateMetafile.
                newgraph.DrawImageUnscaled(image, Point.Empty);
              }

              g.ReleaseHdc();
              return newImage.RawFormat;
            }
          }
        }
      }
    }

    private static bool? _isFullTrust = null;

    private static bool IsFullTrust
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (_isFullTrust.HasValue)
        {
          return _isFullTrust.Value;
        }

        // A failed demand caches false. A passing demand returns the app domain's trust flag
        // uncached, so this path runs again on each call.
        try
        {
          var permissionSet = new PermissionSet(PermissionState.Unrestricted);
          permissionSet.Demand();
          return AppDomain.CurrentDomain.IsFullyTrusted;
        }
        catch (SecurityException)
        {
          _isFullTrust = false;
        }

        return _isFullTrust.Value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Image CreateMetafile(Stream dataStream, Graphics g, Image image)
    {
      var imgRawFormat = image.RawFormat.Guid;
      if (imgRawFormat.CompareTo(ImageFormat.Emf.Guid) == 0)
      {
        return new Metafile(dataStream, g.GetHdc(),
          new RectangleF(PointF.Empty, image.PhysicalDimension),
          MetafileFrameUnit.GdiCompatible, EmfType.EmfPlusDual);
      }

      // Non-EMF sources get a pixel frame scaled from the source DPI to the reference DPI, with a
      // zero resolution treated as 96. For example, 200x100 at 72 DPI on a 96 DPI reference gives
      // about 266.7x133.3.
      float destDpiX = g.DpiX, destDpiY = g.DpiY;
      float hRes = (image.HorizontalResolution == 0) ? DefaultResolution : image.HorizontalResolution;
      float vRes = (image.VerticalResolution == 0) ? DefaultResolution : image.VerticalResolution;
      var bounds = new RectangleF(PointF.Empty,
        new SizeF(destDpiX * image.Size.Width / hRes, destDpiY * image.Size.Height / vRes));
      return new Metafile(dataStream, g.GetHdc(),
        bounds,
        MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
    }
  }
}
