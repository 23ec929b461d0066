/*
 * Re-encodes raw image bytes into output in a target format chosen by comparing the requested
 * format's Guid with the known formats. Png is the default, MemoryBmp maps to Bmp, and any
 * unrecognized format falls back to Png. GcImageConverterService does the conversion, and the
 * resulting memory stream's buffer is copied to output.
 */
using System;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class ImageConverter
  {
    public static void ConvertImage(byte[] data, System.IO.Stream output, GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat format)
    {
      GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat targetFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Png;
      // Comparing by Guid rather than by reference matches any format object that carries the same
      // Guid.
      if (format.Guid != GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Png.Guid)
      {
        if (format.Guid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Jpeg.Guid)
          targetFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Jpeg;
        else if (format.Guid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Gif.Guid)
          targetFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Gif;
        else if (format.Guid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Bmp.Guid ||
                 format.Guid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.MemoryBmp.Guid)
          targetFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Bmp;
        else if (format.Guid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Tiff.Guid)
          targetFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Tiff;
        else if (format.Guid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Wmf.Guid)
          targetFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Wmf;
        else if (format.Guid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Emf.Guid)
          targetFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Emf;
      }
      System.IO.MemoryStream img = new GrapeCity.ActiveReports.Core.Document.Drawing.Gc.GcImageConverterService(null).Convert(
        new System.IO.MemoryStream(data), new[] { targetFormat }, true).MemoryStream;
      // GetBuffer can return more bytes than were written, so only Length bytes are copied; the
      // int cast limits the result to int.MaxValue bytes.
      output.Write(img.GetBuffer(), 0, (int)img.Length);
    }
  }
}
