/*
 * Holds horizontal and vertical border radius settings, each a set of four corner values. Both
 * start as separate default corner-value objects, and both setters replace a null with a new
 * default, so neither setter ever stores null. An optional JSON element is deserialized after the
 * defaults are in place.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _BorderRadiusOption : _Option, IBorderRadiusOption
    {
        private IBorderRadiusValueOption _horizontalRadius;
        private IBorderRadiusValueOption _verticalRadius;

        [JsonConverter(typeof(_BorderRadiusValueOptionConverter), false)]
        public IBorderRadiusValueOption horizontalRadius
        {
            get
            {
                return _horizontalRadius;
            }
            set
            {
                // A null becomes a new _BorderRadiusValueOption whose corners are each 0 pixels,
                // rather than clearing the property.
                switch (value)
                {
                    case null:
                        value = new _BorderRadiusValueOption(null, false);
                        break;
                }

                if (this._horizontalRadius != value)
                {
                    this._horizontalRadius = value;
                }
            }
        }

        [JsonConverter(typeof(_BorderRadiusValueOptionConverter), false)]
        public IBorderRadiusValueOption verticalRadius
        {
            get
            {
                return _verticalRadius;
            }
            set
            {
                // Same null-to-default rule as horizontalRadius. Each reset builds its own
                // instance, so it never shares an object with the other axis.
                switch (value)
                {
                    case null:
                        value = new _BorderRadiusValueOption(null, false);
                        break;
                }

                if (this._verticalRadius != value)
                {
                    this._verticalRadius = value;
                }
            }
        }

        public _BorderRadiusOption(JsonElement? option = null, bool strictMode = false)
          : base(null, strictMode)
        {
            // The two axes get distinct instances, so changing the corners of one leaves the other
            // untouched.
            this._horizontalRadius = (IBorderRadiusValueOption)new _BorderRadiusValueOption(null, false);
            this._verticalRadius = (IBorderRadiusValueOption)new _BorderRadiusValueOption(null, false);
            if (option != null)
            {
                OptionSerializer.deserialize<_BorderRadiusOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}
