/*
 * Renders a layout area whose content is an image. It asks the factory for an IImageRenderer for
 * the report item, then opens the wrapper through the abstract WriteImageAttributes. It then
 * writes link and bookmark anchors, the image itself, an optional image map, and finally calls
 * CloseArea. The image is written to a separate stream and referenced by URI (with a cid: prefix
 * in mail mode), inlined as SVG markup in a span, or embedded as base64 data. The image style uses
 * the area's size, with negative margins equal to its border widths.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;


namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{

    internal abstract class ImageAreaRendererBase : AreaRendererBase
    {
        /// <summary>
        /// Supplies the per-item image renderer on each RenderArea call.
        /// </summary>
        private readonly IRenderersFactory _renderersFactory;

        /// <summary>
        /// Receives the flags with NoPadding added; attrs may already hold the deferred-content id.
        /// </summary>
        protected abstract void WriteImageAttributes(ILayoutArea layoutArea, RenderContext context, RenderFlags flags, NameValueCollection attrs);

        /// <summary>
        /// Called last, after the image and any image map, to close what WriteImageAttributes
        /// opened.
        /// </summary>
        protected abstract void CloseArea(RenderContext context);

        public ImageAreaRendererBase(IRenderersFactory renderersFactory)
        {
            _renderersFactory = renderersFactory;
        }

        internal override void RenderArea(RenderContext context, ILayoutArea layoutArea, RenderFlags flags)
        {
            // Returns before any markup is written when there is no content range, no renderer, or
            // no image stream, so the wrapper is never opened in those cases.
            if (layoutArea.ContentRange == null)
                return;
            // The image name serves both as the external stream name and as the suffix of the
            // image map name.
            var imgName = context.MainContext.GetImageName(layoutArea.ContentRange.Owner.Name, context);
            var textRenderer = _renderersFactory.GetRenderer<IImageRenderer>(layoutArea.ReportItem);
            var attrs = new NameValueCollection();
            if (textRenderer == null)
                return;
            // The image is rendered at 96 by 96 DPI.
            var img = textRenderer.Render(layoutArea, HtmlFormatter.CreateImageRenderContext(context), new SizeF(96f, 96f));
            if (img == null || img.Stream == null)
                return;
            if (img != null && string.IsNullOrEmpty(HtmlFormatter.GetAreaBackgroundColor(layoutArea)) && !ShouldKeepBackground(context, layoutArea))
                flags = flags.AddFlags(RenderOptions.NoBackground);
            // On an HtmlPage with deferred contents, delayed-hidden items and items with
            // bookmark-link actions get a registered id, so they can be addressed later.
            if (context is HtmlPage && context.MainContext.DeferredContents != null && (layoutArea.ReportItem.IsDelayedHidded() ||
                layoutArea.InteractivityAreas != null && layoutArea.InteractivityAreas.Any(x => x.Action?.ActionType == ActionType.BookmarkLink)))
            {
                attrs.Add("id", context.MainContext.DeferredContents.Add(layoutArea, flags, context.PageNumber));
            }
            WriteImageAttributes(layoutArea, context, flags.AddFlags(RenderOptions.NoPadding), attrs);
            WriteDocumentMapLinks(context, layoutArea);
            WriteBookmark(context, layoutArea);
            WriteTocBookmarkLinks(context, layoutArea);
            var hasLinks = layoutArea.InteractivityAreas?.Count > 0;
            // Images are embedded when there are no HTML settings, or when embedding is on and MHT
            // output is off; otherwise they go to a separate stream.
            var renderImage = context.MainContext.HtmlSettings == null || context.MainContext.HtmlSettings.EmbedImages && !context.MainContext.HtmlSettings.MhtOutput;
            if (!renderImage || context.MainContext.IsMailMessageMode)
            {
                // The rendered stream is copied into the image stream, which is disposed by the
                // using block.
                var imageStream = context.MainContext.GetImageStream(imgName, img.MimeType);
                using (var output = imageStream.Stream)
                    img.Stream.CopyTo(output);
                var src = HtmlFormatter.GetSrcUri(imageStream.Uri, context);
                if (context.MainContext.IsMailMessageMode)
                    src = "cid:" + src;
                context.BodyWriter.Begin("img");
                context.BodyWriter.Attribute("src", src);
                context.BodyWriter.Attribute("alt", GetDescription(layoutArea.ReportItem));
            }
            else if (img.MimeType == "image/svg+xml" && !hasLinks)
            {
                context.BodyWriter.Begin("span");
            }
            else
            {
                context.BodyWriter.Begin("img");
                context.BodyWriter.Attribute("src", ImageRegistry.ToBase64String(img.Stream, img.MimeType));
                context.BodyWriter.Attribute("alt", GetDescription(layoutArea.ReportItem));
            }
            var tooltip = layoutArea.ContentRange.Owner.ToolTip;
            if (!string.IsNullOrEmpty(tooltip))
                context.BodyWriter.Attribute("title", tooltip);
            var needMap = false;
            var mapName = string.Empty;
            // Linked images reference a map named after the image; the map itself is written only
            // when settings exist and MHT output is off.
            if (hasLinks)
            {
                mapName = "reportItemImageMap_" + imgName;
                context.BodyWriter.Attribute("usemap", "#" + mapName);
                context.BodyWriter.Attribute("style", "border : none");
                needMap = context.MainContext.HtmlSettings != null && !context.MainContext.HtmlSettings.MhtOutput;
            }
            // The img or span is sized to the area, with margins that offset the border widths.
            var units = context.MainContext.Units;
            var width = HtmlFormatter.GetTranslatedLength(layoutArea.Width, units);
            var height = HtmlFormatter.GetTranslatedLength(layoutArea.Height, units);
            var sb = new StringBuilder();
            sb.Append(GetSizeStyle(width, height));
            sb.Append(GetBorderMarginStyle(layoutArea, units));
            context.BodyWriter.Attribute("style", sb.ToString());
            if (renderImage && img.MimeType == "image/svg+xml" && !hasLinks)
            {
                // The SVG text is read from the stream's current position and written as the
                // span's content.
                context.BodyWriter.Content(new StreamReader(img.Stream).ReadToEnd());
            }
            context.BodyWriter.End();
            if (needMap) 
                WriteImageMap(context, layoutArea, mapName);
            CloseArea(context);
        }

        /// <summary>
        /// Returns one negative margin per side whose border width is non-zero; for example, a top
        /// border width t gives margin-top set to -t, and zero sides add nothing.
        /// </summary>
        protected static string GetBorderMarginStyle(ILayoutArea x, Length.Unit units)
        {
            var b = HtmlFormatter.GetAreaBorderWidths(x, units, true);
            var left = b.Left;
            var top = b.Top;
            var right = b.Right;
            var bottom = b.Bottom;
            return
                (top.IsZero ? string.Empty : $"margin-top:{-top};") +
                (left.IsZero ? string.Empty : $"margin-left:{-left};") +
                (right.IsZero ? string.Empty : $"margin-right:{-right};") +
                (bottom.IsZero ? string.Empty : $"margin-bottom:{-bottom};");
        }

        /// <summary>
        /// By default an image area with no background color gets NoBackground; subclasses can
        /// override this to keep it.
        /// </summary>
        protected virtual bool ShouldKeepBackground(RenderContext context, ILayoutArea area) { return false;  }

        /// <summary>
        /// Each interactivity region is turned into map areas shifted by the area's negative Left
        /// and Top, so coordinates become relative to the image, and each area is rendered as a
        /// link.
        /// </summary>
        protected virtual void WriteImageMap(RenderContext context, ILayoutArea layoutArea, string mapName)
        {
            context.BodyWriter.Begin("map");
            context.BodyWriter.Attribute("name", mapName);
            foreach (var interactivityArea in layoutArea.InteractivityAreas)
            {
                foreach (var area in GetImageMapAreas(interactivityArea.Region,
                    -layoutArea.Left, -layoutArea.Top))
                {
                    LinkRenderer.RenderLink(context, null, interactivityArea.Action, 
                        null, null, area, null, false);
                }
            }
            context.BodyWriter.End();
        }

        // Get imagemap areas for region, applying offset
        protected static IEnumerable<ImageMapArea> GetImageMapAreas(RegionEx region, float offsetX, float offsetY)
        {
            // Rectangle entities are offset and emitted as rect areas; all others become polygons.
            // Example: a rect at (100,50) in an area at (80,40) becomes (20,10).
            foreach (var area in region.Compile().Entities)
            {
                if (area.IsRect)
                {
                    var rect = area.Rectangle;
                    rect.Offset(offsetX, offsetY);
                    yield return ImageMapArea.Rect(rect);
                    continue;
                }
                yield return ImageMapArea.Polygon(
                    area.Points.Select(x => new PointF(x.X + offsetX, x.Y + offsetY)).ToList());
            }
        }

        /// <summary>
        /// Uses the accessible description when the item provides a non-empty one, otherwise the
        /// item name.
        /// </summary>
        protected virtual string GetDescription(IReportItem reportItem)
        {
            return reportItem is IAccessibleItem aItem && !string.IsNullOrEmpty(aItem?.AccessibleDescription) ?
                aItem?.AccessibleDescription : reportItem.Name;
        }
    }
}
