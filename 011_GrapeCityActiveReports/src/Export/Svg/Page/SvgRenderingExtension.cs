using System;

namespace GrapeCity.ActiveReports.Export.Svg.Page
{
    using System;
    using System.IO;
    using System.Threading;
    using GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation;
    using GrapeCity.ActiveReports.Drawing.Core;
    using GrapeCity.ActiveReports.Extensibility.Layout;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.ImageRenderers.PageControl;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering.Components.ToC;
    using GrapeCity.ActiveReports.Rendering.Export;
    using GrapeCity.ActiveReports.Rendering.Image;

    /// <summary>
    /// SVG extension for ActiveReports Document rendering
    /// </summary>
    public sealed class SvgRenderingExtension : IDisposable
    {
        private readonly IFontsFactory _fonts;
        private readonly IRenderersFactory _factory;
        private readonly IImageConverterService _converterService;
        private readonly LineBreakingAlgorithm _lineBreaking;
        private readonly ILinkProvider _linkProvider;
        private readonly TextMetricsProvider _textMetricsProvider;
        private bool _disposed;

        /// <summary>
        /// PageRendered event
        /// </summary>
        public event EventHandler PageRendered;

        /// <summary>
        /// Svg Renderering extension export settings structure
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
            /// Gets or sets link provider object
            /// </summary>
            public ILinkProvider LinkProvider;
        }

        /// <summary>
        /// Initializes an instance of the SvgRenderingExtension class with specified fonts factory, renderers factory and settings
        /// </summary>
        /// <param name="fonts">A IFontsFactory object</param>
        /// <param name="renderers">A IRenderersFactory object</param>
        /// <param name="settings">Export settings object</param>
        public SvgRenderingExtension(IFontsFactory fonts, IRenderersFactory renderers, ExportSettings settings)
        {
            this._fonts = fonts;
            // The inner factory gets only line breaking and the converter; text-as-path and
            // interactivity flags keep their defaults, so embedded item images keep interactivity
            // on.
            this._factory = new SvgRenderersFactory(fonts, renderers,
                new SvgRenderersFactory.ExportSettings() { LineBreaking = settings.LineBreaking, ConverterService = settings.ConverterService });
            this._converterService = settings.ConverterService;
            this._lineBreaking = settings.LineBreaking;
            // Without a link provider a default one is used, so link generation never sees a null
            // provider here.
            this._linkProvider = settings.LinkProvider ?? new SvgLinkProvider();
            this._textMetricsProvider = new TextMetricsProvider(this._fonts, new TextMetricsProvider.TextSettings() { LineBreaking = this._lineBreaking });
        }

        /// <summary>
        /// Renders document
        /// </summary>
        /// <param name="report">A report object</param>
        /// <param name="getStream">Function to obtain a writable stream for pages</param>
        public void Render(IReport report, Func<string, Stream> getStream)
        {
            // Default settings give full interactivity, the paginated SVG target and continuous
            // output in one stream.
            this.Render(report, getStream, new SvgSettings());
        }

        /// <summary>
        /// Renders document
        /// </summary>
        /// <param name="report">A report object</param>
        /// <param name="getStream">Function to obtain a writable stream for pages</param>
        /// <param name="settings">Raw exported settings</param>
        public void Render(IReport report, Func<string, Stream> getStream, System.Collections.Specialized.NameValueCollection settings)
        {
            // A null collection is replaced by an empty one, so every setting keeps its default.
            this.Render(report, getStream, new SvgSettings(settings ?? new System.Collections.Specialized.NameValueCollection()));
        }

        /// <summary>
        /// Renders document
        /// </summary>
        /// <param name="report">A report object</param>
        /// <param name="getStream">Function to obtain a writable stream for pages</param>
        /// <param name="settings">Export settings object</param>
        public void Render(IReport report, Func<string, Stream> getStream, SvgSettings settings)
        {
            this.Render(report, getStream, settings, CancellationToken.None, (IProgress<ProgressInfo>)null);
        }

        /// <summary>
        /// Renders document
        /// </summary>
        /// <param name="report">A report object</param>
        /// <param name="getStream">Function to obtain a writable stream for pages</param>
        /// <param name="settings">Export settings object</param>
        /// <param name="cancel">A cancellation token to cancel export</param>
        public void Render(IReport report, Func<string, Stream> getStream, SvgSettings settings, CancellationToken cancel)
        {
            this.Render(report, getStream, settings, cancel, (IProgress<ProgressInfo>)null);
        }

