/*
 * Supplies text formatting for a point view. The point's own format option is preferred, and
 * anything it leaves unset is taken from the wrapped proxy.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using global::GrapeCity.DataVisualization.Options;
    using global::GrapeCity.DataVisualization.TypeScript;

    public class _PointViewTextFormatProxy : ITextFormatProxy, IQueryInterface
    {
        private readonly IFormatOption _format;
        private readonly ITextFormatProxy _textFormatProxy;

        public _PointViewTextFormatProxy(IFormatOption format, ITextFormatProxy textFormatProxy)
        {
            this._format = format;
            this._textFormatProxy = textFormatProxy;
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // Each part falls back on its own: a format that has a type but a null value still
            // uses its own type, while the value comes from the wrapped proxy.
            return this._format != null && this._format.value != null ? this._format.value : this._textFormatProxy._getDefaultFormat(syntaxExpression);
        }

        public string _getDefaultFormatType()
        {
            return this._format != null && this._format.type != null ? this._format.type : this._textFormatProxy._getDefaultFormatType();
        }

        public IStringFormatting _getStringFormatting()
        {
            // String formatting always comes from the wrapped proxy.
            return this._textFormatProxy._getStringFormatting();
        }

        public IQueryInterface queryInterface(string name)
        {
            // Returns itself only when asked for "ITextFormatProxy", and null for any other name.
            return name == "ITextFormatProxy" ? this : 
            default;
        }
    }
}
