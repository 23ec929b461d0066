using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Property values of Map report item.
    /// </summary>
    public interface IMap : IStaticItem, IDocumentMapItem
    {
        /// <summary>
        /// Get viewport.
        /// </summary>
        IMapViewport Viewport { get; }

        /// <summary>
        /// Get color scale element.
        /// </summary>
        IMapColorScale ColorScale { get; }

        /// <summary>
        /// Get distance scale element.
        /// </summary>
        IMapDistanceScale DistanceScale { get; }

        /// <summary>
        /// Get titles collection.
        /// </summary>
        IEnumerable<IMapTitle> Titles { get; }

        /// <summary>
        /// Get legends collection.
        /// </summary>
        IEnumerable<IMapLegend> Legends { get; }

        /// <summary>
        /// Get layers collection.
        /// </summary>
        IEnumerable<IMapLayer> Layers { get; }

        /// <summary>
        /// Indicates how text and images should be antialiased.
        /// </summary>
        AntiAliasing AntiAliasing { get; }

        /// <summary>
        /// Gets the quality of anti-aliased text.
        /// </summary>
        TextAntiAliasingQuality TextAntiAliasingQuality { get; }

        /// <summary>
        /// Gets shadow intensity. Used by TitleShadowOffset.
        /// </summary>
        double ShadowIntensity { get; }

        /// <summary>
        /// Language of the tile.
        /// </summary>
        string TileLanguage { get; }

        /// <summary>
        /// The maximum number of allowable spatial elements for each shapefile.
        /// If exceeds report processing will be aborted.
        /// </summary>
        int? MaximumSpatialElementCount { get; }

        /// <summary>
        /// The maximum total points in all polylines and polygons combined for each shapefile.
        /// If exceeds report processing will be aborted.
        /// </summary>
        int? MaximumTotalPointCount { get; }
    }
}
