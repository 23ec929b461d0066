/*
 * Creates the Figure structure element for one layout area and wraps the area's drawn content as
 * marked content of that element. The element goes under the given parent or one found from the
 * area's ancestry, and carries the area bounds and an accessible description.
 */
using C2 = GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf.Tags;
using C3 = GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using C = System.Drawing;
using D = GrapeCity.ActiveReports.Extensibility.Layout;
using I2 = GrapeCity.Documents.Pdf;
using I3 = GrapeCity.Documents.Pdf.Structure;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
    internal class FigureTagRenderer : LayoutTagger
    {
        public FigureTagRenderer(TaggingState state) : base(state, C2.TagType.Figure)
            {
            }

            public override void PreRender(D::ILayoutArea area, I2::Page page, I3::StructElement parent = null)
            {
                var stack = LayoutTagger.BuildAreaStack(area);
                // The parent search starts from the first child of the structure tree root and
                // runs only when no parent is passed.
                var root = page.Doc.StructTreeRoot.Children[0];
                var figureParent = parent ?? LayoutTagger.FindParentElement(root, stack);
                var structElement = LayoutTagger.CreateTaggedElement(page, TagKind, LayoutTagger.GetAreaName(area),
                    new C::RectangleF(area.Left, area.Top, area.Width, area.Height),
                    GetAccessibleDescription(area));
                AddMarkedContent(page, figureParent, structElement, area);
            }

            /// <summary>
            /// A non-empty AccessibleDescription wins. Otherwise, and for items without
            /// IAccessibleItem, the text is the item name followed by its runtime type name, e.g.
            /// "Logo (Picture)".
            /// </summary>
            private static string GetAccessibleDescription(D::ILayoutArea area)
            {
                if (area.ReportItem is C3::IAccessibleItem accessibleItem)
                {
                    if (!string.IsNullOrEmpty(accessibleItem.AccessibleDescription))
                    {
                        return accessibleItem.AccessibleDescription;
                    }

                    return $"{area.ReportItem.Name} ({area.ReportItem.GetType().Name})";
                }

                return $"{area.ReportItem.Name} ({area.ReportItem.GetType().Name})";
            }
        }
}
