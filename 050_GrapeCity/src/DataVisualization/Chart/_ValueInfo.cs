/*
 * Base for chart values: each subclass must render itself to text, and queryInterface by default
 * supports no named interface. The color value overrides both. It answers to "IStringifyable" and
 * "IColorValue", and builds its text from a "color" string object.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _ValueInfo : IValue
    {
        public abstract string _toString(string format, string type);

        public virtual IQueryInterface queryInterface(string name)
        {
            return null;
        }

        protected _ValueInfo() { }
    }

    public class _ColorValueInfo : _ValueInfo, IColorValue, IStringifyable
    {
        private readonly IColor _value;

        public _ColorValueInfo(IColor value)
        {
            this._value = value;
        }

        public override string _toString(string format = null, string type = null)
        {
            // If _stringify returns null, that null is passed to _toTemplateString as-is.
            return StringObject._toTemplateString(_stringify());
        }

        private string _getColorString(IColor color)
        {
            // Only _CssColor values yield a colour string; any other IColor, or null, gives null.
            return color is _CssColor ? (color as _CssColor).color : null;
        }

        public IColor value => _value;

        public IStringObject _stringify()
        {
            var color = this._getColorString(_value);

            if (color != null)
            {
                return new StringObject("color", color);
            }

            // Reached when the colour is not a _CssColor, so no string object is made.
            return null;
        }

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IStringifyable": return this;
                case "IColorValue": return this;
            }

            return null;
        }
    }
}
