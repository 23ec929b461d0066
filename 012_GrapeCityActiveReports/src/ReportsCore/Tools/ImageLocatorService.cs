/*
 * Supplies images for rendering. It draws data visualizer values itself and hands every other
 * request to the library's image locator. The factory creates one wrapper per resource locator,
 * converter and report definition. When an area's background image or an image item's value is a
 * DataVisualizerInfo, the image is generated at the item's size, converted from twips to whole
 * pixels. Style-only requests always go to the inner locator.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	class ImageLocatorServiceFactory : IImageLocatorServiceFactory
	{
		public IImageLocatorService CreateImageLocator(ResourceLocator resourceLocator, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService converterService, GrapeCity.ActiveReports.PageReportModel.Report reportDef)
		{
			return new ImageLocatorService(resourceLocator, converterService, reportDef);
		}
	}

	class ImageLocatorService : IImageLocatorService
	{
		/// <summary>
		/// 1440 twips per inch divided by 15 gives 96 pixels per inch.
		/// </summary>
		private const int TwipsPerPixel = 15;
		private readonly IImageLocatorService _locatorService;
		public ImageLocatorService(ResourceLocator resourceLocator, GrapeCity.ActiveReports.Rendering.Image.IImageConverterService converterService, GrapeCity.ActiveReports.PageReportModel.Report reportDef)
		{
			_locatorService = new GrapeCity.ActiveReports.Rendering.Image.ImageLocatorService(resourceLocator, converterService, reportDef);
		}

		public ImageInfo GetImageData(ILayoutArea area, bool allowMetafiles)
		{
			var style = area.GetStyle();
			if (style != null)
			{
				var da = style.BackgroundImageValue as DataVisualizerInfo;
				if (da != null)
				{
					// The parse ignores case. A missing or unrecognized BackgroundRepeat value
					// falls back to Repeat.
					if (!Enum.TryParse(style.BackgroundRepeat, true, out BackgroundRepeatOption val))
						val = BackgroundRepeatOption.Repeat;

					return da.GetImage((int)Math.Ceiling(area.Width / TwipsPerPixel),
						(int)Math.Ceiling(area.Height / TwipsPerPixel),
						0f, 0f, val);
				}
			}
			return _locatorService.GetImageData(area, allowMetafiles);
		}

		public ImageInfo GetImageData(IImage image, bool allowMetafiles)
		{
			var da = image.Value as DataVisualizerInfo;
			if (da != null)
			{
				// Image items have no repeat style, so they always use Repeat.
				return da.GetImage((int)Math.Ceiling(image.Width.ToTwips() / TwipsPerPixel),
					(int)Math.Ceiling(image.Height.ToTwips() / TwipsPerPixel),
					0f, 0f, BackgroundRepeatOption.Repeat);
			}
			return _locatorService.GetImageData(image, allowMetafiles);
		}

		public ImageInfo GetImageData(IStyle style, bool allowMetafiles)
		{
			return _locatorService.GetImageData(style, allowMetafiles);
		}
	}
}
