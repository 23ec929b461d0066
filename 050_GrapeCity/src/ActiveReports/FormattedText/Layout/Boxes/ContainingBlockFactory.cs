using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;

namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Factory class for creating IContainingBlock objects
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ContainingBlockFactory
    {
        /// <summary>
        /// Creates and returns new IContainingBlock object.
        /// </summary>
        /// <param name="html">HTML text</param>
        /// <param name="resourceLocator">Object of ResourceLocator</param>
        /// <param name="metricsProvider">Object of ITextMetricsProvider</param>
        /// <param name="imageLocator">Image Locator</param>
        /// <param name="size">SizeF object</param>
        /// <returns>IContainingBlock object</returns>
        public static IContainingBlock Create(string html, ResourceLocator resourceLocator, ITextMetricsProvider metricsProvider, IImageLocatorService imageLocator, Func<SizeF> size)
        {
            try
            {
                var document = HtmlParser.FromString(html);
                document.ResourceLocator = resourceLocator;

                // Content is laid out from the body element only; HTML without a body gives null
                // instead of a box.
                if (!(document.SelectSingleNode("//*[local-name()='body']") is ElementNode content))
                {
                    return null;
                }

                // The size delegate is kept rather than read now, so the root block follows later
                // changes in the available size.
                InitialContainingBlock initial = new InitialContainingBlock(size);

                var context = new RenderContext(new LayoutOptions(), metricsProvider, imageLocator);

                return new BlockBox(content, initial, context);
            }
            catch (Rendering.RenderingTree.Components.FormattedText.SgmlReader.SgmlParseException exception)
            {
                throw new FormattedTextException(exception);
            }
        }

        /// <summary>
        /// Implementation of <see cref="ILayoutBox" />, which sets MaxSize and ChildSize.
        /// </summary>
        private sealed class InitialContainingBlock : ILayoutBox
        {
            private readonly Func<SizeF> _size;

            /// <summary>
            /// Initializes a new instance of the <see cref="InitialContainingBlock" /> class.
            /// </summary>
            public InitialContainingBlock(Func<SizeF> size)
            {
                _size = size;
            }

            /// <inheritdoc />
            public SizeF ChildSize => new SizeF(_size.Invoke().Width, _size.Invoke().Height);

            /// <inheritdoc />
            public SizeF MaxSize => new SizeF(_size.Invoke().Width, _size.Invoke().Height);

            /// <inheritdoc />
            public ILayoutBox Parent => null;

            /// <inheritdoc />
            public System.Collections.Generic.IList<LayoutBox2> Children => null;

            /// <inheritdoc />
            public PointF CurrentOffset => PointF.Empty;
        }
    }
}
