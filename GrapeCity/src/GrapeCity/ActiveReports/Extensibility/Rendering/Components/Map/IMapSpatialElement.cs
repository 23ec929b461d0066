using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represents a Spatial Element. Like: MapPlygonElement or MapPointElement.
    /// </summary>
    public interface IMapSpatialElement
    {
        /// <summary>
        /// Gets name of the spatial element.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets shape of the current element.
        /// </summary>
        GeoShape Shape { get; }

        /// <summary>
        /// Gets offset by X for the element.
        /// </summary>
        double OffsetX { get; }

        /// <summary>
        /// Gets offset by Y for the element.
        /// </summary>
        double OffsetY { get; }

        /// <summary>
        /// Gets transparency percent value for spatial element.
        /// </summary>
        double Transparency { get; }

        /// <summary>
        /// Gets intaesity value for shadow.
        /// </summary>
        double ShadowIntensity { get; }

        /// <summary>
        /// Gets action.
        /// </summary>
        IAction Action { get; }

        /// <summary>
        /// Gets a value indicating whether it is hidden.
        /// </summary>
        bool Hidden { get; }

        /// <summary>
        /// Gets the spatial element label of this map element.
        /// </summary>
        string DataElementLabel { get; }

        /// <summary>
        /// Gets the spatial element name of this map element.
        /// </summary>
        string DataElementName { get; }

        /// <summary>
        /// Gets the spatial element output of this map element.
        /// </summary>
        DataElementOutput DataElementOutput { get; }

        /// <summary>
        /// Gets element values.
        /// </summary>
        IEnumerable<KeyValuePair<string, object>> Values { get; }
    }
}
