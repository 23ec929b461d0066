/*
 * Bundles the font resolver, text metrics provider and image locator used during rendering, and
 * finds a default font name the first time it is asked for.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class RenderContext
    {
        private readonly FontResolver2 resources;
        private readonly GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider;
        private readonly IImageLocatorService imageService;
		private string defaultFont;

		public RenderContext(FontResolver2 resource, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider textProvider, IImageLocatorService service)
		{
			this.resources = resource;
			this.metricsProvider = textProvider;
			this.imageService = service;
		}

        public FontResolver2 Resources
        {
            get { return resources; }
        }

        public GrapeCity.ActiveReports.Drawing.ITextMetricsProvider MetricsProvider
        {
            get { return metricsProvider; }
        }

        public IImageLocatorService ImageService
        {
            get { return imageService; }
        }
		
		/// <summary>
		/// When the metrics provider also implements IFontNameResolver, the family it returns for
		/// an empty name is cached. A null result is not cached, so the lookup runs again on the
		/// next read.
		/// </summary>
		public string DefaultFont
		{
			get
			{
				if (defaultFont != null)
				{
					return defaultFont;
				}
				IFontNameResolver fontNameResolver = MetricsProvider as IFontNameResolver;
				if (fontNameResolver != null)
				{
					defaultFont = fontNameResolver.GetFontFamily(string.Empty);
				}
				return defaultFont;
			}
		}
	}
}
