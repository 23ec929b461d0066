/*
 * Renders one report item, or only its background, to an image. It wraps the item in a minimal
 * ILayoutArea sized to the requested dimensions and passes that to an IImageRenderer along with
 * the MIME type and resolution. The wrapper reports itself as the first and last piece of the item
 * in both directions, and its content range marks the item as complete. As a result, the renderer
 * treats the item as whole and unsplit. The other layout members, such as Page, Parent and
 * Children, are left unset.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// Provides an ability to render arbitrary report items as images with various formats, such as JPEG, PNG, etc.
    /// </summary>
    public static class ReportItemImageRenderer
    {
        /// <summary>
        /// Renders an arbitrary report item as an image with the specified parameters.
        /// </summary>
        /// <param name="reportItem">The report item.</param>
        /// <param name="imageRenderer">The image renderer.</param>
        /// <param name="size">The image size in pixels.</param>
        /// <param name="dpi">The image resolution (dots per inch).</param>
        /// <param name="mimeType">The image MIME type.</param>
        /// <returns>An image of the report item.</returns>
        public static ImageInfo Render(
            this IReportItem reportItem,
            IImageRenderer imageRenderer,
            SizeF size,
            SizeF dpi,
            string mimeType = "image/png")
        {
            // The requested size becomes the layout area's width and height. No page or parent is
            // attached, so the item is rendered on its own.
            var layoutState = new LayouAreaStub(size.Width, size.Height, reportItem);
            return imageRenderer.Render(layoutState, mimeType, dpi);
        }

        public static ImageInfo RenderBackground(
            this IReportItem reportItem,
            IImageRenderer imageRenderer,
            SizeF size,
            SizeF dpi,
            string mimeType = "image/png")
        {
            var layoutState = new LayouAreaStub(size.Width, size.Height, reportItem);
            // Wraps the item the same way as Render, but asks the renderer to draw only the
            // background.
            return imageRenderer.RenderBackground(layoutState, mimeType, dpi);
        }

        /// <summary>
        /// Left and Top are never assigned and stay 0, which places the item at the origin of the
        /// image. MetadataDictionary, Children, Page, Parent, Name and InteractivityAreas stay
        /// null.
        /// </summary>
        internal class LayouAreaStub : ILayoutArea
        {
            public LayouAreaStub(float width, float height, IReportItem reportItem)
            {
                Width = width;
                Height = height;
                ReportItem = reportItem;


                // The content range receives the size truncated to whole numbers, so 120.8 by 40.5
                // becomes 120 by 40, while Width and Height keep the fractional values.
                ContentRange = new ContentRangeStub(reportItem, (int)width, (int)height);
            }

            public float Left { get; private set; }

            public float Top { get; private set; }

            public float Width { get; private set; }

            public float Height { get; private set; }

            public IContentRange ContentRange { get; private set; }

            /// <summary>
            /// All four edge flags are fixed at true, so the area counts as both the first and last
            /// piece of the item horizontally and vertically.
            /// </summary>
            public bool IsFirstHorizontally => true;

            public bool IsLastHorizontally => true;

            public bool IsFirstVertically => true;

            public bool IsLastVertically => true;

            public IMetadataDictionary MetadataDictionary { get; private set; }

            public System.Collections.Generic.IReadOnlyList<ILayoutArea> Children { get; private set; }

            public ILayoutPage Page { get; private set; }

            public ILayoutArea Parent { get; private set; }

            public string Name { get; private set; }

            public IReportItem ReportItem { get; private set; }

            public System.Collections.Generic.IList<InteractiveArea> InteractivityAreas { get; private set; }

            private class ContentRangeStub : IStaticContentRange
            {
                public bool CompleteItemHorizontally { get; } = true;

                public bool CompleteItemVertically { get; } = true;

                public ContentRangeStub(IReportItem reportItem, int w, int h)
                {
                    Owner = reportItem;
                    ItemWidth = w;
                    ItemHeight = h;
                }

                public IReportItem Owner { get; }

                /// <summary>
                /// The start and end ranges in both directions are never assigned and remain 0. The
                /// two Complete flags declare that the item is fully contained.
                /// </summary>
                public float StartVertRange { get; }

                public float EndVertRange { get; }

                public float StartHorzRange { get; }

                public float EndHorzRange { get; }

                public int ItemWidth { get; }
                public int ItemHeight { get; }
            }
        }
    }
}
