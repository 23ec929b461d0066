namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Where a gridline label sits along its line, in quarter steps from Near to Far. Near is the
    /// zero value. Values follow declaration order, so keep the order when adding members.
    /// </summary>
    public enum MapLabelPositionType
    {
        Near,
        OneQuarter,
        Center,
        ThreeQuarters,
        Far
    }

    /// <summary>
    /// Represents gridlines for Map.
    /// </summary>
    public interface IMapGridLines
    {
        /// <summary>
        /// Gets style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// Gets a value indicating whether it is hidden.
        /// </summary>
        bool Hidden { get; }

        /// <summary>
        /// Gets interval amount between gridlines.
        /// </summary>
        double Interval { get; }

        /// <summary>
        /// Indicates whether gridline labels are visible.
        /// </summary>
        bool ShowLabels { get; }

        /// <summary>
        /// Gets label position.
        /// </summary>
        MapLabelPositionType LabelPosition { get; }
    }
}
