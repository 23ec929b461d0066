using System;
using System.Drawing;
using System.IO;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Picture data helpers of the sheet writers: the MIME type from the data's signature, and the
    /// picture size read with System.Drawing.
    /// </summary>
    internal static class ImageDimensions
    {
        public static string GetMimeType(byte[] data)
        {
            if (data == null || data.Length < 4)
                return string.Empty;
            if (data.Length >= 44 && BitConverter.ToUInt32(data, 0) == 1 && BitConverter.ToUInt32(data, 40) == 0x464D4520)
                return "image/emf";
            if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
                return "image/png";
            if (data[0] == 0xFF && data[1] == 0xD8)
                return "image/jpeg";
            if (data[0] == 0x47 && data[1] == 0x49 && data[2] == 0x46)
                return "image/gif";
            if (data[0] == 0x42 && data[1] == 0x4D)
                return "image/bmp";
            return string.Empty;
        }

        /// <summary>
        /// Size of the picture in twips (1/1440 inch).
        /// </summary>
        public static SizeF GetDimensions(Stream stream)
        {
            using (Image image = Image.FromStream(stream))
            {
                return new SizeF(image.Width * 1440f / image.HorizontalResolution, image.Height * 1440f / image.VerticalResolution);
            }
        }

        /// <summary>
        /// Size of the picture in points; empty when the data can't be read.
        /// </summary>
        public static SizeF GetSizeInPoints(byte[] data)
        {
            try
            {
                SizeF twips = GetDimensions(new MemoryStream(data));
                return new SizeF(twips.Width / 20f, twips.Height / 20f);
            }
            catch (Exception)
            {
                return SizeF.Empty;
            }
        }
    }
}
