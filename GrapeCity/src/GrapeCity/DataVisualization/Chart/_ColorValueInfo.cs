/*
 * Wraps a color as a chart value and can turn it into a tagged string object. Only CSS colors
 * produce one, named "color", and the text form is built from that object.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;

    public class _ColorValueInfo : _ValueInfo, IColorValue, IStringifyable {
        private readonly IColor _value;

        public IColor value {
            get {
                return this._value;
            }
        }

        public _ColorValueInfo(IColor value) {
            this._value = value;
        }

        public override string _toString(string format = null, string type = null) {
            return StringObject._toTemplateString(this._stringify());
        }

        /// <summary>
        /// Returns the CSS color string for a _CssColor, and null for any other color kind,
        /// including a null color.
        /// </summary>
        private string _color2string(IColor color) {
            if (color is _CssColor) {
                return (color as _CssColor).color;
            }
            return null;

        }
        public IStringObject _stringify() {
            var color = this._color2string(this._value);
            if (color != null) {
                return new StringObject("color", color);
            }
            return null;
        }

        /// <summary>
        /// Answers both interface names with this instance. Any other name gets null, as in the
        /// base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name) {
            switch (name) {
                case "IColorValue":
                    return this;
                case "IStringifyable":
                    return this;
                default:
                    return null;
            }
        }

    }

  

}
