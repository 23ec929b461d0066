/*
 * Bundles what a renderer needs for one drawing pass: target device, canvas, text metrics,
 * renderer factory, bookmark service, flags choosing whether content, background and borders are
 * drawn, and an optional evaluation message. The canvas and renderer factory must be non-null,
 * while the other references may be null. The public constructor leaves the patch collector null;
 * CreateInstance is the way to supply one.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System;

namespace GrapeCity.ActiveReports.Drawing
{
    public class GraphicsRenderContext
    {
        public ITargetDevice TargetDevice { get; }
        public IDrawingCanvas Canvas { get; }
        public ITextMetricsProvider MetricsProvider { get; }
        public IRenderersFactory RenderersFactory { get; }
        public IBookmarkService BookmarkService { get; }
        /// <summary>
        /// A plain mutable field, unlike the get-only properties, so it can be changed after
        /// construction; it starts false.
        /// </summary>
        public bool RenderDynamicallyHidden;
        public bool DoContent { get; }
        public bool DoBackground { get; }
        public bool DoBorders { get; }
        public EvalMessageInfo EvalMessage { get; }
        /// <summary>
        /// Null unless a collector was passed through CreateInstance.
        /// </summary>
        internal IPatchCollector PatchCollector { get; }

        private GraphicsRenderContext(ITargetDevice device, IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, IBookmarkService bookmarkService,
            EvalMessageInfo evalMessage = null, bool doContent = true, bool doBackground = true, bool doBorders = true, IPatchCollector patchCollector = null)
        {
            TargetDevice = device;
            // Canvas and renderer factory throw ArgumentNullException when null; the device,
            // metrics and bookmark service are stored as given.
            Canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            MetricsProvider = metricsProvider;
            RenderersFactory = renderersFactory ?? throw new ArgumentNullException(nameof(renderersFactory));
            BookmarkService = bookmarkService;
            DoContent = doContent;
            DoBackground = doBackground;
            DoBorders = doBorders;
            EvalMessage = evalMessage;
            PatchCollector = patchCollector;
        }

        public GraphicsRenderContext(ITargetDevice device, IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, IBookmarkService bookmarkService,
            EvalMessageInfo evalMessage = null, bool doContent = true, bool doBackground = true, bool doBorders = true) : this(device, canvas, metricsProvider, renderersFactory, bookmarkService, evalMessage, doContent, doBackground, doBorders, (IPatchCollector)null)
        {
        }

        /// <summary>
        /// Same defaults as the public constructor, with the patch collector added as a last
        /// optional argument.
        /// </summary>
        public static GraphicsRenderContext CreateInstance(ITargetDevice device, IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, IBookmarkService bookmarkService,
            EvalMessageInfo evalMessage = null, bool doContent = true, bool doBackground = true, bool doBorders = true, IPatchCollector patchCollector = null) =>
            new GraphicsRenderContext(device, canvas, metricsProvider, renderersFactory, bookmarkService, evalMessage, doContent, doBackground, doBorders, patchCollector);
    }

    /// <summary>
    /// Immutable text to show on rendered pages, with whether page margins are included and where
    /// the message is placed.
    /// </summary>
    public class EvalMessageInfo
    {
        public readonly string Text;
        public readonly bool IncludePageMargins;
        public readonly EvalPosition Position;
        /// <summary>
        /// Null when the public constructor is used; only the internal one sets it.
        /// </summary>
        internal readonly FontInfo Font;

        /// <summary>
        /// Chains to the public constructor for the shared fields, then adds the font.
        /// </summary>
        internal EvalMessageInfo(string text, bool includePageMargins, EvalPosition position, FontInfo font) : this(text, includePageMargins, position)
        {
            Font = font;
        }

        public EvalMessageInfo(string text, bool includePageMargins, EvalPosition position)
        {
            Text = text;
            IncludePageMargins = includePageMargins;
            Position = position;
        }
    }
}
