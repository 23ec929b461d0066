/*
 * A table-cell-based box whose content size comes from inline line layout rather than from cell
 * measuring.
 */
using System.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
  internal class InlineLayout : TableCell2 {
    public InlineLayout(ElementNode element, ILayoutBox container, RenderContext context) : base(element, container, context) {
    }

    protected override SizeF MeasureContent(SizeF maxSize) {
      // Inner width for lines: for example, a max width of 200 minus borders 1+1, margins 5+5 and
      // paddings 4+4 leaves 180. LineLayout still receives the full maxSize before layout runs.
      float width = maxSize.Width - (Style.BorderWidths[(int) BoxSide.Left] + Style.BorderWidths[(int) BoxSide.Right] + Style.Margins[(int) BoxSide.Left] + Style.Margins[(int) BoxSide.Right] + Style.Paddings[(int) BoxSide.Left] + Style.Paddings[(int) BoxSide.Right]);
      LineLayout.MaxSize = maxSize;
      LayoutEngine.LayoutInline(this);
      return LineLayout.CalcSize(width, -1);
    }
  }
}
