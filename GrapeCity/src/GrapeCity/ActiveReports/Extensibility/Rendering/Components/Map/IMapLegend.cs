using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Line drawn between the legend title and its items, colored by
    /// IMapLegend.TitleSeparatorColor. None is the zero value, so an unset separator draws nothing.
    /// Values follow declaration order, so stored numbers depend on it.
    /// </summary>
    public enum MapLegendTitleSeparator
    {
        None,
        Line,
        ThickLine,
        DoubleLine,
        DashLine,
        DotLine,
        GradientLine,
        ThickGradientLine
    }

    /// <summary>
    /// Arrangement of legend items, read through IMapLegend.LegendLayout. AutoTable is the zero
    /// value and the default. Values follow declaration order, so reordering members changes the
    /// meaning of stored numbers.
    /// </summary>
    public enum MapLegendLayout
    {
        AutoTable,
        Column,
        Row,
        WideTable,
        TallTable
    }

    /// <summary>
    /// Represents properties for Map Legend.
    /// </summary>
    public interface IMapLegend : IMapDockableSubItem
    {
        /// <summary>
        /// Gets name of the legend.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets caption for the legend.
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// Gets style for the legend title.
        /// </summary>
        IStyle TitleStyle { get; }

        /// <summary>
        /// Gets separator between the legend title and the legend content.
        /// </summary>
        MapLegendTitleSeparator TitleSeparator { get; }

        /// <summary>
        /// Gets color of the separator between the legend title and the legend content.
        /// </summary>
        string TitleSeparatorColor { get; }

        /// <summary>
        /// Gets list of symbols/category-labels/icons to appendto a legend.
        /// </summary>
        IEnumerable<IMapLegendItem> LegendItems { get; }

        /// <summary>
        /// Gets layout for legend items.
        /// </summary>
        MapLegendLayout LegendLayout { get; }

        /// <summary>
        /// True if legend should have interlaced rows.
        /// </summary>
        bool InterlacedRows { get; }

        /// <summary>
        /// Gets interlaced rows color.
        /// </summary>
        string InterlacedRowsColor { get; }

        /// <summary>
        /// Determines how much text in the legend wraps before switching to ellipses.
        /// </summary>
        int TextWrapThreshold { get; }

        /// <summary>
        /// Gets a value indicating whether text should automatically get smaller as needed to fit the available space.
        /// </summary>
        /// <remarks>
        /// If True, TextWrapThreshold is ignored. If False, MinFontSize is ignored.
        /// </remarks>
        bool AutoFitText { get; }

        /// <summary>
        /// Gets minimum font size for automatically-fit text.
        /// </summary>
        /// <remarks>
        /// Should be set proportionally to the visibility-ranges threshold so the legend is neither too big nor too small.
        /// Ignored if AutoFitText = false.
        /// </remarks>
        Length MinFontSize { get; }

        /// <summary>
        /// Gets a value indicating whether legend items should have equal widths and heights.
        /// </summary>
        bool EquallySpacedItems { get; }
    }
}
