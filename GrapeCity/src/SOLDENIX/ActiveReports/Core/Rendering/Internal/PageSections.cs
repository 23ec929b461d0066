/*
 * Holds the header, body and footer grid cells of a page, taken from the Body of each block layout
 * result, where a missing result gives a null cell. When the outer footer is missing, a footer
 * found on a PageSections object inside the body cell is lifted up to this level.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class PageSections
    {
        public readonly IGridCell2<ILayoutGroup<ILayoutItem>> Header;
        public readonly IGridCell2<ILayoutGroup<ILayoutItem>> Body;
        public readonly IGridCell2<ILayoutGroup<ILayoutItem>> Footer;

        public PageSections(IBlockLayoutResult<IGridCell2<ILayoutGroup<ILayoutItem>>> header, IBlockLayoutResult<IGridCell2<ILayoutGroup<ILayoutItem>>> body, IBlockLayoutResult<IGridCell2<ILayoutGroup<ILayoutItem>>> footer)
        {
            this.Header = header != null ? header.Body : null;
            this.Body = body != null ? body.Body : null;
            this.Footer = footer != null ? footer.Body : null;

            // When only the body has content and that body's Item is itself a PageSections with a
            // footer, the inner body and footer replace the outer body and leave no footer. A
            // nested PageSections without a footer is kept as the body unchanged.
            if (this.Footer == null && this.Body != null)
            {
                PageSections nested = this.Body.Item as PageSections;
                if (nested != null && nested.Footer != null)
                {
                    this.Body = nested.Body;
                    this.Footer = nested.Footer;
                }
            }
        }
    }
}
