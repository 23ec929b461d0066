// Written for the build: the image registry of the page HTML export (declared in no version of the tree; 038's
// ImageRegistry is the section export's). Each distinct picture is kept once: written as a file beside the page
// through the export's stream callback, or, when the settings embed images, given as a data URI.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal sealed class ImageRegistry : IImageManager
    {
        private readonly Dictionary<string, Entry> _images = new Dictionary<string, Entry>();

        private sealed class Entry
        {
            public string Src;
            public SizeF Size;
        }

        public string GetImageKey(object data, ILayoutArea layoutArea, RenderContext context)
        {
            byte[] bytes;
            string mimeType = "image/png";
            switch (data)
            {
                case ImageInfo info when info.Stream != null:
                    bytes = ReadAll(info.Stream);
                    mimeType = info.MimeType ?? mimeType;
                    break;
                case byte[] array:
                    bytes = array;
                    break;
                case Stream stream:
                    bytes = ReadAll(stream);
                    break;
                case System.Drawing.Image image:
                    using (var ms = new MemoryStream())
                    {
                        image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        bytes = ms.ToArray();
                    }
                    break;
                default:
                    return null;
            }
            if (bytes.Length == 0)
                return null;
            string key;
            using (var sha = SHA1.Create())
                key = Convert.ToBase64String(sha.ComputeHash(bytes)) + mimeType;
            if (_images.ContainsKey(key))
                return key;

            var entry = new Entry { Size = MeasureTwips(bytes) };
            var settings = context.MainContext.HtmlSettings;
            var embed = (settings == null || settings.EmbedImages && !settings.MhtOutput) && !context.MainContext.IsMailMessageMode;
            if (embed)
                entry.Src = "data:" + mimeType + ";base64," + Convert.ToBase64String(bytes);
            else
            {
                var stream = context.MainContext.GetImageStream(context.MainContext.GetImageName(string.Empty, context), mimeType);
                using (var output = stream.Stream)
                    output.Write(bytes, 0, bytes.Length);
                entry.Src = HtmlFormatter.GetSrcUri(stream.Uri, context);
            }
            _images[key] = entry;
            return key;
        }

        public string GetBackgroundImageKey(string mimeType, ILayoutArea layoutArea, RenderContext context)
        {
            var style = layoutArea?.GetStyle();
            var locator = layoutArea?.ReportItem?.GetService(typeof(IImageLocatorService)) as IImageLocatorService;
            if (style == null || locator == null)
                return null;
            var info = locator.GetImageData(style, false);
            return info == null ? null : GetImageKey(info, layoutArea, context);
        }

        public string GetImageSrc(string key) =>
            key != null && _images.TryGetValue(key, out var entry) ? entry.Src : string.Empty;

        public SizeF GetImageSize(string key) =>
            key != null && _images.TryGetValue(key, out var entry) ? entry.Size : SizeF.Empty;

        /// <summary>The picture as a data URI.</summary>
        public static string ToBase64String(Stream stream, string mimeType) =>
            "data:" + mimeType + ";base64," + Convert.ToBase64String(ReadAll(stream));

        private static byte[] ReadAll(Stream stream)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                if (stream.CanSeek)
                    stream.Position = 0;
                return ms.ToArray();
            }
        }

        /// <summary>A bitmap's size at its resolution, in twips; empty for what GDI+ cannot read (SVG).</summary>
        private static SizeF MeasureTwips(byte[] bytes)
        {
            try
            {
                using (var ms = new MemoryStream(bytes))
                using (var image = System.Drawing.Image.FromStream(ms))
                {
                    var dpiX = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96f;
                    var dpiY = image.VerticalResolution > 0 ? image.VerticalResolution : 96f;
                    return new SizeF(image.Width * 1440f / dpiX, image.Height * 1440f / dpiY);
                }
            }
            catch (ArgumentException)
            {
                return SizeF.Empty;
            }
        }
    }
}
