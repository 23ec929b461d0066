/*
 * Normalizes report images before they are drawn. A JPEG whose EXIF orientation is not normal is
 * first re-encoded upright. Then, for the full instance, PNG, JPEG, GIF, BMP and SVG pass through
 * unchanged, and any other MIME type goes to a metafile converter that is fetched lazily on
 * Windows. The two shared instances differ only in whether that second stage runs. A null info or
 * stream yields an empty ImageInfo, and so does any exception raised in the metafile stage.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    /// <exclude/>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class ImageConverterService : IImageConverterService
    {
        /// <summary>
        /// Convert compares MIME types against these with exact string equality, so a value such as
        /// "image/jpg" is not treated as JPEG and falls through to the metafile stage.
        /// </summary>
        static class MimeTypes
        {
            public const string MimeBitmap = "image/bmp";
            public const string MimeGif = "image/gif";
            public const string MimePng = "image/png";
            public const string MimeJpeg = "image/jpeg";
            public const string MimeSvgXml = "image/svg+xml";
            public const string MimeWmf = "image/wmf";
            public const string MimeEmf = "image/emf";
            public const string MimeXWmf = "image/x-wmf";
            public const string MimeXEmf = "image/x-emf";
        }

        const float DefaultResolution = 96f;
        /// <summary>
        /// Stays null until the first metafile conversion on Windows and is reused after that; on
        /// other platforms it stays null, so Convert returns the image unchanged.
        /// </summary>
        IImageConverterService _emfConverter;

        enum ConverterTypeEnum { Full, SkipMetafile }
        ConverterTypeEnum _converterType;

        public static readonly IImageConverterService Instance = new ImageConverterService(ConverterTypeEnum.Full);
        public static readonly IImageConverterService InstanceSkipMetafile = new ImageConverterService(ConverterTypeEnum.SkipMetafile);

        private ImageConverterService(ConverterTypeEnum type)
        {
            _converterType = type;
        }

        ImageInfo IImageConverterService.Convert(ImageInfo info)
        {
            if (info == null || info.Stream == null)
                return new ImageInfo();

            // Runs before the mode check, so both instances correct JPEG orientation; a re-encoded
            // result keeps the JPEG type and therefore returns at the pass-through check.
            info = ApplyExifRotation(info);

            if(_converterType == ConverterTypeEnum.SkipMetafile)
                return info;

            if (info.MimeType == MimeTypes.MimePng || info.MimeType == MimeTypes.MimeJpeg || info.MimeType == MimeTypes.MimeGif || info.MimeType == MimeTypes.MimeBitmap || info.MimeType == MimeTypes.MimeSvgXml)
                return info;

            try
            {
                if(ReportUtilities.IsWindows && _emfConverter == null)
                    _emfConverter = GrapeCity.ActiveReports.Tools.WinCoreTools.GetEmfConverter();
                return _emfConverter?.Convert(info) ?? info;
            }
            catch(Exception)
            {
                return new ImageInfo();
            }
        }

        static ImageInfo ApplyExifRotation(ImageInfo info)
        {
            // The finally block rewinds the incoming stream on every path, including the early
            // non-JPEG return, so the caller can read it again from the start.
            try
            {
                if (info.MimeType != MimeTypes.MimeJpeg)
                    return info;
                var orientation = Rendering.Image.ImageHelper.GetExifOrientation(info.Stream);
                info.Stream.Position = 0;
                if(orientation == null || orientation == ImageHelper.JpegExifOrientation.Normal)
                    return info;
                // FixRotation may return a new bitmap; the using block disposes whichever bitmap
                // results, and the upright image is written to a fresh stream at quality 100.
                using(var bmp = BitmapRotationHelper.LoadUsingGcDoc(info.Stream).FixRotation())
                {
                    var stream = new MemoryStream();
                    bmp.SaveAsJpeg(stream, null, 100);
                    stream.Position = 0;
                    return new ImageInfo(stream, MimeTypes.MimeJpeg);
                }
            }
            finally { info.Stream.Position = 0; }
        }
    }
}
