/*
 * Describes a rectangle annotation overlay with a height, a width and an optional angle. The
 * constructor fixes its type name, sets the defaults, and then deserializes the given JSON element
 * over them.
 */
using JsonElement = System.Text.Json.JsonElement;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _RectangleOverlayOption : _AnnotationOverlayOption, IRectangleOverlayOption
    {
        [JsonConverter(typeof(_StringConverter), true)]
        public override string type { get => __type; set { } }

        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double height { get { return _height; } set { _height = value; } }
        private double _height;

        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double width { get { return _width; } set { _width = value; } }
        private double _width;

        /// <summary>
        /// Nullable, unlike height and width, and it starts as null rather than 0.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? angle { get { return _angle; } set { _angle = value; } }
        private double? _angle;

        public _RectangleOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // This is set before deserialization runs, because the type property cannot be
            // assigned through its setter.
            __type = "Rectangle";
            _height = 0;
            _width = 0;
            _angle = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }
    }
}
