using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represents a style of sub elements.
    /// </summary>
    public interface IMapSubItem
    {
        /// <summary>
        /// Gets shadow intensity. Used by TitleShadowOffset.
        /// </summary>
        double ShadowIntensity { get; }

        /// <summary>
        /// Gets common style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// Gets map location.
        /// </summary>
        MapLocation MapLocation { get; }

        /// <summary>
        /// Gets map size.
        /// </summary>
        MapSize MapSize { get; }

        /// <summary>
        /// Gets left margin.
        /// </summary>
        Length LeftMargin { get; }

        /// <summary>
        /// Gets right margin.
        /// </summary>
        Length RightMargin { get; }

        /// <summary>
        /// Gets top margin.
        /// </summary>
        Length TopMargin { get; }

        /// <summary>
        /// Gets bottom margin.
        /// </summary>
        Length BottomMargin { get; }

        /// <summary>
        /// Get the z-index of the sub item.
        /// </summary>
        int ZIndex { get; }
    }
}
