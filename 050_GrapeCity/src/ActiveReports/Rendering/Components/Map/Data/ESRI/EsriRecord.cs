using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI
{
    /// <summary>
    /// Represents an ESRI record of data
    /// </summary>
    public class EsriRecord
    {
        /// <summary>
        /// Creates a new instance of EsriRecord with specified shape and associated data
        /// </summary>
        /// <param name="shape">The shape of geography</param>
        /// <param name="data">The associated data</param>
        public EsriRecord(GeoShape shape, IDbfRecord data)
        {
            // Stores both references as given; neither is checked for null, so a record may carry
            // a shape without data or data without a shape.
            Shape = shape;
            Data = data;
        }

        /// <summary>
        /// Gets the shape of geography
        /// </summary>
        public GeoShape Shape { get; private set; }

        /// <summary>
        /// Gets the associated data for the Shape element
        /// </summary>
        public IDbfRecord Data { get; private set; }
    }
}
