using System;

namespace GrapeCity.ActiveReports.Export.Svg.Page
{
    using GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation;
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Drawing.Core;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Export;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
    using GrapeCity.ActiveReports.Rendering.Image;
    using GrapeCity.ActiveReports.Rendering.Tools;

    /// <summary>
    /// Provides extension to get renderers with IRenderersFactory service
    /// </summary>
    public sealed class SvgRenderersFactory : IRenderersFactory, IDisposable
    {
        private readonly IRenderersFactory _graphicsFactory;
        private readonly IImageRenderer _imageRenderer;
        private bool _disposed;

        /// <summary>
        /// Svg renderers factory export settings structure
        /// </summary>
        public struct ExportSettings
        {
            /// <summary>
            /// Gets or sets image data converter service
            /// </summary>
            public IImageConverterService ConverterService;

            /// <summary>
            /// Gets or sets line breaking algorithm
            /// </summary>
            public LineBreakingAlgorithm LineBreaking;

            /// <summary>
            /// Gets or sets whether use text as path rendering or natively
            /// </summary>
            public bool DrawTextAsPath;

            /// <summary>
            /// Gets or sets whether embedded graphics into image or use direct image reference
            /// </summary>
            [System.Obsolete("Will be removed in next versions")]
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public bool EmbeddedImage;

            /// <summary>
            /// Gets or sets whether disable element interactivity
            /// </summary>
            public bool DoNotSupportInteractivity;

            /// <summary>
            /// Gets or sets whether disable element interactive parameters
            /// </summary>
            public bool DoNotSupportInteractiveParameters;
        }

        private SvgRenderersFactory(
            IRenderersFactory graphicsFactory = null)
        {
            // Without a supplied factory the process-wide default renderers are used to find
            // per-item renderers.
            this._graphicsFactory = graphicsFactory ?? RenderersFactory.Instance;
        }

        /// <summary>
        /// Initializes an instance of SvgRenderersFactory class with a fonts factory, renderers factory and export settings
        /// </summary>
        /// <param name="fonts">A IFontsFactory object</param>
        /// <param name="renderers">A IRenderersFactory object</param>
        /// <param name="settings">Export settings object</param>
        public SvgRenderersFactory(IFontsFactory fonts, IRenderersFactory renderers, ExportSettings settings)
            : this(renderers)
        {
            // A null fonts argument falls back to the default factory for text metrics only; the
            // image renderer still receives the original, possibly null, value.
            var fontServices = fonts ?? FontsFactory.Instance;
            var textMetricsProvider = new TextMetricsProvider(fontServices, new TextMetricsProvider.TextSettings() { LineBreaking = settings.LineBreaking });
            // Interactivity is off for the embedded document settings, while the two flags passed
            // last still control item-level interactivity and interactive parameters.
            this._imageRenderer = new SvgImageRenderer(fonts, this._graphicsFactory, new SvgSettings
            {
                InteractivitySupport = InteractivityType.None,
                DrawTextAsPath = settings.DrawTextAsPath,
            }, settings.ConverterService, settings.LineBreaking, textMetricsProvider, !settings.DoNotSupportInteractivity, !settings.DoNotSupportInteractiveParameters);
        }

        /// <inheritdoc />
        public TRenderer GetRenderer<TRenderer>(IReportItem reportItem) where TRenderer : class, IRenderer
        {
            // Image requests are answered with the SVG image renderer whenever a graphics renderer
            // exists for the item, so graphical items become embedded SVG.
            if (typeof(TRenderer) == typeof(IImageRenderer))
            {
                // Check if existern map renderer supports images rendering
                if (reportItem is GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMap)
                {
                    var imageRenderer = this._graphicsFactory.GetRenderer<IImageRenderer>(reportItem);
                    if (imageRenderer != null)
                    {
                        return (TRenderer)imageRenderer;
                    }
                }

                // verify whether graphic renderer exists
                if (this._graphicsFactory.GetRenderer<IGraphicsRenderer>(reportItem) != null)
                {
                    return (TRenderer)this._imageRenderer;
                }

                // verify whether graphic renderer exists
                if (RenderersFactory.Instance.GetRenderer<IGraphicsRenderer>(reportItem) != null)
                {
                    return (TRenderer)this._imageRenderer;
                }
            }

            // For any other renderer kind, the supplied factory is asked first and the SVG image
            // renderer is only a fallback.
            var renderer = this._graphicsFactory.GetRenderer<TRenderer>(reportItem);
            if (renderer == null && this._graphicsFactory.GetRenderer<IGraphicsRenderer>(reportItem) != null)
            {
                return (TRenderer)this._imageRenderer;
            }

            if (renderer == null && RenderersFactory.Instance.GetRenderer<IGraphicsRenderer>(reportItem) != null)
            {
                return (TRenderer)this._imageRenderer;
            }

            return renderer;
        }

        /// <summary>
        /// A second Dispose is ignored because of the flag.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (this._disposed)
            {
                return;
            }

            (this._imageRenderer as IDisposable)?.Dispose();

            this._disposed = true;
        }
    }
}
