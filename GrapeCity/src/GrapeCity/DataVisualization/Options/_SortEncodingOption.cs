/*
 * Stores how an encoding is sorted: an order and an optional aggregate. Defaults are set before
 * OptionSerializer.deserialize runs, so values present in the JSON replace them.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;

    public class _SortEncodingOption : _EncodingOption, ISortEncodingOption
    {
        /// <summary>
        /// Not nullable, so unlike aggregate it always holds an OrderType value, None until
        /// something sets it.
        /// </summary>
        private OrderType __order;
        private Aggregate? __aggregate;

        [JsonConverter(typeof(_EnumConverter), true, typeof(OrderType), OrderType.None)]
        public OrderType order { get => this.__order; set => this.__order = value; }

        [JsonConverter(typeof(_EnumConverter), true, typeof(Aggregate))]
        public Aggregate? aggregate { get => this.__aggregate; set => this.__aggregate = value; }

        public _SortEncodingOption (JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {

            this.__order = OrderType.None;
            this.__aggregate = null;
            if (option != null)
            {
                OptionSerializer.deserialize<_SortEncodingOption>(this, option.Value);
            }
        }
    }
}
