/*
 * Drives a page-by-page image export whose calls must come in order. IGenerator.Init builds the
 * text metrics and the cached image manager, takes stream 1 from the provider and creates the
 * writer. Each NewPage hands the previous page to ConvertFrame and returns a canvas over fresh
 * graphics. Dispose writes the last page and closes the writer and stream. Subclasses supply the
 * writer, graphics, frame conversion and image loading, and they share options through the
 * protected info field. Init must run before NewPage or Dispose, because the writer and stream are
 * created only there.
 */
namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
    using System.Drawing;
    using System.IO;

    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Drawing.Core;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Rendering.Export;
    using GrapeCity.ActiveReports.Rendering.Image;

    using GrapeCity.Documents.Drawing;

    internal abstract class ImageGeneratorBase<T> : IGenerator, System.IDisposable
        where T : System.IDisposable
    {
        /// <summary>
        /// Used by subclasses to turn twip page sizes into pixels at the configured DPI.
        /// </summary>
        protected const float TwipsInInch = 1440f;
        protected readonly PageExportOptions info;
        private readonly System.Func<int, Stream> streamProvider;

        private readonly IRenderersFactory renderersFactory;
        private readonly IImageConverterService converterService;
        private readonly LineBreakingAlgorithm lineBreaking;
        private IFontsFactory fonts;
        private ITextMetricsProvider metricsProvider;
        private CachedImageManager imageConverter;
        private T writer;
        private Stream currentStream;

        public ImageGeneratorBase(PageExportOptions info, System.Func<int, Stream> streamProvider, IRenderersFactory renderersFactory,
            IFontsFactory fonts, IImageConverterService converterService, LineBreakingAlgorithm lineBreaking)
        {
            this.info = info;
            this.streamProvider = streamProvider;

            // A null factory falls back to the shared default instance.
            this.renderersFactory = renderersFactory ?? GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance;
            this.converterService = converterService;
            this.lineBreaking = lineBreaking;
            this.fonts = fonts;
        }

        public virtual void Dispose()
        {
            // The last page drawn has not been written yet, so it is flushed before the writer
            // closes.
            ConvertFrame(writer);

            // to get rid of the reference
            fonts = null;
            metricsProvider = null;
            // The writer is disposed before the stream is flushed and closed, so anything it
            // writes on disposal still reaches the stream.
            writer.Dispose();
            currentStream.Flush();
            currentStream.Close();
            currentStream.Dispose();
            if (imageConverter != null)
            {
                imageConverter.Dispose();
                imageConverter = null;
            }
        }

        protected abstract T CreateWriter(Stream stream);

        protected abstract GcGraphics CreateGraphics(SizeF size);

        protected abstract void ConvertFrame(T writer);

        protected abstract IImage LoadImage(Stream stream);

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        public ITextMetricsProvider MetricsProvider => metricsProvider;

        public IRenderersFactory RenderersFactory => renderersFactory;

        void IGenerator.Init(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport report)
        {
            metricsProvider = new TextMetricsProvider(fonts, new TextMetricsProvider.TextSettings {LineBreaking = lineBreaking});
            imageConverter = new CachedImageManager(LoadImage, converterService);
            // Only stream number 1 is requested, so every page ends up in the same output.
            currentStream = streamProvider(1);
            writer = CreateWriter(currentStream);
        }

        public IInteractivityRenderer InteractivityRenderer { get; }

        /// <summary>
        /// Written from its callers (the page and item renderers): the previous page goes to the writer as a frame, and
        /// the new page is drawn in twips on a canvas over the graphics CreateGraphics makes.
        /// </summary>
        IDrawingCanvas IGenerator.NewPage(int pageNumber, SizeF pageSize)
        {
            // A no-op on the first page, because the subclass has no bitmap yet.
            ConvertFrame(writer);
            return new GraphicsCanvas(CreateGraphics(pageSize), fonts,
                new GraphicsCanvas.CanvasSettings { ImageManager = imageConverter, LineBreaking = lineBreaking });
        }
    }
}
