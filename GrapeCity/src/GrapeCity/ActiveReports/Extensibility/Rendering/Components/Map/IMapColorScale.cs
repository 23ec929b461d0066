using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Where the color scale labels go, as read through IMapColorScale.LabelPlacement. Alternate is
    /// the first member, so it is the zero value and the default of an unset field.
    /// </summary>
    public enum MapLabelPlacement
    {
        Alternate,
        Top,
        Bottom
    }

    /// <summary>
    /// How color scale labels are chosen, as read through IMapColorScale.LabelBehavior.
    /// LabelInterval is documented as used only when this is Auto. Auto is the zero value and so
    /// the default.
    /// </summary>
    public enum MapLabelBehavior
    {
        Auto,
        ShowMiddleValue,
        ShowBorderValue
    }

    /// <summary>
    /// Represents a color scale for Map report item.
    /// </summary>
    public interface IMapColorScale : IMapDockableSubItem
    {
        /// <summary>
        /// Gets title.
        /// </summary>
        IMapColorScaleTitle Title { get; }

        /// <summary>
        /// Text to display for colors that don't fall within the defined color ranges.
        /// </summary>
        string NoDataText { get; }

        /// <summary>
        /// Behavior for the distance scale.
        /// </summary>
        MapLabelBehavior LabelBehavior { get; }

        /// <summary>
        /// Placement for the distance scale labels.
        /// </summary>
        MapLabelPlacement LabelPlacement { get; }

        /// <summary>
        /// The length of the tick mark for the color scale.
        /// </summary>
        Length TickMarkLength { get; }

        /// <summary>
        /// Border color for the color bar.
        /// </summary>
        Color ColorBarBorderColor { get; }

        /// <summary>
        /// Color for the unused portions of the color scale. Used when there are gaps between ranges.
        /// </summary>
        string RangeGapColor { get; }

        /// <summary>
        /// The number of major labels to display. Labels that would overlap are removed. Used when LabelBehavior = Auto.
        /// </summary>
        int LabelInterval { get; }

        /// <summary>
        /// True if labels at the start and end of the color scale are hidden.
        /// </summary>
        bool HideEndLabels { get; }

        /// <summary>
        /// Default format for the labels along the color scale, based on .NET Framework formatting conventions.
        /// </summary>
        string LabelFormat { get; }

        /// <summary>
        /// Gets elements.
        /// </summary>
        IEnumerable<IMapColorScaleElement> Elements { get; }
    }
}
