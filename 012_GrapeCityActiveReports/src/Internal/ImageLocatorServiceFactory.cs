/*
 * Resolves report images at render time and adds support for data visualizer values on top of the
 * standard image locator. ImageLocatorServiceFactory builds a DataVisualizerImageLocator. That
 * locator checks an area's background, or an image's value, for a DataVisualizerInfo. If it finds
 * one, it renders it through GetImage at the element's size in pixels. Every other request goes to
 * a wrapped ImageLocatorService built from the same arguments. GcBitmapHelper loads bitmaps
 * through the GcBitmap library with the license key applied, and rewrites them so their EXIF
 * orientation is either applied or dropped.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Documents.Imaging;
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Factory for creating <see cref="DataVisualizerImageLocator"/> instances.
    /// </summary>
    internal class ImageLocatorServiceFactory : IImageLocatorServiceFactory
    {
        /// <inheritdoc/>
        public IImageLocatorService CreateImageLocator(ResourceLocator resourceLocator,
            IImageConverterService converterService, Report reportDef)
        {
            return new DataVisualizerImageLocator(resourceLocator, converterService, reportDef);
        }
    }

    /// <summary>
    /// Provides support for resolving images, including data visualizers, at rendering time.
    /// </summary>
    internal class DataVisualizerImageLocator : IImageLocatorService
    {
        /// <summary>
        /// Twips per pixel at 96 DPI (1440 / 96). Dividing a twip size by it gives pixels, so 1440
        /// twips becomes 96 px.
        /// </summary>
        private const int TwipsPerPixel = 15;
        private readonly IImageLocatorService _locatorService;

        public DataVisualizerImageLocator(ResourceLocator resourceLocator, IImageConverterService converterService, Report reportDef)
        {
            _locatorService = new Rendering.Image.ImageLocatorService(resourceLocator, converterService, reportDef);
        }

        public ImageInfo GetImageData(ILayoutArea area, bool allowMetafiles)
        {
            var bgStyle = area.GetStyle();
            if (bgStyle != null)
            {
                // Only a background image value that is a DataVisualizerInfo is drawn here. Areas
                // with no style, or with another kind of background, fall through to the wrapped
                // locator.
                if (bgStyle.BackgroundImageValue is GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo)
                {
                    var buffer = (DataVisualizerInfo)bgStyle.BackgroundImageValue;
                    Rendering.GraphicalRenderers.BackgroundRepeatOption repeatOption;
                    // The style's repeat text is parsed without regard to case, and text that does
                    // not parse falls back to Repeat.
                    if (!Enum.TryParse(bgStyle.BackgroundRepeat, true, out repeatOption))
                    {
                        repeatOption = Rendering.GraphicalRenderers.BackgroundRepeatOption.Repeat;
                    }

                    // Passing 0 for both DPI values makes GetImage use its 96 DPI default, which
                    // matches the 15 twips per pixel used for the size.
                    return buffer.GetImage(
                        (int)Math.Ceiling(area.Width / TwipsPerPixel),
                        (int)Math.Ceiling(area.Height / TwipsPerPixel), 0, 0,
                        repeatOption);
                }
            }

            return _locatorService.GetImageData(area, allowMetafiles);
        }

        public ImageInfo GetImageData(IImage image, bool allowMetafiles)
        {
            // Image sizes are lengths, so they are converted to twips first. Unlike backgrounds,
            // the visualizer is always drawn here with Repeat.
            if (image.Value is DataVisualizerInfo)
            {
                var buffer = (DataVisualizerInfo)image.Value;
                return buffer.GetImage(
                    (int)Math.Ceiling(image.Width.ToTwips() / TwipsPerPixel),
                    (int)Math.Ceiling(image.Height.ToTwips() / TwipsPerPixel),
                    0, 0,
                    Rendering.GraphicalRenderers.BackgroundRepeatOption.Repeat);
            }

            return _locatorService.GetImageData(image, allowMetafiles);
        }

        public ImageInfo GetImageData(IStyle style, bool allowMetafiles)
        {
            return _locatorService.GetImageData(style, allowMetafiles);
        }
    }

    internal static class GcBitmapHelper
    {
        internal const string LicenseKey = "YOUR-LICENSE-KEY";

        /// <summary>
        /// The license key is applied before Load, so every bitmap returned here is licensed before
        /// it decodes the stream.
        /// </summary>
        internal static GcBitmap LoadUsingGcDoc(Stream stream)
        {
            var gcBitmap = new GcBitmap();
            gcBitmap.ApplyLicenseKey(LicenseKey);
            gcBitmap.Load(stream);
            return gcBitmap;
        }

        /// <summary>
        /// Returns the bitmap to use from now on. With no EXIF profile, the bitmap comes back
        /// untouched. With applyExifOrientation false, only the orientation tag is reset to
        /// TopLeft, so later readers do not rotate the image. Otherwise the orientation is mapped
        /// to a flip or rotation, and the original bitmap is disposed and replaced by the
        /// transformed copy. Callers must use and dispose the returned instance, not the one they
        /// passed in.
        /// </summary>
        internal static GcBitmap FixRotation(this GcBitmap gcBitmap, bool applyExifOrientation)
        {
            if (gcBitmap.ExifProfile == null)
            {
                return gcBitmap;
            }
            if (!applyExifOrientation)
            {
                gcBitmap.ExifProfile.Orientation = Documents.Imaging.Exif.ExifOrientation.TopLeft;
                return gcBitmap;
            }

            var orientation = gcBitmap.ExifProfile.Orientation;
            if (orientation == Documents.Imaging.Exif.ExifOrientation.TopLeft)
            {
                return gcBitmap;
            }

            FlipRotateAction rotation;
            switch (orientation)
            {
                case Documents.Imaging.Exif.ExifOrientation.TopRight:
                    rotation = FlipRotateAction.FlipHorizontal;
                    break;
                case Documents.Imaging.Exif.ExifOrientation.BottomRight:
                    rotation = FlipRotateAction.Rotate180;
                    break;
                case Documents.Imaging.Exif.ExifOrientation.BottomLeft:
                    rotation = FlipRotateAction.FlipVertical;
                    break;
                case Documents.Imaging.Exif.ExifOrientation.LeftTop:
                    rotation = FlipRotateAction.Rotate270FlipVertical;
                    break;
                case Documents.Imaging.Exif.ExifOrientation.RightTop:
                    rotation = FlipRotateAction.Rotate90;
                    break;
                case Documents.Imaging.Exif.ExifOrientation.RightBottom:
                    rotation = FlipRotateAction.Rotate90FlipVertical;
                    break;
                case Documents.Imaging.Exif.ExifOrientation.LeftBottom:
                    rotation = FlipRotateAction.Rotate270;
                    break;
                // An unrecognised orientation value still produces a new, untransformed bitmap,
                // and the original is disposed all the same.
                default:
                    rotation = FlipRotateAction.NoTransform;
                    break;
            }

            var rotated = gcBitmap.FlipRotate(rotation);

            gcBitmap.Dispose();
            gcBitmap = rotated;

            return gcBitmap;
        }
    }
}
