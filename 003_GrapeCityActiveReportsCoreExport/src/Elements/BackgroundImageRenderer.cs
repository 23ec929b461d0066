/*
 * Renders an image report item as a div whose CSS background shows the image, with the item's
 * sizing and alignment mapped to CSS background rules. WriteBackgroundImage builds one style
 * string and turns it into a class name through the page style manager. When the image needs
 * clipping, or is SVG, it nests the styled div inside an outer div with hidden overflow. Layout
 * lengths are in twips and are divided by 20 to get points. OpenContainer and CloseContainer
 * bracket this output in the container element.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    /// <summary>
    /// Converts a Image report item to HTML.
    /// </summary>
    internal sealed class BackgroundImageRenderer : BackgroundRendererBase
    {
        /// <summary>
        /// Renders the content of the image report item.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="layoutArea">The layout area.</param>
        /// <param name="image">The image report item.</param>
        /// <param name="sizing">The sizing type.</param>
        /// <param name="size">The image size.</param>
        /// <param name="src">The image source.</param>
        /// <param name="needsBackgroundPositionData">Specifies whether the background position data should be generated.</param>
        /// <param name="zeroBorder">Specifies whether to set "0" value for the "border" attribute.</param>
        /// <param name="supportSubStyleComponent">Specifies whether the background size is set relative to the container.</param>
        protected override void WriteBackgroundImage(RenderContext context, ILayoutArea layoutArea, IImage image, ImageSizing sizing, System.Drawing.SizeF size, string src, bool needsBackgroundPositionData, bool zeroBorder, bool supportSubStyleComponent)
        {
            // This div receives the tooltip. It also receives either the background class or, when
            // a wrapper is needed, the overflow class.
            context.BodyWriter.OpenElement("div");

            Length.Unit units = context.MainContext.Units;

            var toolTip = layoutArea.ContentRange.Owner.ToolTip;
            if (!string.IsNullOrEmpty(toolTip))
                context.BodyWriter.AddAttribute("title", toolTip);

            var styleBuilder = new System.Text.StringBuilder();
            styleBuilder.Append("background-repeat:no-repeat;background-origin:content-box;");

            styleBuilder.Append("background-image:url('" + src + "');");

            styleBuilder.Append("box-sizing:border-box;");

            GetPadding(layoutArea, out var ml, out var mt, out var mr, out var mb);

            styleBuilder.Append("width:100%;height:100%;");

            // The box available to the image is the item size from a static content range, or the
            // area size otherwise, minus the padding on both sides. For example, a 2880-twip width
            // with 100 twips of padding on each side leaves 2680.
            float width = ((layoutArea.ContentRange as IStaticContentRange)?.ItemWidth ?? layoutArea.Width) - ml - mr;
            float height = ((layoutArea.ContentRange as IStaticContentRange)?.ItemHeight ?? layoutArea.Height) - mt - mb;

            bool useSecondDivForBackground = false;

            string backgroundPosition;
            switch (sizing)
            {
                // Fit stretches the image over the whole box, either relative to the container or
                // as explicit points. For example, a 2880 by 1440 twip box gives "144pt 72pt".
                case ImageSizing.Fit:
                    if (supportSubStyleComponent)
                    {
                        styleBuilder.Append("background-size:100% 100%;");
                    }
                    else
                    {
                        styleBuilder.Append(
                            string.Format(
                                System.Globalization.CultureInfo.InvariantCulture,
                                "background-size: {0}pt {1}pt;",
                                System.Math.Round(width / 20f, 2),
                                System.Math.Round(height / 20f, 2)));
                    }

                    break;

                case ImageSizing.FitProportional:
                    if (supportSubStyleComponent)
                    {
                        styleBuilder.Append("background-size:contain;");
                    }
                    else if (size.Width != 0f && size.Height != 0f)
                    {
                        // The image is scaled by the larger image-to-box ratio so that both sides
                        // fit. For example, a 2000 by 1000 image in a 1000 by 1000 box gives
                        // needBoth 2 and a size of 1000 by 500, written as 50pt 25pt. A zero image
                        // side skips the explicit size.
                        float needBoth = System.Math.Max(size.Width / width, size.Height / height);

                        styleBuilder.Append(
                            string.Format(
                                System.Globalization.CultureInfo.InvariantCulture,
                                "background-size: {0}pt {1}pt;",
                                System.Math.Round(size.Width / needBoth / 20f, 2),
                                System.Math.Round(size.Height / needBoth / 20f, 2)));
                    }

                    break;

                case ImageSizing.AutoSize:
                case ImageSizing.Clip:
                    if (size.Width != 0f && size.Height != 0f)
                    {
                        // AutoSize and Clip keep the image's natural size. The wrapper with hidden
                        // overflow is needed when the image is larger than the box on a side that
                        // has right or bottom padding, or when explicit position data must be
                        // combined with any padding.
                        if (mr > 0f && size.Width > width ||
                        mb > 0f && size.Height > height ||
                        (needsBackgroundPositionData && (ml > 0f || mt > 0f || mr > 0f || mb > 0f)))
                        {
                            useSecondDivForBackground = true;
                        }

                        styleBuilder.Append(string.Format(CultureInfo.InvariantCulture, "background-size: {0}pt {1}pt;", Math.Round(size.Width / 20, 2), Math.Round(size.Height / 20, 2)));
                    }

                    break;
            }

            // SVG images are always placed inside the wrapper div as well.
            if (!useSecondDivForBackground && image.MimeType == "image/svg+xml")
                useSecondDivForBackground = true;

            backgroundPosition = string.Empty;
            // Explicit position data comes only from a static content range. When none is
            // produced, the item's alignment is used instead.
            if (needsBackgroundPositionData && layoutArea.ContentRange is IStaticContentRange)
            {
                backgroundPosition = GetBackgroundPositionStyle((IStaticContentRange)layoutArea.ContentRange, units);
            }

            if (string.IsNullOrEmpty(backgroundPosition))
            {
                // AutoSize writes no alignment, so the image stays at the CSS default corner of
                // the content box. Otherwise "middle" becomes the CSS keyword "center", and other
                // alignment values are written as they are.
                if (sizing != ImageSizing.AutoSize)
                {
                    styleBuilder.Append(
                        "background-position-x:" +
                        (image.HorizontalAlignment.ToLower() == "middle" ? "center" : image.HorizontalAlignment) +
                        ";");
                    styleBuilder.Append(
                        "background-position-y:" +
                        (image.VerticalAlignment.ToLower() == "middle" ? "center" : image.VerticalAlignment) +
                        ";");
                }
            }
            else
            {
                styleBuilder.Append(backgroundPosition);
            }

            if (useSecondDivForBackground)
            {
                // The overflow class goes on the div opened first. The inner div opened next
                // receives the background class, so the clipping applies to the background box.
                context.BodyWriter.AddAttribute(
                    "class",
                    context.MainContext.StyleManager.GetStyleName(
                        "width:100%;height:100%;overflow:hidden;",
                        context.PageNumber));
                context.BodyWriter.OpenElement("div");
            }

            if (styleBuilder.Length > 0)
            {
                context.BodyWriter.AddAttribute(
                    "class",
                    context.MainContext.StyleManager.GetStyleName(styleBuilder.ToString(), context.PageNumber));
            }

            if (zeroBorder)
            {
                context.BodyWriter.AddAttribute("border", "0");
            }

            // Closes the styled div, then the outer div if a wrapper was opened, so every element
            // opened above is closed.
            context.BodyWriter.CloseElement();

            if (useSecondDivForBackground)
            {
                context.BodyWriter.CloseElement();
            }
        }

        /// <summary>
        /// Opens the container element for the image.
        /// </summary>
        /// <param name="layoutArea">The layout area of an item.</param>
        /// <param name="context">The context.</param>
        /// <param name="ph">The flags for rendering layout area.</param>
        /// <param name="attributes">The attributes.</param>
        protected override void OpenContainer(ILayoutArea layoutArea, RenderContext context, RenderFlags ph, System.Collections.Specialized.NameValueCollection attributes)
        {
            // This pairs with CloseContainer around the background output; both call StartInline
            // on the writer.
            OpenElement(context, layoutArea, ph, "div", attributes);
            context.BodyWriter.StartInline();
        }

        /// <summary>
        /// Closes element that was opened for the image.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void CloseContainer(RenderContext context)
        {
            context.BodyWriter.StartInline();
            context.BodyWriter.CloseElement();
        }
    }
}
