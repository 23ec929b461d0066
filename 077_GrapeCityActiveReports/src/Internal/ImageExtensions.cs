/*
 * Writes System.Drawing images to streams and wraps them as document images. SaveToStream keeps
 * WMF/EMF images as metafiles only when the process is fully trusted, and otherwise re-encodes
 * them as PNG. Metafile writing goes through SaveAsMetafile and CreateMetafile under a lock shared
 * with DocumentBase. ToInternalImage routes every conversion through SaveToStream.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal static class ImageExtensions
    {
        /// <summary>
        /// Fallback DPI used when an image reports a resolution of zero, which keeps the size
        /// calculation from dividing by zero.
        /// </summary>
        private const float DefaultResolution = 96f;

        /// <summary>
        /// Shares DocumentBase's lock, so metafile creation here is serialized with the document's
        /// own metafile work.
        /// </summary>
        private static readonly object MetafileLockObject = DocumentBase<Core.Document.Page>.MetafileLockObject;

        /// <summary>
        /// Caches the trust check; only a failed demand stores a value here.
        /// </summary>
        private static bool? _isFullTrust;

        private static bool IsMetafile(this ImageFormat format) =>
            format.Guid == ImageFormat.Wmf.Guid || format.Guid == ImageFormat.Emf.Guid;

        /// <summary>
        /// Returns the format actually written, which can differ from RawFormat. A metafile without
        /// full trust, and an in-memory bitmap (which has no encoder of its own), are both written
        /// as PNG.
        /// </summary>
        internal static ImageFormat SaveToStream(this Image image, Stream stream)
        {
            var format = image.RawFormat;
            if (format.IsMetafile())
            {
                if (IsFullTrust)
                    return image.SaveAsMetafile(stream);

                format = ImageFormat.Png;
            }

            if (format.Guid == ImageFormat.MemoryBmp.Guid)
                format = ImageFormat.Png;

            image.Save(stream, format);

            return format;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ImageFormat SaveAsMetafile(this Image image, Stream stream)
        {
            lock (MetafileLockObject)
            {
                // there is no method to create a metafile-based graphics context. We create a bitmap-based one 
                // to create an empty metafile and draw on it
                // see https://msdn.microsoft.com/en-us/library/3k2hfeaz(v=vs.110).aspx
                using (var bmp = new Bitmap(1, 1))
                using (var g1 = Graphics.FromImage(bmp))
                {
                    // The new metafile records into the stream using g1's device context as its
                    // reference.
                    var mf = CreateMetafile(stream, g1, image);
                    using (var g2 = Graphics.FromImage(mf))
                        g2.DrawImageUnscaled(image, Point.Empty);

                    // CreateMetafile took g1's HDC via GetHdc, so it must be released before g1 is
                    // disposed; g2 is disposed first so the drawing is finished by then.
                    g1.ReleaseHdc();

                    return mf.RawFormat;
                }
            }
        }

        private static bool IsFullTrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_isFullTrust.HasValue)
                    return _isFullTrust.Value;
                try
                {
                    new PermissionSet(PermissionState.Unrestricted).Demand();
                    // A successful demand is not cached, so later calls run the check again.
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
            var guid = image.RawFormat.Guid;

            // An EMF source keeps its physical dimensions, expressed in GDI-compatible frame
            // units.
            if (guid.CompareTo(ImageFormat.Emf.Guid) == 0)
                return new Metafile(dataStream, g.GetHdc(), new RectangleF(PointF.Empty, image.PhysicalDimension),
                    MetafileFrameUnit.GdiCompatible, EmfType.EmfPlusDual);

            var hResolution = g.DpiX;
            var vResolution = g.DpiY;

            // For a non-EMF source, the pixel frame is rescaled from the image DPI to the
            // reference DPI; for example, 200 px at 72 DPI with a 96 DPI context gives 200 × 96 /
            // 72 ≈ 266.7 px.
            var imgHorRes = image.HorizontalResolution == 0 ? DefaultResolution : image.HorizontalResolution;
            var imgVertRes = image.VerticalResolution == 0 ? DefaultResolution : image.VerticalResolution;

            return new Metafile(
                dataStream,
                g.GetHdc(),
                new RectangleF(PointF.Empty, new SizeF(hResolution * image.Size.Width / imgHorRes, vResolution * image.Size.Height / imgVertRes)),
                MetafileFrameUnit.Pixel,
                EmfType.EmfPlusDual);
        }

        public static Document.Drawing.Image ToInternalImage(this Image image)
        {
            using MemoryStream stream = new();
            image.SaveToStream(stream);
            return Document.Drawing.Image.FromStream(stream);
        }
    }
}
