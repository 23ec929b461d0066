/*
 * Converts an image stream to one of the allowed formats. GDI+ handles it only when the source
 * format is not allowed and either the source or the first allowed format is WMF or EMF. Every
 * other case goes to a shared Gc converter. The GDI+ path re-encodes into a new MemoryStream and
 * labels it with the format actually written.
 */
using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using Gc = GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using Utils = GrapeCity.ActiveReports.Core.Document.Utility;
using GdiUtils = GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi
{
  public sealed class GdiImageConverterService : IImageConverterService
  {
    private static readonly IImageConverterService GcConverter = new Gc.GcImageConverterService(null);
    public static readonly IImageConverterService Instance = new GdiImageConverterService();

    public ImageData Convert(MemoryStream imageStream, ImageFormat[] allowedFormats, bool fixRotation)
    {
      var rawFormat = Utils.ImageHelper.GetImageFormat(new BinaryReader(imageStream));
      // Sniffing the format reads from the stream, so it is rewound before GDI+ or the Gc
      // converter reads it again.
      imageStream.Position = 0;

      // The first allowed format is the preferred target; an empty array throws here.
      var format = allowedFormats[0];

      if (allowedFormats.All(f => f.Guid != rawFormat.Guid))
      {
        if (IsMetafile(rawFormat) || IsMetafile(format))
        {
          var mStream = new MemoryStream();

          using (var img = System.Drawing.Image.FromStream(imageStream))
          {
            var result = new System.Drawing.Imaging.ImageFormat(format.Guid);
            result = GdiUtils.ImageUtils.ImageToStream(img, result, mStream);

            mStream.Position = 0;

            // ImageToStream may write a different format than requested; the result is then
            // labelled with the produced GUID, not the requested one.
            return new ImageData(mStream, format.Guid == result.Guid ? format : new ImageFormat(result.Guid));
          }
        }
      }

      // Also reached when the source format is already allowed, so no re-encoding happens here in
      // that case.
      return GcConverter.Convert(imageStream, allowedFormats, fixRotation);
    }

    private static bool IsMetafile(ImageFormat imageFormat)
    {
      return imageFormat.Guid == ImageFormat.Wmf.Guid ||
             imageFormat.Guid == ImageFormat.Emf.Guid;
    }
  }
}