        /// <summary>
        /// Renders document
        /// </summary>
        /// <param name="report">A report object</param>
        /// <param name="getStream">Function to obtain a writable stream for pages</param>
        /// <param name="settings">Export  settings object</param>
        /// <param name="cancel">A cancellation token to cancel export</param>
        /// <param name="progress">A progress notifier</param>
        public void Render(IReport report, Func<string, Stream> getStream, SvgSettings settings, CancellationToken cancel, IProgress<ProgressInfo> progress)
        {
            this.Render(
                report,
                info =>
                {
                    // This adapter hands out page streams only; the ToC request gets null, so the
                    // name-only overloads never write the ToC.
                    switch (info.Type)
                    {
                        case ResourceType.Page:
                            return getStream(info.Name);
                        default:
                            return null;
                    }
                }, settings, cancel, progress);
        }

        /// <summary>
        /// Renders document
        /// </summary>
        /// <param name="report">A report object</param>
        /// <param name="getStream">Function to obtain a writable stream for pages</param>
        /// <param name="settings">Export  settings object</param>
        /// <param name="cancel">A cancellation token to cancel export</param>
        /// <param name="progress">A progress notifier</param>
        public void Render(IReport report, Func<StreamInfo, Stream> getStream, SvgSettings settings, CancellationToken cancel, IProgress<ProgressInfo> progress)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            if (getStream == null)
            {
                throw new ArgumentNullException(nameof(getStream));
            }

            // A null settings object falls back to defaults; the same defaults decide the stream
            // mode below, because a null value reads as false.
            var inset = settings ?? new SvgSettings();
            var pageSettings = new SvgGeneratorSettings
            {
                InteractivityType = inset.InteractivitySupport,
                LineBreaking = this._lineBreaking,

                DrawTextAsPath = inset.DrawTextAsPath,
                EmbedFonts = inset.EmbedFonts,
                WritePageInfo = true
            };

            // The generator is disposed at the end of the block, so streams it gets from getStream
            // are handled by it, not by this method.
            using (var generator = settings?.WriteEachPageInSeparateStream ?? false
                ? new SvgSeparatePageGenerator(getStream, this._factory, pageSettings, this._fonts, this._converterService, this._linkProvider, this._textMetricsProvider)
                : (SvgPageGenerator)new SvgContinuousPageGenerator(getStream, this._factory, pageSettings, this._fonts, this._converterService, this._linkProvider, this._textMetricsProvider))
            {
                // PageRendered is raised once for each finished page, on the rendering thread.
                generator.OnPageReady = () => this.PageRendered?.Invoke(this, EventArgs.Empty);

                var exporter = new DocumentRenderer(report, generator, cancel);

                var layoutTreeKeeper = new LayoutTreeKeeper();
                var generatorSettings = new PageGeneratorSettings
                {
                    TargetDeviceKind = inset.Target,
                    IncludePageMargins = inset.IncludePageMargins,
                    PageSettings = inset.PageSettings,
                    EvalPosition = EvalPosition.Bottom,
                    ProfessionalEdition = true,
                    IsDelayedContentSupported = false,
                    InteractivitySupport = inset.InteractivitySupport,
                    Watermark = null
                };

                // read layout with layout services
                exporter.Render(
                    generatorSettings,
                    progress,
                    layoutTreeKeeper);

                // write toc
                var tocStream = getStream(new StreamInfo(".toc.json", ResourceType.DocumentMap));
                // With no stream or no metadata nothing is written, and a stream that was returned
                // is not disposed here.
                if (tocStream != null && layoutTreeKeeper.LayoutTree?.MetadataDictionary != null)
                {
                    // The report's start page number offsets the page numbers the bookmarks refer
                    // to.
                    var bookmarkService = new BookmarkService(layoutTreeKeeper.LayoutTree.MetadataDictionary, report.StartPageNumber);
                    var toc = bookmarkService.BuildTocTree(this._linkProvider);
                    // An empty ToC root (a leaf) is skipped, so the stream stays untouched and
                    // undisposed in that case.
                    if (toc != null && !toc.IsLeaf)
                    {
                        // The ToC stream is disposed after the JSON is written; the writer flushes
                        // on dispose first.
                        using (tocStream)
                        using (var jsonWriter = new System.Text.Json.Utf8JsonWriter(tocStream))
                        {
                            System.Text.Json.JsonSerializer.Serialize(jsonWriter, toc);
                        }
                    }
                }
            }
        }

        void IDisposable.Dispose()
        {
            if (this._disposed)
            {
                return;
            }

            (this._factory as IDisposable)?.Dispose();

            this._disposed = true;
        }
    }

    /// <summary>
    /// A Stream type
    /// </summary>
    public struct StreamInfo
    {
        /// <summary>
        /// A Stream name
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// A Stream resource type
        /// </summary>
        public readonly ResourceType Type;

        /// <summary>
        /// Initializes an instance of StreamInfo structure
        /// </summary>
        /// <param name="name">A stream name</param>
        /// <param name="type">A resource type</param>
        public StreamInfo(string name, ResourceType type)
        {
            this.Name = name;
            this.Type = type;
        }
    }
}
