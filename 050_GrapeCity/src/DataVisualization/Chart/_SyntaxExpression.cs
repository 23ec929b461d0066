/*
 * Holds one syntax expression string, set by the constructor and exposed through a property with a
 * private setter.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SyntaxExpression : ISyntaxExpression
    {
        #region syntaxExpression
        private string _syntaxExpression;

        public string syntaxExpression { get => this._syntaxExpression; private set => this._syntaxExpression = value; }

        #endregion

        public _SyntaxExpression(string syntaxExpression)
        {
            this.syntaxExpression = syntaxExpression;
        }
    }
}
