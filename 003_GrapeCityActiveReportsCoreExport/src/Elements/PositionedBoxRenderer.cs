/*
 * Renders a container area as an absolutely placed box that is sized to the area and offset from
 * its parent. It then renders each visible, non-excluded child through the renderer that the main
 * context picks for it. When the area has interactive regions, the children are wrapped in one
 * link carrying the area's action.
 */
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    /// <summary>
    /// Renders an absolutely positioned box with its child areas.
    /// </summary>
    internal sealed class PositionedBoxRenderer : AreaRendererBase
    {
        private const string PositionStyleString = "width:{0};height:{1};top:{2};left:{3};z-index:{4};";

        /// <summary>
        /// Renders the box and its child areas.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="layoutArea">The layout area.</param>
        /// <param name="options">The options for rendering layout area.</param>
        internal override void RenderArea(RenderContext context, ILayoutArea layoutArea, RenderFlags options)
        {
            // Nothing is written when there is no content.
            if (layoutArea.ContentRange == null)
            {
                return;
            }

            // These values stay zero, so the offsets are simply the distance from the parent; for
            // example, a top of 2000 twips in a parent at 500 gives 1500. The z-index is always 0.
            float borderWidthLeft = 0;
            float borderWidthRight = 0;
            int zIndex = 0;

            string style = string.Format(
                CultureInfo.InvariantCulture,
                "width:{0};height:{1};top:{2};left:{3};z-index:{4};box-sizing:border-box;position:absolute;",
                HtmlFormatter.GetTranslatedLength(layoutArea.Width, context.MainContext.Units),
                HtmlFormatter.GetTranslatedLength(layoutArea.Height, context.MainContext.Units),
                HtmlFormatter.GetTranslatedLength(layoutArea.Top - layoutArea.Parent.Top - borderWidthLeft / 2, context.MainContext.Units),
                HtmlFormatter.GetTranslatedLength(layoutArea.Left - layoutArea.Parent.Left - borderWidthRight / 2, context.MainContext.Units),
                zIndex);

            var attributes = new System.Collections.Specialized.NameValueCollection { { "style", style } };
            context.BodyWriter.AddAttributes(attributes);
            
            WriteDocumentMapLinks(context, layoutArea, null);
            WriteTocBookmarkLinks(context, layoutArea, null);

            // A null or empty interactivity list renders the children directly, without a link.
            if (layoutArea.InteractivityAreas != null && layoutArea.InteractivityAreas.Count > 0)
            {
                var action = layoutArea.GetAction();
                LinkRenderer.RenderLink(context, _ => RenderChildren(context, layoutArea), action, null, null, null, null, true);
            }
            else
            {
                RenderChildren(context, layoutArea);
            }
            
            // The box is closed only after the children, so they are nested inside it.
            context.BodyWriter.CloseElement();
            context.BodyWriter.StartInline();
        }

        void RenderChildren(RenderContext context, ILayoutArea layoutArea)
        {
            if (layoutArea.Children == null)
                return;

            // Hidden children are filtered out first and excluded ones are skipped. A child with
            // no renderer is skipped, and each child starts with empty flags.
            foreach (var child in layoutArea.Children.Where(e => !HtmlFormatter.IsHidden(e)))
            {
                if (HtmlFormatter.IsExcluded(child))
                    continue;

                var renderer = context.MainContext.GetRenderer(child);
                renderer?.RenderArea(context, child, RenderFlags.Empty);
            }
        }
    }
}
