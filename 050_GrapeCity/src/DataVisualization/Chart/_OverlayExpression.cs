/*
 * Recognises overlay text written as a spreadsheet-style formula, meaning an equals sign after
 * optional whitespace. It keeps the text after the first character as its syntax expression.
 * Construction goes through _from, which returns null for anything else.
 */
using GrapeCity.DataVisualization.TypeScript;
    
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayExpression : ISyntaxExpression
    {
        private readonly string expressionText;
        public string syntaxExpression
        {
            get
            {
                return this.expressionText;
            }
        }
        protected _OverlayExpression(string expression)
        {
            this.expressionText = expression;
        }
        public static _OverlayExpression _from(string expression)
        {
            if (expression == null)
                return null;
            if (_isExcelExpression(expression))
                return new _OverlayExpression(GrapeCity.DataVisualization.TypeScript.StringExtension.substring(expression, 1d));
            return null;
        }
        public static bool _isExcelExpression(string expression)
        {
            if (expression == null)
                return false;
            var text = expression;
            // A lone "=" fails because at least one character must follow it.
            RegExp pattern = new RegExp("^\\s*=\\s*.+$", "");
            return pattern.test(text);
        }
    }
}
