/*
 * Wraps another ITextFormatProxy with a point view's format option. The option's value and type
 * override the defaults when set, and every other case defers to the wrapped proxy.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointViewTextFormatProxy : ITextFormatProxy, IQueryInterface
    {
        private readonly GrapeCity.DataVisualization.Options.IFormatOption _format;
        private readonly ITextFormatProxy _textFormatProxy;
        public _PointViewTextFormatProxy(GrapeCity.DataVisualization.Options.IFormatOption format, ITextFormatProxy textFormatProxy)
        {
            this._format = format;
            this._textFormatProxy = textFormatProxy;
        }
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // A null format or a null format.value falls through to the wrapped proxy. A set value
            // is returned as is, and syntaxExpression is ignored.
            if (_format == null)
            {
                return _textFormatProxy._getDefaultFormat(syntaxExpression);
            }

            if (_format.value != null)
            {
                return _format.value;
            }

            return _textFormatProxy._getDefaultFormat(syntaxExpression);
        }
        public string _getDefaultFormatType()
        {
            // Type is resolved independently of value, so a format with only value set still takes
            // its type from the wrapped proxy.
            if (_format == null)
            {
                return _textFormatProxy._getDefaultFormatType();
            }

            if (_format.type != null)
            {
                return _format.type;
            }

            return _textFormatProxy._getDefaultFormatType();
        }
        public IStringFormatting _getStringFormatting()
        {
            // String formatting always comes from the wrapped proxy.
            return this._textFormatProxy._getStringFormatting();
        }
        public IQueryInterface queryInterface(string name)
        {
            // Only the exact name "ITextFormatProxy" returns this proxy; any other name returns
            // null.
            if (name == "ITextFormatProxy")
            {
                return this;
            }

            return null;
        }
    }
}
