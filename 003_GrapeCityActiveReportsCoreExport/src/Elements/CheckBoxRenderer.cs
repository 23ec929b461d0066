/*
 * Renders a check box report item as a 180-twip check mark image placed inside a container div.
 * WriteCheckBox computes the space left after the padding and half of each border, and
 * GetCheckPosition places the mark within it according to the check alignment. It then writes
 * either a plain positioned img, or a link of that size holding an img that fills it. The
 * container hides overflow unless the item is inside a table.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    /// <summary>
    /// Converts a check box report item to HTML.
    /// </summary>
    internal sealed class CheckBoxRenderer : ComponentRendererBase
    {
        /// <summary>
        /// Renders the check box image.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="layoutArea">The layout area.</param>
        protected override void WriteCheckBox(RenderContext context, ILayoutArea layoutArea)
        {
            ICheckBox checkBox = (ICheckBox)layoutArea.ReportItem;
            IStyle style = layoutArea.GetStyle();

            var borderStyles = HtmlFormatter.GetActualBorderStyles(style);
            var borderWidths = HtmlFormatter.GetActualBorderWidthsTwips(style, borderStyles);

            GetBasePadding(layoutArea, out var imageMarginLeft, out var imageMarginTop, out var imageMarginRight, out var imageMarginBottom);

            // The bounds start at the base padding and shrink by half of each pair of opposite
            // borders plus both paddings. For example, 1440 twips wide with 20-twip borders and
            // 40-twip padding on each side leaves 1440 - 20 - 80 = 1340.
            RectangleF checkBoxBoundsL = new RectangleF(
                imageMarginLeft,
                imageMarginTop,
                layoutArea.Width - (borderWidths.Left + borderWidths.Right) / 2 - (imageMarginLeft + imageMarginRight),
                layoutArea.Height - (borderWidths.Top + borderWidths.Bottom) / 2 - (imageMarginTop + imageMarginBottom));

            // 180 twips (9pt) is the side of the mark. It is used both to position the mark and to
            // size it below.
            PointF checkMarkLocation = GetCheckPosition(checkBox.CheckAlignment, checkBoxBoundsL, 180f);

            // The hide-overflow format receives the two 180-twip sides, then the mark's Y and X,
            // all converted to the page units.
            string style1 = "position:absolute;box-sizing:border-box;" +
                            string.Format(
                                System.Globalization.CultureInfo.InvariantCulture,
                                HtmlFormatter.GetStyleString(RenderOptions.HideOverflowStyle),
                                HtmlFormatter.GetTranslatedLength(180f, context.MainContext.Units),
                                HtmlFormatter.GetTranslatedLength(180f, context.MainContext.Units),
                                HtmlFormatter.GetTranslatedLength(checkMarkLocation.Y, context.MainContext.Units),
                                HtmlFormatter.GetTranslatedLength(checkMarkLocation.X, context.MainContext.Units));
            
            IAction action = layoutArea.GetAction();
            // Without an action, the img carries the position style itself. With an action, the
            // link carries the position style, and WriteCheckBoxImage fills it with an img at 100%
            // size and object-fit contain.
            if (action == null || action.ActionType == ActionType.None)
            {
                context.BodyWriter.OpenElement("img");
                context.BodyWriter.AddAttribute("style", style1);
                context.BodyWriter.AddAttribute("src", GetCheckImageSource(checkBox));
                context.BodyWriter.CloseElement();
            }
            else
            {
                LinkRenderer.RenderLink(
                    context, _ => WriteCheckBoxImage(context, checkBox), action, null, null, null, style1, false);
            }
        }

        void WriteCheckBoxImage(RenderContext context, ICheckBox checkBox)
        {
            context.BodyWriter.OpenElement("img");
            context.BodyWriter.AddAttribute("style", "width: 100%; height: 100%; display: block; object-fit:contain;");
            context.BodyWriter.AddAttribute("src", GetCheckImageSource(checkBox));
            context.BodyWriter.CloseElement();
        }

        /// <summary>
        /// Opens the container element for the check box.
        /// </summary>
        /// <param name="layoutArea">The layout area.</param>
        /// <param name="context">The context.</param>
        /// <param name="flags">The flags.</param>
        /// <param name="attributes">The attributes.</param>
        protected override void OpenContainer(ILayoutArea layoutArea, RenderContext context, RenderFlags flags, System.Collections.Specialized.NameValueCollection attributes)
        {
            // Overflow is hidden only outside tables; inside a table the flags are passed on
            // unchanged.
            var options = (flags.Flags & RenderOptions.InTable) != 0 ? flags : flags.AddFlags(RenderOptions.HideOverflow);
            OpenElement(context, layoutArea, options, "div", attributes);
        }
        
        /// <summary>
        /// Closes the container element.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void CloseContainer(RenderContext context)
        {
            context.BodyWriter.CloseElement();
        }
    }
}
