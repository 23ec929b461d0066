/*
 * Holds the four margin distances, left, top, right and bottom, which start at 0. Those zeros are
 * set before any supplied JSON element is passed to OptionSerializer.deserialize, so values in the
 * JSON override them. Each setter stores the new value only when it differs from the old one and
 * has no other side effect.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;

    public class _MarginOption : _Option, IMarginOption, IOption
    {
        private double _left;
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double left {
            get { return _left; }
            set {
                // For a double, NaN != NaN is true, so assigning NaN always writes the field.
                // Every other value is compared normally.
                if (_left != value){
                    _left = value;
                }
            }
        }
        private double _top;
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double top {
            get { return _top; }
            set {
                if (_top != value){
                    _top = value;
                }
            }
        }
        private double _right;
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double right {
            get { return _right; }
            set {
                if (_right != value){
                    _right = value;
                }
            }
        }
        private double _bottom;
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double bottom {
            get { return _bottom; }
            set {
                if (_bottom != value){
                    _bottom = value;
                }
            }
        }
        public _MarginOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // These zeros match the default of 0 given to each converter attribute on the four
            // properties.
            _left=0;
            _top=0;
            _right=0;
            _bottom=0;
            if (option.HasValue) OptionSerializer.deserialize(this, option);
        }

    }
}
