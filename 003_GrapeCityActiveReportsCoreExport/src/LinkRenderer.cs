// Written for the build: writes an item's action as a link in the page HTML export (declared in no version of the
// tree): an anchor around the item's content, or an area of an image map.
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal static class LinkRenderer
    {
        /// <summary>
        /// Writes the content through render (told whether it is inside a link), wrapped in an anchor when the action
        /// leads somewhere; with a map area, writes that area of the image map instead. A bookmark names the anchor.
        /// </summary>
        public static void RenderLink(RenderContext context, Action<bool> render, IAction action, string bookmark = null,
            object tooltip = null, ImageMapArea mapArea = null, string style = null, bool block = false)
        {
            var href = GetHref(context, action);
            var writer = context.BodyWriter;
            if (mapArea != null)
            {
                if (string.IsNullOrEmpty(href))
                    return;
                writer.Begin("area");
                writer.Attribute("shape", mapArea.Shape);
                writer.Attribute("coords", mapArea.Coordinates);
                writer.Attribute("href", href);
                var title = (tooltip as GrapeCity.ActiveReports.Rendering.Components.Tooltip)?.Label ?? tooltip as string;
                if (!string.IsNullOrEmpty(title))
                    writer.Attribute("title", title);
                writer.End();
                return;
            }
            var hasLink = !string.IsNullOrEmpty(href);
            if (!hasLink && string.IsNullOrEmpty(style))
            {
                render?.Invoke(false);
                return;
            }
            writer.Begin(hasLink ? "a" : "div");
            if (hasLink)
                writer.Attribute("href", href);
            if (!string.IsNullOrEmpty(bookmark))
                writer.Attribute("id", context.MainContext.LinkProvider.BookmarkLinkTarget(bookmark));
            if (tooltip is string text && text.Length > 0)
                writer.Attribute("title", text);
            var css = (style ?? string.Empty) + (block && hasLink ? "display:block;" : string.Empty);
            if (css.Length > 0)
                writer.Attribute("style", css);
            writer.StartInline();
            render?.Invoke(hasLink);
            writer.End();
        }

        private static string GetHref(RenderContext context, IAction action)
        {
            if (action == null)
                return null;
            var links = context.MainContext.LinkProvider;
            switch (action.ActionType)
            {
                case ActionType.HyperLink:
                    return string.IsNullOrEmpty(action.HyperLink) ? null : links.Hyperlink(action.HyperLink);
                case ActionType.BookmarkLink:
                    if (string.IsNullOrEmpty(action.BookmarkLink))
                        return null;
                    var page = context.MainContext.BookmarkService?.ResolvePageNumber(action.BookmarkLink) ?? context.PageNumber;
                    return links.BookmarkLink(action.BookmarkLink, page);
                case ActionType.DrillThrough:
                    var drill = action.Drillthrough;
                    return drill == null || string.IsNullOrEmpty(drill.ReportName) ? null : links.DrillthroughLink(drill.ReportName, drill.Parameters);
                default:
                    return null;
            }
        }
    }
}
