using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Represents a block that contains other boxes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IContainingBlock
    {
        /// <summary>
        /// Gets or sets the location of the block.
        /// </summary>
        PointF Location { get; set; }

        /// <summary>
        /// Gets the size of the block.
        /// </summary>
        SizeF Size { get; }

        /// <summary>
        /// Gets whether the children of the block are sorted.
        /// </summary>
        bool HasSortedChildren { get; }

        /// <summary>
        /// Resets the block.
        /// </summary>
        void Reset();

        /// <summary>
        /// Measures the block within the available size.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns>The measured size.</returns>
        SizeF Measure(SizeF availableSize);

        /// <summary>
        /// Draws the block.
        /// </summary>
        /// <param name="context">The render context.</param>
        void Draw(GraphicsRenderContext context);
    }
}
