/*
 * Turns one report item into an image by wrapping it in a minimal ILayoutArea of the requested
 * size and handing that to an IImageRenderer. The renderer is asked for either the full item or
 * its background only. The area sits at origin 0,0, reports itself as both first and last in each
 * direction, and carries a content range marking the item complete both ways, so the renderer sees
 * the item whole and unsplit. Parent, page, children, name, metadata and interactive areas are
 * left unset.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Core;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// Utility to produce image representation of ReportItem.
    /// </summary>
    public static class ReportItemImageRenderer
    {
        /// <summary>
        /// Produces image representation of ReportItem.
        /// </summary>
        /// <param name="reportItem">Report item to be represented as an image.</param>
        /// <param name="imageRenderer">Image renderer to be used.</param>
        /// <param name="size">Requested size of the image.</param>
        /// <param name="dpi">Requested image dpi.</param>
        /// <param name="mimeType">Requested image MIME type.</param>
        /// <returns>Image representation of ReportItem.</returns>
        public static ImageInfo Render(this IReportItem reportItem, IImageRenderer imageRenderer, SizeF size, SizeF dpi, string mimeType = "image/png")
        {
            // The item is rendered as a lone area of the requested size; dpi and MIME type, PNG by
            // default, go straight to the renderer.
            return imageRenderer.Render(new LayouAreaStub(size.Width, size.Height, reportItem), mimeType, dpi);
        }

        public static ImageInfo RenderBackground(this IReportItem reportItem, IImageRenderer imageRenderer, SizeF size, SizeF dpi, string mimeType = "image/png")
        {
            // Uses the same wrapping as Render, but calls the renderer's background pass.
            return imageRenderer.RenderBackground(new LayouAreaStub(size.Width, size.Height, reportItem), mimeType, dpi);
        }

        internal class LayouAreaStub : ILayoutArea
        {
            private class ContentRangeStub : IStaticContentRange
            {
                public ContentRangeStub(IReportItem owner, int width, int height)
                {
                    Owner = owner;
                    ItemWidth = width;
                    ItemHeight = height;
                }
                public IReportItem Owner { get; }

                /// <summary>
                /// Start and end ranges in both directions are left at 0.
                /// </summary>
                public float StartVertRange { get; }

                public float EndVertRange { get; }

                public float StartHorzRange { get; }

                public float EndHorzRange { get; }

                public int ItemWidth { get; }

                public int ItemHeight { get; }

                public bool CompleteItemHorizontally { get; } = true;

                public bool CompleteItemVertically { get; } = true;
            }

            public LayouAreaStub(float width, float height, IReportItem ri)
            {
                Width = width;
                Height = height;
                ReportItem = ri;
                // The content range takes the size truncated to whole numbers, e.g. 100.7 by 50.2
                // becomes 100 by 50, while Width and Height keep the fractions.
                ContentRange = new ContentRangeStub(ri, (int)width, (int)height);
            }

            public float Left { get; private set; }

            public float Top { get; private set; }

            public float Width { get; private set; }

            public float Height { get; private set; }

            public IContentRange ContentRange { get; private set; }

            /// <summary>
            /// All four edge flags are true, so the area counts as both the first and the last
            /// piece of the item.
            /// </summary>
            public bool IsFirstHorizontally => true;

            public bool IsLastHorizontally => true;

            public bool IsFirstVertically => true;

            public bool IsLastVertically => true;

            public IMetadataDictionary MetadataDictionary { get; private set; }

            public IReadOnlyList<ILayoutArea> Children { get; private set; }

            public ILayoutPage Page { get; private set; }

            public ILayoutArea Parent { get; private set; }

            public string Name { get; private set; }

            public IReportItem ReportItem { get; private set; }

            public IList<InteractiveArea> InteractivityAreas { get; private set; }
        }
    }
}
