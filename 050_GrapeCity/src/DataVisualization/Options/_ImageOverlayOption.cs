/*
 * Describes an image annotation overlay with a fixed type of "Image", an optional height, width
 * and angle, and an image source string. The constructor gives every field its starting value and
 * then, if a JSON element is supplied, hands the object to OptionSerializer.deserialize. The
 * property setters store a new value only when it differs from the current one.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization;
    using System.Text.Json;

    public class _ImageOverlayOption : _AnnotationOverlayOption, IImageOverlayOption, IAnnotationOverlayOption, IOverlayOption, IOption
    {
        /// <summary>
        /// The type is fixed: the getter returns __type, which the constructor sets to "Image", and
        /// the empty setter discards any value assigned.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), true)]
        public override string type
        {
            get
            {
                return __type;
            }
            set
            {
            }
        }

        [JsonConverter(typeof(_NumberOrNullOrAutoNumberConverter), true)]
        public double? height
        {
            get
            {
                return _height;
            }
            set
            {
                // The field is assigned only when the nullable value differs from the current one,
                // with two nulls counting as equal.
                if (value != _height)
                {
                    _height = value;
                }
            }
        }
        private double? _height;

        [JsonConverter(typeof(_NumberOrNullOrAutoNumberConverter), true)]
        public double? width
        {
            get
            {
                return _width;
            }
            set
            {
                if (value != _width)
                {
                    _width = value;
                }
            }
        }
        private double? _width;

        [JsonConverter(typeof(_NumberConverter), true)]
        public double? angle
        {
            get
            {
                return _angle;
            }
            set
            {
                if (value != _angle)
                {
                    _angle = value;
                }
            }
        }
        private double? _angle;

        [JsonConverter(typeof(_StringConverter), true)]
        public string source
        {
            get
            {
                return _source;
            }
            set
            {
                // C# string != compares by value, so assigning an equal string keeps the stored
                // reference unchanged.
                if (_source != value)
                {
                    _source = value;
                }
            }
        }
        private string _source;

        public _ImageOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // __type is written before deserializing, and because the type setter is empty, no
            // later assignment through the type property can change it.
            __type = "Image";
            _height = null;
            _width = null;
            _angle = null;
            _source = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }
    }

}
