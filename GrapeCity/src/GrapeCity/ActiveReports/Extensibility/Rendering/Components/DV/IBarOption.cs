namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The bar shape options of a plot; null means unset.
    /// </summary>
    public interface IBarOption
    {
        /// <summary>
        /// The bottom width.
        /// </summary>
        double? BottomWidth { get; }

        /// <summary>
        /// The neck height.
        /// </summary>
        double? NeckHeight { get; }

        /// <summary>
        /// The overlap.
        /// </summary>
        double? Overlap { get; }

        /// <summary>
        /// The top width.
        /// </summary>
        double? TopWidth { get; }

        /// <summary>
        /// The width.
        /// </summary>
        double? Width { get; }
    }
}
