/*
 * Describes a size as a width and height pair, each an IValueOption that is checked on assignment.
 * Both start null and stay null unless the JSON element passed to the constructor sets them
 * through OptionSerializer.deserialize, which runs after the defaults are stored.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;

    public class _SizeOption : _Option, ISizeOption
    {
        private IValueOption __width;
        private IValueOption __height;

        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        public IValueOption width { get => this.__width; set => this.__width = this.validate(value); }

        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        public IValueOption height { get => this.__height; set => this.__height = this.validate(value); }

        public _SizeOption (JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {

            this.__width = null;
            this.__height = null;
            if (option != null)
            {
                OptionSerializer.deserialize<_SizeOption>(this, option.Value);
            }
        }
    }
}
