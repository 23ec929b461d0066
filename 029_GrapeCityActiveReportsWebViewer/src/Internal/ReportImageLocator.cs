/*
 * Supplies image data for report rendering, so that data visualizer images are drawn at the size
 * of the element that shows them. The factory creates a ReportImageLocator, which wraps the
 * standard ImageLocatorService. A layout area whose style background is a DataVisualizerInfo, or
 * an image component whose value is one, is rendered directly at its size converted from twips to
 * pixels. Every other request is forwarded unchanged to the wrapped service.
 */
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    using ImageLocatorService = GrapeCity.ActiveReports.Rendering.Image.ImageLocatorService;
    internal class ImageLocatorServiceFactory : IImageLocatorServiceFactory
    {
        public IImageLocatorService CreateImageLocator(ResourceLocator resourceLocator, IImageConverterService converterService, Report reportDef)
        {
            return new ReportImageLocator(resourceLocator, converterService, reportDef);
        }
    }

    internal class ReportImageLocator : IImageLocatorService
    {
        /// <summary>
        /// At 1440 twips per inch, 15 twips make one pixel at 96 DPI.
        /// </summary>
        private const int TwipsPerPixel = 15;
        private readonly IImageLocatorService _svcBase;

        public ReportImageLocator(ResourceLocator resourceLocator, IImageConverterService converterService, Report reportDef)
        {
            _svcBase = new ImageLocatorService(resourceLocator, converterService, reportDef);
        }

        public ImageInfo GetImageData(Extensibility.Layout.ILayoutArea area, bool allowMetafiles)
        {
            var style = area.GetStyle();
            if (style != null && style.BackgroundImageValue is DataVisualizerInfo dataVisualizerInfo)
            {
                // The parse ignores case, and a value that cannot be parsed falls back to Repeat.
                if (!System.Enum.TryParse(style.BackgroundRepeat,
                    true,
                    out BackgroundRepeatOption repeatOption))
                {
                    repeatOption = BackgroundRepeatOption.Repeat;
                }
                // The twips size is divided by 15 and rounded up, so 1500 twips gives 100 pixels.
                // Any fractional result is rounded up by Ceiling.
                return dataVisualizerInfo.GetImage((int)System.Math.Ceiling(area.Width / TwipsPerPixel),
                                                      (int)System.Math.Ceiling(area.Height / TwipsPerPixel), 0, 0, repeatOption, null);
            }
            return _svcBase.GetImageData(area, allowMetafiles);
        }
        public ImageInfo GetImageData(Extensibility.Rendering.Components.IImage image, bool allowMetafiles)
        {
            // Image components get the same twips-to-pixel conversion through ToTwips(). No style
            // is read here, so the repeat option is always Repeat.
            if (image.Value is DataVisualizerInfo dataVisualizerInfo)
                return dataVisualizerInfo.GetImage((int)System.Math.Ceiling(image.Width.ToTwips() / TwipsPerPixel),
                                                      (int)System.Math.Ceiling(image.Height.ToTwips() / TwipsPerPixel), 0, 0,
                                                      BackgroundRepeatOption.Repeat, null);
            return _svcBase.GetImageData(image, allowMetafiles);
        }
        /// <summary>
        /// Style-based lookups are always delegated without any visualizer check.
        /// </summary>
        public ImageInfo GetImageData(Extensibility.Rendering.Components.IStyle style, bool allowMetafiles)
        {
            return _svcBase.GetImageData(style, allowMetafiles);
        }

    }
}
