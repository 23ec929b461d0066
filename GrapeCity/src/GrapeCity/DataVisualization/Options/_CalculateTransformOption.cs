/*
 * Describes a calculate transform: a calculate string and an output name, with the transform type
 * set to Calculate by the constructor. Both setters route the value through validate and store its
 * result. An optional JSON element is deserialized after the defaults.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _CalculateTransformOption : _TransformOption, ICalculateTransformOption
    {
        private string _calculate;
        private string _outputAs;

        [JsonConverter(typeof(_StringConverter), true)]
        [Validator(typeof(_StringValidator), true, false, true)]
        public string calculate
        {
            get
            {
                return _calculate;
            }
            set
            {
                // Unlike the bin transform's string setters, there is no explicit null check here,
                // so whether null is accepted depends on validate.
                value = validate(value);

                if (this._calculate != value)
                {
                    this._calculate = value;
                }
            }
        }

        [JsonConverter(typeof(_StringConverter), true)]
        [Validator(typeof(_StringValidator), true, false, true)]
        public string outputAs
        {
            get
            {
                return _outputAs;
            }
            set
            {
                // Same pattern as calculate: the stored value is whatever validate returns.
                value = validate(value);

                if (this._outputAs != value)
                {
                    this._outputAs = value;
                }
            }
        }

        public _CalculateTransformOption(JsonElement? option = null, bool strictMode = false)
          : base(null, strictMode)
        {
            this._calculate = null;
            this._outputAs = null;
            // The type is set with the other defaults before deserialization, so the JSON is
            // applied afterwards.
            this.type = TransformType.Calculate;
            if (option != null)
            {
                OptionSerializer.deserialize<_CalculateTransformOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}
