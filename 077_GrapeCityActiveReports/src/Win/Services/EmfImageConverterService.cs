using GrapeCity.ActiveReports.Rendering.Image;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Win.Services
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
#if !DEBUG    // hide in release version
    using System.ComponentModel;
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    #region EMF Image Converter
    /// <summary>
    /// Converter to PNG for EMF image.
    /// </summary>
    public sealed class EmfImageConverterService : IImageConverterService
    {
        private const string MimeBitmap = "image/bmp";
        private const string MimeGif = "image/gif";
        private const string MimePng = "image/png";
        private const string MimeJpeg = "image/jpeg";
        private const string MimeSvgXml = "image/svg+xml";
        private const string MimeWmf = "image/wmf";
        private const string MimeEmf = "image/emf";
        private const string MimeXWmf = "image/x-wmf";
        private const string MimeXEmf = "image/x-emf";

        private const float DefaultResolution = 96f;

        /// <summary>
        /// Instance of <see cref="IImageConverterService"/> for EMF.
        /// </summary>
        public static readonly IImageConverterService Instance = new EmfImageConverterService();

        private EmfImageConverterService()
        {
            //Loading the assemblies at an early stage (BEFORE using "ImageRendererFactory.CreateRenderer(mimeType)" in an external assembly module and AFTER giving the library to the developer)
            //Assists to avoid performance issues when using dynamic load assembly (
            var t = typeof(Metafile).AssemblyQualifiedName;
        }

        /// <summary>
        /// Converts an image to PNG, upscaling low resolution WMF and EMF images.
        /// </summary>
        /// <returns>PNG image, or an empty image info when conversion fails.</returns>
        public Extensibility.Rendering.ImageInfo Convert(Extensibility.Rendering.ImageInfo imageInfo)
        {
            try
            {
                using (var source = System.Drawing.Image.FromStream(imageInfo.Stream))
                {
                    var scaleX = 1f;
                    var scaleY = 1f;
                    var isMetafile = imageInfo.MimeType == MimeWmf || imageInfo.MimeType == MimeEmf || imageInfo.MimeType == MimeXWmf || imageInfo.MimeType == MimeXEmf;
                    var dpiX = source.HorizontalResolution == 0f ? DefaultResolution : source.HorizontalResolution;
                    var dpiY = source.VerticalResolution == 0f ? DefaultResolution : source.VerticalResolution;
                    if (isMetafile)
                    {
                        if (dpiX < DefaultResolution)
                            scaleX = (int)Math.Ceiling(DefaultResolution / dpiX);
                        if (dpiY < DefaultResolution)
                            scaleY = (int)Math.Ceiling(DefaultResolution / dpiY);
                    }
                    scaleX = Math.Min(scaleX, 5000f / source.Width);
                    scaleY = Math.Min(scaleY, 5000f / source.Height);

                    var width = (int)(source.Width * scaleX);
                    var height = (int)(source.Height * scaleY);
                    using (var bitmap = new Bitmap(width, height))
                    {
                        bitmap.SetResolution(dpiX * scaleX, dpiY * scaleY);
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.Clear(Color.Transparent);
                            graphics.DrawImage(source, 0, 0, width, height);
                            var output = new MemoryStream();
                            bitmap.Save(output, ImageFormat.Png);
                            output.Position = 0;
                            return new Extensibility.Rendering.ImageInfo(output, MimePng);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return new Extensibility.Rendering.ImageInfo();
            }
            finally
            {
                imageInfo.Stream.Position = 0;
            }
        }
    }
    #endregion
}
