/*
 * Renders a report item through a custom control data renderer. When that renderer supplies JSON,
 * the JSON is written to a separate stream, and the item becomes a div that points to it through
 * data attributes. Otherwise the base class renders the item as an image. The custom renderer also
 * decides whether the background style is kept. Image maps, the opening of the div with hidden
 * overflow and the closing are overridden, so both paths produce a div container.
 */
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rendering.Components;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    internal class ControlDataRenderer : ImageAreaRendererBase
    {
        /// <summary>
        /// Set once by the constructor and consulted on every render and every background check.
        /// </summary>
        private IHtmlControlDataRenderer _customRenderer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDataRenderer"/>
        /// </summary>
        /// <param name="renderer">The custom control data renderer.</param>
        /// <param name="renderersFactory"></param>
        public ControlDataRenderer(
            IHtmlControlDataRenderer renderer,
            IRenderersFactory renderersFactory) : base(renderersFactory)
        {
            _customRenderer = renderer;
        }

        /// <summary>
        /// Renders a container referring to the control data if the custom renderer provides it; otherwise, renders an image.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="area">The layout area.</param>
        /// <param name="options">The options for rendering layout area.</param>
        internal override void RenderArea(RenderContext context, ILayoutArea area, RenderFlags options)
        {
            string imageName;
            // The name returned here is also the base of the JSON stream name; for example, "Map1"
            // gives "Map1-data".
            imageName = context.MainContext.GetImageName(area.ContentRange.Owner.Name, context);

            var info = new RenderingContextInfo(context.MainContext.HtmlSettings, area, context.MainContext.LinkProvider, context.MainContext.BookmarkDictionary, context.IsSnapshotLimitedInteractivity);

            var data = _customRenderer.GetData(info);
            // Null or empty JSON falls through to the base image rendering.
            if (!string.IsNullOrEmpty(data.JsonData))
            {
                var jsonStream = context.MainContext.GetImageStream(imageName + "-data", "text/json");

                // The writer leaves the stream open when it is disposed, so that its buffer is
                // flushed first; the outer using then disposes the stream.
                using (var sr = jsonStream.Stream)
                using (var sw = new StreamWriter(sr, Encoding.UTF8, 1024, true))
                {
                    sw.Write(data.JsonData);
                }

                // The stream URI becomes data-stream and the renderer's name becomes data-type.
                // The div is opened without padding.
                var jsonSrc = HtmlFormatter.GetSrcUri(jsonStream.Uri, context);
                var attributes = new NameValueCollection()
                {
                    { "data-stream", jsonSrc },
                    { "data-type", data.Name }
                };
            
                WriteImageAttributes(area, context, options.AddFlags(RenderOptions.NoPadding), attributes);

                WriteDocumentMapLinks(context, area, null);
                WriteBookmark(context, area);
                WriteTocBookmarkLinks(context, area, null);
                
                // The JSON path closes its own div and returns, so the base rendering does not
                // also run.
                CloseArea(context);

                return;
            }

            base.RenderArea(context, area, options);
        }

        protected override bool ShouldKeepBackground(RenderContext context, ILayoutArea area)
        {
            // This check passes no link provider and no bookmark dictionary, only the settings,
            // the area and the interactivity flag.
            var info = new RenderingContextInfo(context.MainContext.HtmlSettings, area, null, null, context.IsSnapshotLimitedInteractivity);

            return _customRenderer.UseBackgroundImageStyle(info);
        }

        protected override void WriteImageMap(RenderContext context, ILayoutArea layoutArea, string mapName)
        {
            context.BodyWriter.OpenElement("map");
            context.BodyWriter.AddAttribute("name", mapName);
            // Each interactive region becomes map areas offset by the negative of the area's left
            // and top, so their coordinates are relative to the image. Each map area gets a link
            // with the region's action and tooltip.
            foreach (InteractiveArea area in layoutArea.InteractivityAreas)
            {
                IEnumerable<ImageMapArea> mapAreas = GetImageMapAreas(area.Region, -layoutArea.Left, -layoutArea.Top);
                foreach (ImageMapArea mapArea in mapAreas)
                {
                    LinkRenderer.RenderLink(context, null, area.Action, null, area.Tooltip, mapArea, null, false);
                }
            }

            context.BodyWriter.CloseElement();
        }

        /// <summary>
        /// Closes the div tag.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void CloseArea(RenderContext context)
        {
            context.BodyWriter.CloseElement();
        }

        protected override void WriteImageAttributes(ILayoutArea layoutArea, RenderContext context, RenderFlags xe, System.Collections.Specialized.NameValueCollection attributes)
        {
            // Adds HideOverflow to whatever flags are passed, including NoPadding from the JSON
            // path.
            OpenElement(context, layoutArea, xe.AddFlags(RenderOptions.HideOverflow), "div", attributes);
        }
    }
}
