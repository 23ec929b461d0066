/*
 * Holds the arguments a reference line overlay uses for a percentile: the percentile value and how
 * it is computed. The constructor sets the defaults, 0 and Exclusive, before applying an optional
 * JSON element through OptionSerializer.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _ReferenceLineOverlayArgumentsOption : _Option, IReferenceLineOverlayArgumentsOption
    {
        private double _percentile;
        private PercentileType _percentileType;

        [JsonConverter(typeof(_NumberConverter), new object[]{false, 0})]
        public double Percentile
        {
          get
          {
            return this._percentile;
          }
          set
          {
            // The setter does no range check, so any double, including a negative one, is stored.
            if (this._percentile == value)
              return;
            this._percentile = value;
          }
        }

        [JsonConverter(typeof(_EnumConverter), new object[]
        {
          true,
          typeof (PercentileType),
          PercentileType.Exclusive
        })]
        public PercentileType percentileType
        {
          get
          {
            return this._percentileType;
          }
          set
          {
            if (this._percentileType == value)
              return;
            this._percentileType = value;
          }
        }

        public _ReferenceLineOverlayArgumentsOption(JsonElement? option = null, bool strictMode = false)
          : base(new JsonElement?(), strictMode)
        {
          this._percentile = 0.0;
          this._percentileType = PercentileType.Exclusive;
          if (option.HasValue)
            OptionSerializer.deserialize<_ReferenceLineOverlayArgumentsOption>(this, option);
        }
    }
}
