/*
 * Holds the padding of a coordinate system layout as an option object; the padding starts as null
 * and changes only through its setter or when a JSON element is given, in which case the
 * serializer fills this instance in place.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options
{
    public class _CoordinateSystemLayoutOption : _Option, ICoordinateSystemLayoutOption
    {
        private IPaddingOption _padding;

        [JsonConverter(typeof(_CoordinateSystemPaddingOptionConverter), new object[] { false })]
        public IPaddingOption padding { get => this._padding; 
            set { if (this._padding != value) { this._padding = value; } } }

        public _CoordinateSystemLayoutOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            this._padding = null;
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_CoordinateSystemLayoutOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}
