namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The plot encodings.
    /// </summary>
    public interface IPlotEncodings
    {
        /// <summary>
        /// The values encodings.
        /// </summary>
        IItemCollection<IValueAggregateEncoding> Values { get; }

        /// <summary>
        /// The category encoding.
        /// </summary>
        ICategoryEncoding Category { get; }

        /// <summary>
        /// The detail encoding.
        /// </summary>
        IItemCollection<IDetailEncoding> Details { get; }

        /// <summary>
        /// The color encoding.
        /// </summary>
        IAggregateEncoding Color { get; }

        /// <summary>
        /// The shape encoding.
        /// </summary>
        IAggregateEncoding Shape { get; }

        /// <summary>
        /// The size encoding.
        /// </summary>
        IAggregateEncoding Size { get; }
    }
}
