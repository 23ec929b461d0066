using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.VectorLayerDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    /// <summary>
    /// Provides map dataset name and spatial data.
    /// </summary>
    internal interface IMapSpatialDataProvider
    {
        /// <summary>
        /// Name of the map dataset.
        /// </summary>
        string DataRegionName { get; }

        /// <summary>
        /// Datasource for vector map.
        /// </summary>
        SpatialDataDesigner SpatialData { get; }
    }
}
