/*
 * Holds the settings of a linear gradient color: a list of color stops and an angle. The
 * constructor first sets the defaults, an empty stop list and an angle of 180, and then passes any
 * JSON element it is given to OptionSerializer.deserialize. Because the defaults come first,
 * values in that JSON can replace them. The type property always reports Linear.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System.Collections.Generic;
    using System.Text.Json;

    public class _LinearGradientOption : _Option, ILinearGradientOption, IColorOption, IOption
    {
        /// <summary>
        /// The setter accepts writes but keeps nothing, so neither assignment nor deserialization
        /// can change the reported kind away from Linear.
        /// </summary>
        public ColorOptionType type {
            get
            {
                return ColorOptionType.Linear;
            }
            set
            {
                // do nothing to prevent setting attribute.
            }
        }
        private List<IColorStopOption> _colorStops;
        [JsonConverter(typeof(_ColorStopOptionConverter), true)]
        public List<IColorStopOption> colorStops {
            get { return _colorStops; }
            set {
                // This is a reference comparison, so assigning the same list instance does
                // nothing, and null is stored as given.
                if ((_colorStops != value)){
                    _colorStops = value;
                }
            }
        }
        private double _angle;
        [JsonConverter(typeof(_LinearGradientAngleOptionConverter), true, 180)]
        public double angle {
            get { return _angle; }
            set {
                if ((_angle != value)){
                    _angle = value;
                }
            }
        }
        public _LinearGradientOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _colorStops=new List<IColorStopOption>();
            // 180 matches the default value passed to the converter attribute on angle.
            _angle=180;
            if (option.HasValue) OptionSerializer.deserialize(this, option);
        }

    }
}
