/*
 * Renders one report item's layout area as an SVG image, or passes it to another image renderer
 * when a different MIME type is asked for and the factory has one. Every render reuses one lazily
 * built page generator whose output callback reads the outputStream field. So each call first puts
 * in a new MemoryStream, renders into it, saves the pages and returns a copy of the bytes. Render
 * passes true for withoutBorders and RenderBackground passes false. Disposing releases the
 * generator, and a later render builds a new one.
 */
namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
    using System;
    using System.IO;
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Drawing.Core;
    using GrapeCity.ActiveReports.Extensibility.Layout;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering.Export;
    using GrapeCity.ActiveReports.Rendering.Image;
    using GrapeCity.ActiveReports.Export.Svg.Page;

    internal class SvgImageRenderer : IImageRenderer, IRenderer, IDisposable
    {
        private const string SvgMimeType = "image/svg+xml";

        private readonly IFontsFactory fonts;
        private readonly IRenderersFactory renderersFactory;
        private readonly IImageConverterService converterService;
        private readonly LineBreakingAlgorithm lineBreaking;
        private readonly ITextMetricsProvider textMeasuriment;
        private readonly bool withInteractivity;
        private readonly bool withInteractiveParameters;
        private readonly SvgSettings docSettings;

        /// <summary>
        /// Created on the first render and reused afterwards.
        /// </summary>
        private SvgSeparatePageGenerator renderer;
        /// <summary>
        /// Replaced on every render; the generator writes to whichever stream this field holds when
        /// it saves.
        /// </summary>
        private MemoryStream outputStream;

        public SvgImageRenderer(
            IFontsFactory fonts,
            IRenderersFactory renderersFactory,
            SvgSettings settings,
            IImageConverterService converterService,
            LineBreakingAlgorithm lineBreaking,
            ITextMetricsProvider textMetricsProvider,
            bool withInteractivity,
            bool withInteractiveParameters)
        {
            this.fonts = fonts;
            this.renderersFactory = renderersFactory;
            this.converterService = converterService;
            this.lineBreaking = lineBreaking;
            this.textMeasuriment = textMetricsProvider;
            this.docSettings = settings;
            this.withInteractivity = withInteractivity;
            this.withInteractiveParameters = withInteractiveParameters;
        }

        public ImageInfo Render(ILayoutArea area, string mimeType, System.Drawing.SizeF dpi)
        {
            // For any other MIME type, a renderer from the factory takes over; if the factory has
            // none, the area is still rendered as SVG.
            if (mimeType != SvgMimeType)
            {
                var imageRenderer = this.renderersFactory.GetRenderer<IImageRenderer>(area.ReportItem);
                if (imageRenderer != null)
                {
                    return imageRenderer.Render(area, mimeType, dpi);
                }
            }

            return this.RenderInternal(area, true);
        }

        public ImageInfo RenderBackground(ILayoutArea area, string mimeType, System.Drawing.SizeF dpi)
        {
            if (mimeType != SvgMimeType)
            {
                var imageRenderer = this.renderersFactory.GetRenderer<IImageRenderer>(area.ReportItem);
                if (imageRenderer != null)
                {
                    return imageRenderer.RenderBackground(area, mimeType, dpi);
                }
            }

            return this.RenderInternal(area, false);
        }

        // Private Methods (3) 

        private ImageInfo RenderInternal(ILayoutArea item, bool withoutBorders)
        {
            // A fresh stream must be in place before the generator saves, because GetOutputStream
            // returns this field rather than a stream fixed at construction.
            this.outputStream = new MemoryStream();
            this.PrepareBuilder();

            var generateTask = new ItemRenderer(item, this.renderer, this.withInteractivity, this.withInteractiveParameters);
            generateTask.Render(TargetDeviceKind.PaginatedSvg, withoutBorders, true, false);

            this.renderer.SavePages();

            // ToArray copies the bytes, so the returned stream is separate from the buffer that
            // the next call replaces.
            return new ImageInfo(new MemoryStream(this.outputStream.ToArray()), SvgMimeType);
        }

        /// <summary>
        /// After the first call the existing generator is kept, together with the settings it was
        /// built with.
        /// </summary>
        private void PrepareBuilder()
        {
            if (this.renderer != null)
            {
                return;
            }

            var settings = new SvgGeneratorSettings
            {
                InteractivityType = this.docSettings.InteractivitySupport,
                DrawTextAsPath = this.docSettings?.DrawTextAsPath ?? false,
                EmbedFonts = this.docSettings?.EmbedFonts ?? false,
                LineBreaking = this.lineBreaking
            };

            this.renderer = new SvgSeparatePageGenerator(
                this.GetOutputStream,
                this.renderersFactory,
                settings,
                this.fonts,
                this.converterService,
                linkProvider: null,
                this.textMeasuriment);
        }

        /// <summary>
        /// The stream info argument is ignored, so every page and resource goes to the current
        /// buffer.
        /// </summary>
        private Stream GetOutputStream(StreamInfo _) => this.outputStream;

        #region IDisposable Support

        void IDisposable.Dispose()
        {
            // The field is cleared before disposal, so a second Dispose does nothing and a later
            // render builds a new generator.
            using (this.renderer)
            {
                this.renderer = null;
            }
        }

        #endregion
    }
}
