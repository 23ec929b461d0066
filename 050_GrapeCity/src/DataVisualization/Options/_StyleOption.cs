/*
 * Stores a shared drawing style: background color, stroke color, stroke width, stroke dash pattern
 * and fill color. Each value has a public property that skips assignments equal to the current
 * value. Each also has a _get/_set method pair that reads or writes the field directly without
 * that check. The constructor resets every field before deserializing an optional JSON element.
 * _setOption stops with an error when the option held so far is not a JSON object.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _StyleOption : _Option, IStyleOption, IInternalStyleOption
    {
        private IColorOption _backgroundColor;
        private IColorOption _stroke;
        private double? _strokeWidth;
        private string _strokeDasharray;
        private IColorOption _fill;

        public _StyleOption(
            JsonElement? option = null, 
            bool strictMode = false) : base(null, strictMode)
        {
            _backgroundColor = null;
            _stroke = null;
            // new double?() is the null value, so the width starts unset rather than at zero.
            _strokeWidth = new double?();
            _strokeDasharray = null;
            _fill = null;
            // The fields are reset before deserializing, so values read from JSON are not
            // overwritten afterwards.
            if (option.HasValue)
                OptionSerializer.deserialize(this, option, null);
        }

        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption backgroundColor
        {
            get
            {
                return this._backgroundColor;
            }
            set
            {
                if (this._backgroundColor == value)
                    return;
                this._backgroundColor = value;
            }
        }

        public IColorOption _getBackgroundColor()
        {
            return this._backgroundColor;
        }

        public void _setBackgroundColor(IColorOption value)
        {
            this._backgroundColor = value;
        }

        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption stroke
        {
            get
            {
                return this._stroke;
            }
            set
            {
                if (this._stroke == value)
                    return;
                this._stroke = value;
            }
        }

        public IColorOption _getStroke()
        {
            return this._stroke;
        }

        public void _setStroke(IColorOption value)
        {
            this._stroke = value;
        }

        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_NumberValidator), true, 0, null, true)]
        public double? strokeWidth
        {
            get
            {
                return this._strokeWidth;
            }
            set
            {
                // validate runs before the comparison, so both the equality check and the stored
                // field see the validated value rather than the raw input.
                value = this.validate(value);
                double? nullable1 = this._strokeWidth;
                double? nullable2 = value;
                if (!((nullable1.GetValueOrDefault() == nullable2.GetValueOrDefault() ? (nullable1.HasValue != nullable2.HasValue ? 1 : 0) : 1) != 0))
                    return;
                this._strokeWidth = value;
            }
        }

        public double? _getStrokeWidth()
        {
            return this._strokeWidth;
        }

        /// <summary>
        /// This writes the field directly, skipping both the validate call and the equality check
        /// that the strokeWidth setter applies.
        /// </summary>
        public void _setStrokeWidth(double? value)
        {
            this._strokeWidth = value;
        }

        [JsonConverter(typeof(_StringConverter), true)]
        public string strokeDasharray
        {
            get
            {
                return this._strokeDasharray;
            }
            set
            {
                // String != compares contents, so assigning an equal string held in a different
                // instance is ignored.
                if (!(this._strokeDasharray != value))
                    return;
                this._strokeDasharray = value;
            }
        }

        public string _getStrokeDasharray()
        {
            return this._strokeDasharray;
        }

        public void _setStrokeDasharray(string value)
        {
            this._strokeDasharray = value;
        }

        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption fill
        {
            get
            {
                return this._fill;
            }
            set
            {
                if (this._fill == value)
                    return;
                this._fill = value;
            }
        }

        public IColorOption _getFill()
        {
            return this._fill;
        }

        public void _setFill(IColorOption value)
        {
            this._fill = value;
        }

        public override void _setOption(JsonElement? option)
        {
            // This checks the option currently held by this instance, not the incoming argument.
            // If one exists and is not a JSON object, OptionError with StyleRequired is thrown and
            // base._setOption is never reached.
            JsonElement? nullable = this.option();
            if (nullable.HasValue)
            {
                nullable = this.option();
                if (!_JsonElementUtility._isObject(nullable.Value))
                    throw new OptionError(ErrorCode.StyleRequired, this.option());
            }
            base._setOption(option);
        }
    }
}
