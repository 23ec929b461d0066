/*
 * Renders a line report item as an absolutely positioned box, one of whose borders draws the line.
 * Vertical and horizontal lines use a left or top border on a box of zero width or zero height.
 * Diagonal lines use a bottom border on a box as long as the line, rotated about its left edge.
 * The position is relative to the parent area. The CSS goes into a shared class, except in
 * mail-message mode, where it is inlined. Translate converts twips into the output length unit.
 */
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    /// <summary>
    /// Converts a Line report item to HTML.
    /// </summary>
    internal sealed class BorderRenderer : AreaRendererBase
    {
        /// <summary>
        /// Renders a line report item.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="layoutArea">The layout area.</param>
        /// <param name="options">The options for rendering layout area.</param>
        internal override void RenderArea(RenderContext context, ILayoutArea layoutArea, RenderFlags options)
        {
            // Nothing is written when there is no content, nor when the default border style is
            // "none".
            if (layoutArea.ContentRange == null)
            {
                return;
            }

            IStyle style = layoutArea.ContentRange.Owner.Style;
            string borderStyle = (style.DefaultBorderStyle ?? "").ToLowerInvariant();
            if (string.Equals(borderStyle, "none", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            System.Drawing.PointF from, to;

            // When the item's width and height have opposite signs, the line runs from the
            // top-right corner to the bottom-left corner. Otherwise it runs from top-left to
            // bottom-right.
            if (Math.Sign(layoutArea.ContentRange.Owner.Width.ToTwips()) != Math.Sign(layoutArea.ContentRange.Owner.Height.ToTwips()))
            {
                from = new System.Drawing.PointF(layoutArea.Left + layoutArea.Width, layoutArea.Top);
                to = new System.Drawing.PointF(layoutArea.Left, layoutArea.Top + layoutArea.Height);
            }
            else
            {
                from = new System.Drawing.PointF(layoutArea.Left, layoutArea.Top);
                to = new System.Drawing.PointF(layoutArea.Left + layoutArea.Width, layoutArea.Top + layoutArea.Height);
            }

            borderStyle = HtmlFormatter.FixBorderLineStyle(borderStyle);
            double dx = to.X - from.X;
            double dy = to.Y - from.Y;

            string css, width, height, left, top;
            var strColor = CssColor.Color(style.DefaultBorderColor);
            var strWidth = style.DefaultBorderWidth.ToString(CultureInfo.InvariantCulture);
            // A zero horizontal delta means a vertical line. Left is moved back by half the border
            // width so the stroke is centred on the line; for example, a 20-twip border at 1000
            // twips from the parent starts at 990.
            if (dx == 0)
            {
                css = string.Format(
                    CultureInfo.InvariantCulture,
                    "border-left-color:{0};border-left-style:{1};border-left-width:{2};",
                    strColor,
                    borderStyle,
                    strWidth);
                width = "0";
                height = Translate(context, layoutArea.Height);
                left = Translate(context, layoutArea.Left - (layoutArea.Parent?.Left ?? 0) - style.DefaultBorderWidth.ToTwips() / 2);
                top = Translate(context, layoutArea.Top - (layoutArea.Parent?.Top ?? 0));
            }
            else if (dy == 0)
            {
                // A horizontal line uses the top border, and top is moved up by half the border
                // width in the same way.
                css = string.Format(
                    CultureInfo.InvariantCulture,
                    "border-top-color:{0};border-top-style:{1};border-top-width:{2};",
                    strColor,
                    borderStyle,
                    strWidth);
                width = Translate(context, layoutArea.Width);
                height = "0";
                left = Translate(context, layoutArea.Left - (layoutArea.Parent?.Left ?? 0));
                top = Translate(context, layoutArea.Top - (layoutArea.Parent?.Top ?? 0) - style.DefaultBorderWidth.ToTwips() / 2);
            }
            else
            {
                // For a diagonal line, the box width is the line length and the rotation is
                // atan(dy/dx) rounded to three places. For example, a 1440 by 1440 twip area gives
                // a length of about 2036.5 and an angle of 0.785 rad.
                double lenght = Math.Sqrt(dx * dx + dy * dy);
                double angle = Math.Round(Math.Atan(dy / dx), 3);

                string radAngStr = string.Format(
                    CultureInfo.InvariantCulture, // because of decimals
                    "rotate({0}rad)", 
                    angle);

                css = string.Format(
                    CultureInfo.InvariantCulture,
                    "border-bottom:{0} {1} {2};transform:{3};transform-origin:left;",
                    strWidth,
                    borderStyle,
                    strColor,
                    radAngStr);
                
                width = Translate(context, (float)Math.Round(lenght, 3));
                height = "0";

                float l = layoutArea.Left - (layoutArea.Parent?.Left ?? 0);
                // A negative angle comes only from the top-right to bottom-left case. The box then
                // starts at the bottom-left corner by adding the area height to top, and the
                // rotation turns it up toward the top-right.
                float t = layoutArea.Top - (layoutArea.Parent?.Top ?? 0) + (angle >= 0 ? 0 : layoutArea.Height);

                left = Translate(context, l);
                top = Translate(context, t);
            }

            NameValueCollection attributes = new NameValueCollection();

            // Outside mail-message mode, the CSS becomes a class. In mail-message mode, a diagonal
            // line is written only when its translated left and top are both "0"; otherwise the
            // method returns with nothing written.
            if (!context.MainContext.IsMailMessageMode)
            {
                string styleName = context.MainContext.StyleManager.GetStyleName(css, context.PageNumber);
                attributes.Add("class", styleName);
            }
            else if (dx != 0 && dy != 0)
            {
                if (top != "0" || left != "0")
                {
                    return;
                }
            }

            // In an HtmlPage context, a line whose visibility is deferred is registered with the
            // deferred contents, and the returned id is set on the element.
            if (context is HtmlPage)
            {
                if (context?.MainContext.DeferredContents != null 
                    && ReportItemExtensions.IsDelayedHidded(layoutArea.ReportItem))
                {
                    var deferredLineId = context?.MainContext.DeferredContents.Add(
                        layoutArea,
                        options,
                        context.PageNumber);

                    attributes["id"] = deferredLineId;
                }
            }

            string augmented = string.Format(
                CultureInfo.InvariantCulture,
                "width:{0};height:{1};left:{2};top:{3};box-sizing:border-box;position:absolute;",
                width,
                height,
                left,
                top);

            // Mail-message mode inlines the border CSS here, because no class was added for it.
            if (context.MainContext.IsMailMessageMode)
            {
                augmented += css;
            }

            // Lines flagged DelayedVisible start hidden.
            if ((options.Flags & RenderOptions.DelayedVisible) != 0)
            {
                augmented += "visibility:hidden;";
            }

            attributes.Add("style", augmented);

            var line = layoutArea.ReportItem;
            if (line != null && !string.IsNullOrEmpty(line.Bookmark))
            {
                attributes.Add("id", context.MainContext.LinkProvider.BookmarkLinkTarget(line.Bookmark));
            }

            WriteDocumentMapLinks(context, layoutArea, null);
            WriteTocBookmarkLinks(context, layoutArea, null);

            // Writes the attributes and a single space as content, then closes the element.
            context.BodyWriter.AddAttributes(attributes);
            context.BodyWriter.Write(" ");
            context.BodyWriter.CloseElement();
        }

        /// <summary>
        /// Convert rectangle version line to style
        /// </summary>
        /// <param name="context">The current context</param>
        /// <param name="size">Size in twips</param>
        /// <returns>The string value to set in to styles</returns>
        static string Translate(RenderContext context, float size)
        {
            // A TwipsTranslator context translates the value itself. Otherwise zero becomes "0"
            // with no unit, and other values are converted to the main context's units.
            if (context is TwipsTranslator tdRenderer)
            {
                return tdRenderer.TranslateTwips(size);
            }

            return size == 0f ? "0" : HtmlFormatter.GetTranslatedLength(size, context.MainContext.Units);
        }
    }
}
