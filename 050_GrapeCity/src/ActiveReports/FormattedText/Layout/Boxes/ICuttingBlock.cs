using System.ComponentModel;

namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes
{
    /// <summary>
    /// Represents a block that can be cut at a given height.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface ICuttingBlock
    {
        /// <summary>
        /// Calculates the cut position within the available height.
        /// </summary>
        /// <param name="availableHeight">The available height.</param>
        /// <returns>The cut position.</returns>
        float CalcCut(float availableHeight);
    }
}
