using GrapeCity.ActiveReports.PageReportModel.DV;
using Orientation = GrapeCity.DataVisualization.Chart.Orientation;
using LegendType = GrapeCity.DataVisualization.Options.LegendType;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    using Position = GrapeCity.ActiveReports.PageReportModel.Position;
    /// <summary>
    /// Legend options.
    /// </summary>
    public interface ILegendOption
    {
        /// <summary>
        /// Gets a value indicating whether this is hidden.
        /// </summary>
        /// <value>
        /// <c>true</c> if hidden; otherwise, <c>false</c>.
        /// </value>
        bool Hidden { get; }

        /// <summary>
        /// Gets the orientation.
        /// </summary>
        /// <value>
        /// The orientation.
        /// </value>
        Orientation Orientation { get; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        Position Position { get; }

        /// <summary>
        /// Gets the style.
        /// </summary>
        /// <value>
        /// The style.
        /// </value>
        IStyle Style { get; }

        /// <summary>
        /// Gets the text style.
        /// </summary>
        /// <value>
        /// The text style.
        /// </value>
        IStyle TextStyle { get; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; }

        /// <summary>
        /// Gets the title style.
        /// </summary>
        /// <value>
        /// The title style.
        /// </value>
        IStyle TitleStyle { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        LegendType Type { get; }

        /// <summary>
        /// Gets the icon color.
        /// </summary>
        /// <value>
        /// The icon color.
        /// </value>
        string IconColor { get; }

        /// <summary>
        /// Gets the max width of the box.
        /// </summary>
        /// <value>
        /// The max width.
        /// </value>
        double? MaxWidth { get; }

        /// <summary>
        /// Gets the max height of the box.
        /// </summary>
        /// <value>
        /// The max height.
        /// </value>
        double? MaxHeight { get; }

        /// <summary>
        /// Gets the range options.
        /// </summary>
        /// <value>
        /// The range options.
        /// </value>
        IItemCollection<ILegendRangeOption> RangeOptions { get; }
    }
}
