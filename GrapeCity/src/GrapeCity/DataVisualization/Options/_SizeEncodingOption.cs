/*
 * Carries a size encoding's optional aggregate and sort settings, both null unless the JSON sets
 * them. The base is built with a null option, and this constructor resets the fields and then
 * deserializes into itself, so JSON values win over the null defaults.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;

    public class _SizeEncodingOption : _EncodingOption, ISizeEncodingOption
    {
        private Aggregate? __aggregate;
        private ISortEncodingOption __sort;

        [JsonConverter(typeof(_EnumConverter), true, typeof(Aggregate))]
        public Aggregate? aggregate { get => this.__aggregate; set => this.__aggregate = value; }

        [JsonConverter(typeof(_SortEncodingOptionConverter), true)]
        public ISortEncodingOption sort { get => this.__sort; set => this.__sort = value; }

        public _SizeEncodingOption (JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {

            this.__aggregate = null;
            this.__sort = null;
            if (option != null)
            {
                OptionSerializer.deserialize<_SizeEncodingOption>(this, option.Value);
            }
        }
    }
}
