/*
 * Holds the settings of a reference band overlay: the axis it belongs to, the optional start and
 * end values it spans, and the data point style used to draw it. The constructor sets the defaults
 * first and then lets OptionSerializer apply an optional JSON element over them. Setters return
 * early when the stored value would not change.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _ReferenceBandOverlayOption : _OverlayOption, IReferenceBandOverlayOption
    {
        private AxisType _axis;
        private IDataPointStyleOption _style;
        private double? _start;
        private double? _end;

        [JsonConverter(typeof(_StringConverter), new object[]{true})]
        public override string type
        {
          get
          {
            return this.__type;
          }
          // Writes are ignored, so the type stays "ReferenceBand" as set in the constructor, even
          // when deserialization assigns it.
          set
          {
          }
        }

        [JsonConverter(typeof(_EnumConverter), new object[]
        {
          true,
          typeof (AxisType),
          AxisType.Y
        })]
        public AxisType axis
        {
          get
          {
            return this._axis;
          }
          set
          {
            if (this._axis == value)
              return;
            this._axis = value;
          }
        }

        [JsonConverter(typeof(_OptionConverter), new object[]
        {
          false,
          "_DataPointStyleOption"
        })]
        public IDataPointStyleOption style
        {
          get
          {
            return this._style;
          }
          set
          {
            // Null is replaced by a fresh default style; any other IDataPointStyleOption
            // implementation is dropped and leaves the current style in place.
            switch (value)
            {
              case null:
                value = new _DataPointStyleOption();
                break;
              case _DataPointStyleOption _:
                break;
              default:
                return;
            }
            if (this._style == value)
              return;
            this._style = value;
          }
        }

        [JsonConverter(typeof(_NumberConverter), new object[]{true})]
        public double? start
        {
          get
          {
            return this._start;
          }
          set
          {
            double? current = this._start;
            double? next = value;
            // Both parts are compared so that null and 0 count as different: going from null to 0
            // gives equal GetValueOrDefault results (0 == 0) but different HasValue, so 0 is
            // stored.
            if (current.GetValueOrDefault() == next.GetValueOrDefault() && current.HasValue == next.HasValue)
              return;
            this._start = value;
          }
        }

        [JsonConverter(typeof(_NumberConverter), new object[]{true})]
        public double? end
        {
          get
          {
            return this._end;
          }
          set
          {
            double? current = this._end;
            double? next = value;
            if (current.GetValueOrDefault() == next.GetValueOrDefault() && current.HasValue == next.HasValue)
              return;
            this._end = value;
          }
        }

        public _ReferenceBandOverlayOption(JsonElement? option = null, bool strictMode = false)
          : base(new JsonElement?(), strictMode)
        {
          this.__type = "ReferenceBand";
          this._axis = AxisType.Y;
          this._style = new _DataPointStyleOption();
          this._start = null;
          this._end = null;
          if (option.HasValue)
            OptionSerializer.deserialize<_ReferenceBandOverlayOption>(this, option);
        }
    }
}
