using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Converts one JSON array element to an option item; the array converter calls it for each
    /// element and drops null results unless told to keep them.
    /// </summary>
    public delegate T _ArrayOptionConverterCallback<T>(JsonElement json, JsonSerializerSettings settings);
}
