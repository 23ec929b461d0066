using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;

namespace GrapeCity.ActiveReports.Drawing
{
    /// <summary>
    /// Graphics render context
    /// </summary>
    public class GraphicsRenderContext
    {
        /// <summary>
        /// Gets the target device that is used for rendering.
        /// </summary>
        public ITargetDevice TargetDevice { get; }
        /// <summary>
        /// Gets the graphics device that is used for rendering.
        /// </summary>
        public IDrawingCanvas Canvas { get; }
        /// <summary>
        /// Gets the text metrics provider.
        /// </summary>
        public ITextMetricsProvider MetricsProvider { get; }
        /// <summary>
        /// Gets the renderers factory.
        /// </summary>
        public IRenderersFactory RenderersFactory { get; }
        /// <summary>
        /// Gets bookmark services for Table of content.
        /// </summary>
        public IBookmarkService BookmarkService { get; }
        /// <summary>
        /// Gets whether content of items drawn with this context should be rendered.
        /// </summary>
        public bool DoContent { get; }
        /// <summary>
        /// Gets whether background of items drawn with this context should be rendered.
        /// </summary>
        public bool DoBackground { get; }
        /// <summary>
        /// Gets whether borders of items drawn with this context should be rendered.
        /// </summary>
        public bool DoBorders { get; }
        /// <summary>
        /// Gets information about custom message that should be rendered with PDF export.
        /// </summary>
        public EvalMessageInfo EvalMessage { get; }
        /// <summary>
        /// <para><c>true</c> if rendering implicitly due to high dpi graphics rendering implementation; <c>false</c> otherwise</para>
        /// <para> If <c>true</c>, visibility conditions for ReportItem should be checked and try to render if TRUE.</para>
        /// </summary>
        public bool RenderDynamicallyHidden = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsRenderContext"/> class.
        /// </summary>
        /// <param name="device">The target device.</param>
        /// <param name="canvas">The canvas.</param>
        /// <param name="metricsProvider">The text metrics provider.</param>
        /// <param name="renderersFactory">The renderers factory.</param>
        /// <param name="bookmarkService">The Bookmark Service.</param>
        /// <param name="evalMessage">The eval message.</param>
        /// <param name="doContent">if set to <c>true</c> then items will be rendered with content.</param>
        /// <param name="doBackground">if set to <c>true</c> then items will be rendered with background.</param>
        /// <param name="doBorders">if set to <c>true</c> then items will be rendered with borders.</param>
        /// <exception cref="ArgumentNullException"><paramref name="canvas"/> or <paramref name="renderersFactory"/> is null.</exception>
        public GraphicsRenderContext(ITargetDevice device, IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, IBookmarkService bookmarkService, EvalMessageInfo evalMessage = null, bool doContent = true, bool doBackground = true, bool doBorders = true) {
            this.TargetDevice = device;
            // Canvas and renderers factory are required; device, metrics provider, bookmark
            // service and eval message may be null.
            this.Canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            this.MetricsProvider = metricsProvider;
            this.RenderersFactory = renderersFactory ?? throw new ArgumentNullException(nameof(renderersFactory));
            this.BookmarkService = bookmarkService;
            this.DoContent = doContent;
            this.DoBackground = doBackground;
            this.DoBorders = doBorders;
            this.EvalMessage = evalMessage;
        }
    }
}
