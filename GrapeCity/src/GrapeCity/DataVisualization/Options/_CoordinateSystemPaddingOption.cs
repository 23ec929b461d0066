/*
 * Stores four padding sides, left, top, right and bottom, each as a value option, and starts every
 * side at a pixel value of zero. Each setter first runs the incoming value through validate. If
 * that yields null, the setter falls back to a fresh zero-pixel option rather than storing null. A
 * null from validation therefore resets a side to zero pixels instead of clearing it. A JSON
 * element given to the constructor is deserialized into this instance only after the defaults are
 * set.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options
{
    public class _CoordinateSystemPaddingOption : _Option, IPaddingOption
    {
        private IValueOption _left;
        private IValueOption _top;
        private IValueOption _right;
        private IValueOption _bottom;

        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), new object[] { false, 0, 1 })]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[] { false, 0, 1, true, false })]
        public IValueOption left { get => this._left; 
            set {
                // The value returned by validate, not the raw argument, is what gets tested for
                // null and stored below; top, right and bottom repeat the same steps.
                value = validate<IValueOption>(value);
                // A null here means zero pixels: setting left to null leaves _left as a new
                // zero-pixel option and returns before the comparison below.
                if (value == null) { this._left = _ValueOptionExtension._pixelValueOption(0d); return; }
                if (this._left != value) { this._left = value; }
            } }

        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), new object[] { false, 0, 1 })]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[] { false, 0, 1, true, false })]
        public IValueOption top { get => this._top; 
            set {
                value = validate<IValueOption>(value);
                if (value == null) { this._top = _ValueOptionExtension._pixelValueOption(0d); return; }
                if (this._top != value) { this._top = value; }
            } }

        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), new object[] { false, 0, 1 })]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[] { false, 0, 1, true, false })]
        public IValueOption right { get => this._right; 
            set {
                value = validate<IValueOption>(value);
                if (value == null) { this._right = _ValueOptionExtension._pixelValueOption(0d); return; }
                if (this._right != value) { this._right = value; }
            } }

        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), new object[] { false, 0, 1 })]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[] { false, 0, 1, true, false })]
        public IValueOption bottom { get => this._bottom; 
            set {
                value = validate<IValueOption>(value);
                if (value == null) { this._bottom = _ValueOptionExtension._pixelValueOption(0d); return; }
                if (this._bottom != value) { this._bottom = value; }
            } }

        public _CoordinateSystemPaddingOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Defaults are assigned before deserialization runs, so any side that deserialization
            // does not set keeps zero pixels.
            this._left = _ValueOptionExtension._pixelValueOption(0d);
            this._top = _ValueOptionExtension._pixelValueOption(0d);
            this._right = _ValueOptionExtension._pixelValueOption(0d);
            this._bottom = _ValueOptionExtension._pixelValueOption(0d);
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_CoordinateSystemPaddingOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}
