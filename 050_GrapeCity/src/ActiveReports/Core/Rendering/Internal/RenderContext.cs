/*
 * Bundles the layout options, text metrics provider and image locator service used while
 * rendering, and derives a default font name from the metrics provider when it can.
 */
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class RenderContext
    {
        private readonly LayoutOptions _resources;
        private readonly ITextMetricsProvider _metricsProvider;

        public RenderContext(LayoutOptions resources, ITextMetricsProvider metricsProvider, GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService imageService)
        {
            _resources = resources;
            _metricsProvider = metricsProvider;
            ImageService = imageService;
        }

        public LayoutOptions Resources => _resources;
        public ITextMetricsProvider MetricsProvider => _metricsProvider;
        public GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService ImageService { get; }

        private string _defaultFont;
        public string DefaultFont
        {
            get
            {
                if (_defaultFont != null)
                    return _defaultFont;

                // Only a provider that also implements IFontNameResolver yields a font; otherwise
                // the field stays null and this check is repeated on every read, while a non-null
                // result is cached for later reads.
                if (MetricsProvider is IFontNameResolver resolver)
                    _defaultFont = resolver.GetFontFamily(string.Empty);

                return _defaultFont;
            }
        }
    }
}
