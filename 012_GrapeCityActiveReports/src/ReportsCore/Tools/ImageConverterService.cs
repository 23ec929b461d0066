/*
 * Prepares image streams for rendering by applying or dropping their EXIF orientation and then,
 * for the export instance, converting any format other than PNG, JPEG, GIF or SVG. Both Convert
 * entry points follow the same order. They check for null, call ApplyExifRotation, and return
 * early for the viewer instance or a format that passes through. Only then do they handle
 * metafiles through a Windows-only converter, or re-encode the image as PNG through GcBitmap. The
 * two static instances differ only in converter type, and each keeps its own lazily created
 * metafile converter. Any exception during conversion yields an empty ImageInfo.
 */
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Image;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Documents.Imaging;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Processing = GrapeCity.ActiveReports.Rendering.Image.ImageHelper;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
  /// <summary>
  /// Converts images to a format supported for rendering and applies the EXIF orientation.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ImageConverterService : IImageConverterServiceEx, IImageConverterService
  {
    private const string MimeGif = "image/gif";
    private const string MimePng = "image/png";
    private const string MimeJpeg = "image/jpeg";
    private const string MimeSvgXml = "image/svg+xml";

    private const string MimeWmf = "image/wmf";
    private const string MimeEmf = "image/emf";
    private const string MimeXWmf = "image/x-wmf";
    private const string MimeXEmf = "image/x-emf";

    /// <summary>
    /// Image converter service instance for <see cref="ConverterTypeEnum.Export"/>.
    /// </summary>
    public static readonly IImageConverterService InstanceExport = new ImageConverterService(ConverterTypeEnum.Export);
    /// <summary>
    /// Image converter service instance for <see cref="ConverterTypeEnum.Viewer"/>.
    /// </summary>
    public static readonly IImageConverterService InstanceViewer = new ImageConverterService(ConverterTypeEnum.Viewer);

    /// <summary>
    /// Created on the first conversion on Windows and reused afterwards. It stays null on other
    /// platforms, so metafiles there convert to an empty ImageInfo.
    /// </summary>
    private IImageConverterService _emfConverter;
    private readonly ConverterTypeEnum _converterType;
    private ImageConverterService(ConverterTypeEnum converterType)
    {
      _converterType = converterType;
    }

    ImageInfo IImageConverterService.Convert(ImageInfo imageInfo)
    {
      if (imageInfo == null || imageInfo.Stream == null)
      {
        return new ImageInfo();
      }

      // This overload always applies the EXIF orientation.
      imageInfo = ApplyExifRotation(imageInfo, true);

      if (_converterType == ConverterTypeEnum.Viewer)
      {
        return imageInfo;
      }

      if (imageInfo.MimeType == MimePng ||
          imageInfo.MimeType == MimeJpeg ||
          imageInfo.MimeType == MimeGif ||
          imageInfo.MimeType == MimeSvgXml)
      {
        return imageInfo;
      }
      var isMetafile = imageInfo.MimeType == MimeEmf ||
                       imageInfo.MimeType == MimeXEmf ||
                       imageInfo.MimeType == MimeWmf ||
                       imageInfo.MimeType == MimeXWmf;
      try
      {
        if(ReportUtilities.IsWindows && _emfConverter == null)
        {
          _emfConverter = WinCoreTools.GetEmfConverter();
        }
        if (isMetafile)
        {
          return _emfConverter?.Convert(imageInfo) ?? new ImageInfo();
        }

        // When the Windows converter exists, it handles every format that does not pass through,
        // not just metafiles. Without it, the image is re-encoded as PNG.
        return _emfConverter?.Convert(imageInfo) ?? Convert(imageInfo);
      }
      catch (Exception)
      {
        return new ImageInfo();
      }
    }

    ImageInfo IImageConverterServiceEx.Convert(ImageInfo imageInfo, ImageConversionSettings imageSetting)
    {
      if (imageInfo == null || imageInfo.Stream == null)
      {
        return new ImageInfo();
      }

      // Here the settings decide whether the orientation is applied or only its tag is reset; in
      // both cases, an image that had a non-normal orientation comes back as JPEG.
      imageInfo = ApplyExifRotation(imageInfo, imageSetting.ApplyExifOrientation);

      if (_converterType == ConverterTypeEnum.Viewer)
      {
        return imageInfo;
      }

      if (imageInfo.MimeType == MimePng ||
          imageInfo.MimeType == MimeJpeg ||
          imageInfo.MimeType == MimeGif ||
          imageInfo.MimeType == MimeSvgXml)
      {
        return imageInfo;
      }
      var isMetafile = imageInfo.MimeType == MimeEmf ||
                       imageInfo.MimeType == MimeXEmf ||
                       imageInfo.MimeType == MimeWmf ||
                       imageInfo.MimeType == MimeXWmf;
      try
      {
        if (ReportUtilities.IsWindows && _emfConverter == null)
        {
          _emfConverter = WinCoreTools.GetEmfConverter();
        }

        if (isMetafile)
        {
          return _emfConverter?.Convert(imageInfo) ?? new ImageInfo();
        }

        // Unlike the other overload, formats that are not metafiles are always re-encoded by
        // GcBitmap, even when the Windows converter exists.
        return Convert(imageInfo);
      }
      catch (Exception)
      {
        return new ImageInfo();
      }
    }

    private static ImageInfo Convert(ImageInfo imageInfo)
    {
      using (var gcBitmap = new GcBitmap())
      {
        gcBitmap.ApplyLicenseKey(GcBitmapHelper.LicenseKey);
        gcBitmap.Load(imageInfo.Stream);
        // Rewinds the source stream after decoding so the caller can read it again.
        imageInfo.Stream.Position = 0;
        var memStream = new MemoryStream();
        gcBitmap.SaveAsPng(memStream);
        memStream.Position = 0;
        return new ImageInfo(memStream, MimePng);
      }
    }

    private static ImageInfo ApplyExifRotation(ImageInfo imageInfo, bool applyExifOrientation)
    {
      try
      {
        // An empty or fully consumed stream is returned as it is, and the finally block still
        // rewinds it.
        if (imageInfo.Stream.Position >= imageInfo.Stream.Length)
        {
          return imageInfo;
        }
        var exifOrientation = Processing.GetExifOrientation(imageInfo.Stream);
        imageInfo.Stream.Position = 0;
        if (!exifOrientation.HasValue || exifOrientation == Processing.JpegExifOrientation.Normal)
        {
          return imageInfo;
        }

        // Only images whose EXIF orientation is present and not Normal are decoded and re-saved as
        // JPEG at quality 100, whatever their original format. The using block disposes whichever
        // bitmap FixRotation returns.
        using (var gcBitmap = GcBitmapHelper.LoadUsingGcDoc(imageInfo.Stream).FixRotation(applyExifOrientation))
        {
          var memStream = new MemoryStream();
          gcBitmap.SaveAsJpeg(memStream, null, 100);
          memStream.Position = 0;
          return new ImageInfo(memStream, MimeJpeg);
        }
      }
      finally
      {
        imageInfo.Stream.Position = 0;
      }
    }

    private enum ConverterTypeEnum
    {
      Export,
      Viewer
    }
  }
}
