/*
 * Measures an inline-block element by running inline layout on its own content and then asking its
 * line layout for the resulting size.
 */
using System.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class InlineBlockLayout : TableCell2
    {
        public InlineBlockLayout(StyledElement element, ILayoutBox parent, RenderContext context)
            : base(element, parent, context)
        {
        }

        protected override SizeF MeasureContent(SizeF availableSize)
        {
            // Subtracts entries 1 and 3 of the border, margin and padding arrays from the
            // available width; MaxSize on the next line still gets the untrimmed size.
            float contentWidth = availableSize.Width - (((HtmlBox)this).Spacing.borderWidths[3] + ((HtmlBox)this).Spacing.borderWidths[1] + ((HtmlBox)this).Spacing.margins[3] + ((HtmlBox)this).Spacing.margins[1] + ((HtmlBox)this).Spacing.paddings[3] + ((HtmlBox)this).Spacing.paddings[1]);
            ((HtmlBox)this).LineLayout.MaxSize = availableSize;
            LayoutEngine2.LayoutInline(this);
            return ((HtmlBox)this).LineLayout.CalcSize(contentWidth, -1f);
        }
    }
}
