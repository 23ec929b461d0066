/*
 * Resolves the images that a page report refers to into DesignImage instances for the designer.
 * GetImage dispatches on the image source: database bytes, base64 data in the report's embedded
 * images, or an external path tried first through the report's resource locator and then as a
 * file. Each branch returns null for missing input or on any exception, and each decoded stream
 * goes through DesignImage.FromStream with this locator's font factory.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class DesignImageLocator : ActiveReports.PageReportModel.IImageLocator
    {
        private readonly PageReport _pageReport;
        private readonly IFontsFactory _fontsFactory;
        /// <summary>
        /// Cached once found; a null result is not cached, so the lookup runs again on the next
        /// access.
        /// </summary>
        private ResourceLocator _resourceLocator;

        public DesignImageLocator(PageReport pageReport, IFontsFactory fontsFactory)
        {
            _pageReport = pageReport;
            _fontsFactory = fontsFactory;
        }

        /// <summary>
        /// Prefers the report's own ResourceLocator and falls back to the one the report's site
        /// offers as a service. It returns null when neither exists or when there is no report.
        /// </summary>
        private ResourceLocator ResourceLocator
        {
            get
            {
                if (_resourceLocator != null)
                {
                    return _resourceLocator;
                }
                if (_pageReport == null)
                {
                    return null;
                }
                if (_pageReport.ResourceLocator != null)
                {
                    return _resourceLocator = _pageReport.ResourceLocator;
                }
                if (_pageReport.Site != null)
                {
                    return _resourceLocator = _pageReport.Site.GetService(typeof(ResourceLocator)) as ResourceLocator;
                }
                return null;
            }
        }

        /// <summary>
        /// Inherited returns null, so no image is drawn for it here; any value not listed throws
        /// NotSupportedException.
        /// </summary>
        public DesignImage GetImage(ImageSource imageSource, string mimeType, object src)
        {
            switch (imageSource)
            {
                case ImageSource.Database:
                    return GetImageFromImageData(src, mimeType);
                case ImageSource.Embedded:
                    return GetEmbeddedImage(src, mimeType);
                case ImageSource.External:
                    return GetExternalImage(src, mimeType);
                case ImageSource.Inherited:
                    return null;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// src is converted with ToString, so a non-string path still works; a null or empty result
        /// gives no image.
        /// </summary>
        private DesignImage GetExternalImage(object src, string mimeType)
        {
            var path = src != null ? src.ToString() : null;
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            try
            {
                if (ResourceLocator != null)
                {
                    // A resource the locator cannot supply leaves Value null, and the file-system
                    // check below is tried next.
                    var resource = ResourceLocator.GetResource(new ResourceInfo(path, ResourceType.Image));
                    if (resource.Value != null)
                    {
                        // The resource stream is disposed once the image has been built from it.
                        using (resource.Value)
                        {
                            return GetDesignImage(resource.Value, mimeType);
                        }
                    }
                }
                // A relative path is checked against the current directory.
                return File.Exists(path) ? DesignImage.FromFile(path, mimeType, _fontsFactory) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private DesignImage GetEmbeddedImage(object src, string mimeType)
        {
            var name = src != null ? src.ToString() : null;
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // The embedded name is matched without regard to case; an entry with no data counts as
            // missing.
            var embeddedImage = FindEmbeddedImage(name);
            if (embeddedImage == null || string.IsNullOrEmpty(embeddedImage.ImageData))
            {
                return null;
            }

            Stream stream = null;
            try
            {
                // Embedded data is base64 text, and a format error is caught below, giving null.
                stream = new MemoryStream(Convert.FromBase64String(embeddedImage.ImageData));
                if (!string.IsNullOrEmpty(embeddedImage.MIMEType))
                {
                    // The MIME type stored with the embedded image takes precedence over the one
                    // the caller passed.
                    mimeType = embeddedImage.MIMEType;
                }
                return GetDesignImage(stream, mimeType);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The memory stream is closed whether decoding succeeded or not.
                stream?.Close();
            }
        }

        private DesignImage GetImageFromImageData(object src, string mimeType)
        {
            if (_pageReport == null)
                return null;

            var byteArray = src as byte[];

            // Only a byte array is accepted; a value of any other type yields no image.
            if (src == null || byteArray == null)
            {
                return null;
            }

            Stream stream = null;
            try
            {
                stream = new MemoryStream(byteArray);
                return GetDesignImage(stream, mimeType);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                stream?.Close();
            }
        }

        private DesignImage GetDesignImage(Stream stream, string mimeType)
        {
            // SVG is supported in Designer
            return DesignImage.FromStream(stream, mimeType, _fontsFactory);
        }

        private EmbeddedImage FindEmbeddedImage(string name)
        {
            if (_pageReport == null)
            {
                return null;
            }

            if (_pageReport.Report.EmbeddedImages == null)
            {
                return null;
            }

            // Returns the first case-insensitive name match using invariant culture, so for
            // duplicate names the earliest entry wins.
            for (var i = 0; i < _pageReport.Report.EmbeddedImages.Count; i++)
            {
                if (string.Compare(_pageReport.Report.EmbeddedImages[i].Name, name, true, CultureInfo.InvariantCulture) == 0)
                {
                    return _pageReport.Report.EmbeddedImages[i];
                }
            }
            return null;
        }
    }
}
