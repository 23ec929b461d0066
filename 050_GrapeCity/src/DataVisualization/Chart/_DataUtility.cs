/*
 * Builds a data option from a name, its values and its date formats, starting from an option
 * created with no JSON element and false, then returns it.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataUtility
    {
        public static IDataOption _buildData(string name, List<object> values, List<string> dateFormats)
        {
            IDataOption data = new _DataOption(default(JsonElement?), false);
            data.name = name;
            data.values = values;
            data.dateFormats = dateFormats;
            return data;
        }
    }
}
