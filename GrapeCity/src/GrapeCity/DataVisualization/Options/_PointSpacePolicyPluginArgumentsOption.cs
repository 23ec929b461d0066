/*
 * Holds the single numeric space argument for a point space policy plugin, starting at 0 and
 * optionally overwritten from a JSON element.
 */
using System; using JsonElement = System.Text.Json.JsonElement;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _PointSpacePolicyPluginArgumentsOption : _Option, IPointSpacePolicyPluginArgumentsOption
    {
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double space { get { return _space; } set { _space = value; } }
        private double _space;

        public _PointSpacePolicyPluginArgumentsOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // The default is set before deserialization, which runs only when an element is
            // supplied; the base constructor receives null rather than the element.
            _space = 0;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }
    }
}
