/*
 * Writes images used by the Word HTML output into secondary streams and remembers where each one
 * went, so identical image content is stored only once. Each Get...Key method obtains the image
 * bytes from a report image, a background image, a data-visualizer rendering or an embedded
 * resource. It then builds a content-hash key with CreateImageKey and, on a cache miss, calls
 * CacheImage, which writes the bytes to a stream from the context's StreamProvider and records the
 * relative URI and size under that key. GetImageSrc and GetImageSize read those records, so they
 * return empty values until a Get...Key call has cached the image. SVG images are turned into PNG
 * before writing, and SaveImage writes a single image directly without caching.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using IOPath = System.IO.Path;

namespace GrapeCity.ActiveReports.Export.Word.Page.Tools
{
    using Resources = GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources.Resources;
    #region ImageManager
    /// <summary>
    /// Provides a mechanism to save PNG images.
    /// </summary>
    internal sealed class ImageManager
    {
        #region fields
        /// <summary>
        /// Maps an image key to its relative source URI; _imageSize maps the same key to a SizeF.
        /// </summary>
        private readonly HybridDictionary _images;
        private readonly HybridDictionary _imageSize;

        internal const string SvgMimeType = "image/svg+xml";

        internal const string PngMimeType = "image/png";

        #endregion fields

        #region constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        internal ImageManager()
        {
            _images = new HybridDictionary();
            _imageSize = new HybridDictionary();
        }
        #endregion constructors

        #region methods
        /// <summary>
        /// Returns the string that can be used to locate the image.
        /// </summary>
        internal string GetImageKey(
            ILayoutArea layoutArea,
            WordRendererContext context,
            ImageInfo drawImage)
        {
            // Only areas whose content owner is an IImage and that have an image locator get a
            // key; any other area gets an empty string.
            if (!(layoutArea.ContentRange.Owner is IImage))
                return string.Empty;

            if (context.GetImageLocator(layoutArea) == null)
                return string.Empty;

            // The key comes from the image the caller passes in, not from data loaded through the
            // locator.
            string key = CreateImageKey(drawImage, layoutArea);

            // On a cache hit the image is not written again, so repeated images share one stream.
            if (_images.Contains(key))
                return key;

            CacheImage(key, context, drawImage, layoutArea);

            return key;
        }

        public string GetBackgroundImageKey(ILayoutArea layoutArea, WordRendererContext context)
        {
            var imageLocator = context.GetImageLocator(layoutArea);
            if (imageLocator == null)
                return "";

            var style = layoutArea.GetStyle();
            ImageInfo drawImage;
            // A data visualizer is drawn to a bitmap here; any other background comes from the
            // locator's image data.
            if (style.BackgroundImageValue is DataVisualizerInfo dataVisualizer)
            {
                int reqResult;

                // The match is case-insensitive, and a missing or unknown BackgroundRepeat value
                // becomes Repeat.
                if (!Enum.TryParse(layoutArea.GetStyle().BackgroundRepeat, true, out BackgroundRepeatOption repeatOption))
                {
                    reqResult = (int)BackgroundRepeatOption.Repeat;
                }
                else
                {
                    reqResult = (int)repeatOption;
                }

                repeatOption = (BackgroundRepeatOption)reqResult;

                var fonts = layoutArea.ReportItem.GetService(typeof(IFontsFactory)) as IFontsFactory;
                if (fonts == null)
                    fonts = GlobalFonts.Fonts;

                // If the report item defines its width or its height, its sizes in twips are used;
                // otherwise the layout area's own width and height are passed.
                if (!layoutArea.ReportItem.Width.IsUndefined || !layoutArea.ReportItem.Height.IsUndefined)
                {
                    drawImage = GetDataVisualizerImage(
                        dataVisualizer,
                        context,
                        layoutArea.ReportItem.Width.ToTwips(),
                        layoutArea.ReportItem.Height.ToTwips(),
                        repeatOption,
                        fonts);
                }
                else
                {
                    drawImage = GetDataVisualizerImage(
                        dataVisualizer,
                        context,
                        layoutArea.Width,
                        layoutArea.Height,
                        repeatOption,
                        fonts
                    );
                }

            }
            else
            {
                drawImage = imageLocator.GetImageData(
                    layoutArea,
                    false
                );
            }

            // With no image or no stream nothing is cached and the empty key is returned.
            if (drawImage == null || drawImage.Stream == null)
                return string.Empty;

            string key = CreateImageKey(drawImage, layoutArea);

            if (_images.Contains(key))
                return key;

            // The background flag makes CacheImage call RenderBackground instead of Render for SVG
            // content.
            CacheImage(key, context, drawImage, layoutArea, true);

            return key;
        }

        internal ImageInfo GetDataVisualizerImage(
            DataVisualizerInfo dataVisualizer,
            WordRendererContext context,
            float width,
            float height,
            BackgroundRepeatOption? repeatOption = null,
            IFontsFactory fonts = null)
        {
            // DPI comes from the Word settings and defaults to 96 when the context or setting is
            // missing.
            float dpiX = context?.WordSettings?.DpiX ?? 96;
            float dpiY = context?.WordSettings?.DpiY ?? 96;
            // Sizes are twips, and 1440 twips make an inch, so pixels = twips * dpi / 1440,
            // truncated; 2880 twips at 96 dpi give 192 pixels.
            return dataVisualizer.GetImage(
                (int)((width * dpiX) / 1440),
                (int)((height * dpiY) / 1440),
                dpiX,
                dpiY,
                repeatOption,
                null
            );
        }

        /// <summary>
        /// Returns a string key of an image.
        /// </summary>
        public string GetResourceImageKey(string fileName, WordRendererContext context)
        {
            // The file name only guards against an empty name; the key is replaced by the content
            // hash below.
            string key = IOPath.GetFileNameWithoutExtension(fileName);
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            // Resource images are always treated as PNG, whatever their file extension.
            var drawImage = new ImageInfo(GetResource(fileName), PngMimeType);

            key = CreateImageKey(drawImage);

            if (_images.Contains(key))
                return key;

            CacheImage(key, context, drawImage);

            return key;
        }

        /// <summary>
        /// Gets the embedded resource with the given name.
        /// </summary>
        public static Stream GetResource(string fileName)
        {
            // The manifest name is the resources namespace followed by the file name, which must
            // include its extension.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources." + fileName);
        }
        #endregion methods

        #region helpers

        /// <summary>
        /// The key is a hash of the stream's content, and the stream is rewound before and after so
        /// later readers start at byte zero. SVG keys also carry the area size and name, since one
        /// SVG can be rendered at several sizes: for hash "abc" in a 100.7 by 50 area named Image1
        /// the key is "abc_100_50_Image1".
        /// </summary>
        private string CreateImageKey(ImageInfo drawImage, ILayoutArea area = null)
        {
            var key = string.Empty;
            var stream = drawImage.Stream;
            if (stream != null)
            {
                stream.Position = 0;
                key = HashCalculator.ComputeSimpleStringHash(stream);
                stream.Position = 0;
            }

            if (drawImage.MimeType == SvgMimeType && area != null)
            {
                key += "_" + ((int)area.Width) + "_" + ((int)area.Height) + "_" + area.Name;
            }
            return key;
        }

        private void CacheImage(string key, WordRendererContext context, ImageInfo drawImage, ILayoutArea area = null, bool background = false)
        {
            StreamInfo streamInfo = GetStreamInfo(drawImage, context.StreamProvider);
            var stream = streamInfo.OpenStream();
            if (stream != null)
            {
                try
                {
                    if (!stream.CanWrite)
                        throw new InvalidOperationException("Stream is not writable");

                    // An SVG with a layout area is rendered to PNG by the image renderer, and the
                    // stored size is the area's layout size, not a pixel count.
                    if (drawImage.MimeType == SvgMimeType && area != null)
                    {
                        var renderer = context.RenderersFactory.GetRenderer<IImageRenderer>(area.ReportItem);
                        if (background)
                            drawImage = renderer.RenderBackground(area, PngMimeType, SizeF.Empty);
                        else
                            drawImage = renderer.Render(area, PngMimeType, SizeF.Empty);

                        _imageSize[key] = new SizeF(area.Width, area.Height);
                    }
                    else
                    {
                        // For other formats the pixel size is read from the image data; formats
                        // ImageHelper cannot read leave no entry, so GetImageSize returns
                        // SizeF.Empty.
                        try
                        {
                            drawImage.Stream.Position = 0;
                            _imageSize[key] = ImageHelper.GetDimensions(drawImage.Stream);
                        }
                        catch (NotSupportedException)
                        {
                        }
                    }

                    // The source is rewound before copying and again after, so the ImageInfo
                    // stream can be read again.
                    drawImage.Stream.Position = 0;
                    drawImage.Stream.CopyTo(stream);
                    drawImage.Stream.Position = 0;
                }
                finally
                {
                    // The output stream is flushed and closed even if the copy throws; the URI is
                    // recorded only after the copy succeeds.
                    if (stream != null)
                    {
                        stream.Flush();
                        stream.Close();
                    }
                }

                // If no relative URI can be formed, the path and query of the stream's URI are
                // used instead.
                var imageSrc = context.GetRelativeUri(streamInfo.Uri);

                if (imageSrc.Length == 0)
                    imageSrc += streamInfo.Uri.PathAndQuery;

                _images[key] = imageSrc;
            }
        }

        private StreamInfo GetStreamInfo(ImageInfo drawImage, StreamProvider streamProvider)
        {
            if (string.IsNullOrEmpty(drawImage.MimeType))
                return null;

            string mimeType = drawImage.MimeType.ToLower(CultureInfo.InvariantCulture);

            // SVG is written as PNG, so the stream is created with the PNG MIME type and
            // extension.
            if (mimeType == SvgMimeType)
                mimeType = PngMimeType;

            // A null name lets the stream provider choose the file name.
            var streamInfo = streamProvider.CreateSecondaryStream(null, mimeType, GetFileExtension(mimeType));

            if (streamInfo == null)
                throw new InvalidOperationException("There is no secondary stream");

            return streamInfo;
        }

        internal static string GetFileExtension(string mimeType)
        {
            if (mimeType == SvgMimeType)
                return ".png";

            // The extension is the text after the slash: "image/jpeg" gives ".jpeg". Text with no
            // slash is used whole, because IndexOf returns -1.
            var extension = mimeType.Substring(mimeType.IndexOf("/") + 1);
            if (extension.IndexOfAny(IOPath.GetInvalidFileNameChars()) > 0)
            {
                extension = mimeType.Substring(mimeType.IndexOf("/") + 1);
            }
            return "." + extension;
        }

        /// <summary>
        /// Gets the image src.
        /// </summary>
        public string GetImageSrc(string key)
        {
            // Unknown keys give an empty string rather than null.
            if (_images.Contains(key))
                return _images[key] as string;

            return string.Empty;
        }

        /// <summary>
        /// Gets the image size.
        /// </summary>
        public SizeF GetImageSize(string key)
        {
            if (!_imageSize.Contains(key))
                return SizeF.Empty;

            return (SizeF)_imageSize[key];
        }


        /// <summary>
        /// Writes one image under a caller-chosen name with no hashing or caching, and throws
        /// ArgumentNullException if the image, its stream or its MIME type is missing. The copy
        /// starts at the stream's current position and the stream is rewound afterwards.
        /// </summary>
        public static string SaveImage(ImageInfo image, string name, WordRendererContext context)
        {
            if (image == null || image.Stream == null || string.IsNullOrEmpty(image.MimeType))
                throw new ArgumentNullException("image");

            string mimeType = image.MimeType.ToLower(CultureInfo.InvariantCulture);

            if (mimeType == SvgMimeType)
                mimeType = PngMimeType;

            var streamInfo = context.StreamProvider.CreateSecondaryStream(name, mimeType, GetFileExtension(mimeType));

            if (streamInfo == null)
                throw new InvalidOperationException(Resources.GetString(ResourceKey.StreamsNullMessage));

            var stream = streamInfo.OpenStream();
            if (stream == null || !stream.CanWrite)
                throw new InvalidOperationException(Resources.GetString(ResourceKey.StreamsNullMessage));

            try
            {
                image.Stream.CopyTo(stream);
                image.Stream.Position = 0L;
            }
            finally
            {
                stream.Close();
            }
            // Unlike CacheImage, the relative URI is returned as is, even when it is empty.
            return context.GetRelativeUri(streamInfo.Uri);
        }
        #endregion helpers
    }

    #endregion
}
