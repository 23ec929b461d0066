namespace GrapeCity.ActiveReports.Export.Svg.Page
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation;
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Drawing.Core;
    using GrapeCity.ActiveReports.Extensibility.Layout;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.ImageRenderers.PageControl;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Components.ToC;
    using GrapeCity.ActiveReports.Rendering.Export;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
    using GrapeCity.ActiveReports.Rendering.Image;
    using GrapeCity.ActiveReports.Rendering.Tools;

    /// <summary>
    /// Renders SVG document page
    /// </summary>
    public class SvgDocumentPage
    {
        private readonly SvgPage _page;
        private readonly SvgDrawingCanvas _svgGraphicsCanvas;

        /// <summary>
        /// Pages are created only by the generators in this assembly, which supply the page, its
        /// canvas and the shared interactivity object together.
        /// </summary>
        internal SvgDocumentPage(SvgPage page, SvgDrawingCanvas drawingCanvas, SvgInteractivity2 inter)
        {
            this._page = page;
            this._svgGraphicsCanvas = drawingCanvas;
            // The page-scoped interactivity wraps the shared interactivity object, so every link
            // and bookmark added through it lands on this page.
            this.Interactivity = new SvgInteractivity(page, inter);
        }

        /// <summary>
        /// Gets drawing canvas
        /// </summary>
        public IDrawingCanvas Canvas => this._svgGraphicsCanvas;

        /// <summary>
        /// Gets interactivity renderer
        /// </summary>
        public SvgInteractivity Interactivity { get; }

        /// <summary>
        /// Gets or sets comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Flushes content into stream
        /// </summary>
        /// <param name="stream">A stream object</param>
        public void Flush(Stream stream)
        {
            // The comment is copied onto the page just before saving, so a Comment set after Flush
            // only affects a later Flush.
            this._page.Comment = this.Comment;
            this._page.Save(stream);
        }
    }

    /// <summary>
    /// SVG page interactivity
    /// </summary>
    public class SvgInteractivity : IInteractiveAreaRenderer
    {
        private readonly SvgPage _page;
        private readonly SvgInteractivity2 _renderer;

        internal SvgInteractivity(SvgPage page, SvgInteractivity2 renderer)
        {
            // Both arguments are required, so a wrapper without a page or renderer can never be
            // built.
            this._page = page ?? throw new ArgumentNullException(nameof(page));
            this._renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
        }

        /// <summary>
        /// Adds action
        /// </summary>
        /// <param name="action">An action object</param>
        /// <param name="bounds">Action area bounds</param>
        /// <returns>True if action was resolved to valid link, otherwise false</returns>
        public bool AddAction(ActionBase action, System.Drawing.RectangleF bounds) => this._renderer.AddAction(this._page, action, bounds, null);

        /// <summary>
        /// Adds interactivity object
        /// </summary>
        /// <param name="link">Link value</param>
        /// <param name="area">Link area</param>
        public void AddInteractivity(string link, System.Drawing.RectangleF area)
        {
            this._renderer.AddInteractivity(this._page, link, area);
        }

        /// <summary>
        /// Adds ToC entry
        /// </summary>
        /// <param name="pageNumber">A page number</param>
        /// <param name="bounds">Bounds</param>
        /// <param name="link">Link</param>
        public void AddGoToBookmark(int pageNumber, System.Drawing.RectangleF bounds, string link)
        {
            // The page number and link are passed in the opposite order to this method's
            // parameters; keep the order when editing either signature.
            this._renderer.AddGoToBookmark(this._page, link, bounds, pageNumber);
        }

        /// <summary>
        /// Adds Toc bookmark target
        /// </summary>
        /// <param name="key">ToC key</param>
        /// <param name="pageNumber">A page number</param>
        /// <param name="targetArea">A target area</param>
        public void AddBookmarkTarget(string key, int pageNumber, System.Drawing.RectangleF targetArea)
        {
            // The page number is accepted for the interface shape but not forwarded; the target is
            // tied to this page instead.
            this._renderer.AddBookmarkTarget(this._page, key, targetArea);
        }

        /// <inheritdoc />
        public void RenderInteractiveArea(InteractiveArea area)
        {
            // The constructor already rejects a null renderer, so this check only matters if that
            // guarantee is removed.
            if (this._renderer == null)
            {
                return;
            }

            // The region and the whole area are both passed, so the renderer can read the area's
            // other data alongside its shape.
            this._renderer.AddRegion(area.Region, area, this._page);
        }
    }
}
