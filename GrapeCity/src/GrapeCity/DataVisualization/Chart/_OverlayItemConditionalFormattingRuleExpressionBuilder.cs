/*
 * Supplies one shared builder that creates overlay item rule expressions, each of which gets the
 * same shared builder for its nested parts.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemConditionalFormattingRuleExpressionBuilder : _RuleExpressionBuilder
    {
        private static _OverlayItemConditionalFormattingRuleExpressionBuilder _builder;

        /// <summary>
        /// Synchronized locks the whole method, so concurrent first calls still create only one
        /// instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _OverlayItemConditionalFormattingRuleExpressionBuilder _defaultBuilder()
        {
            if (_builder == null)
            {
                _builder = new _OverlayItemConditionalFormattingRuleExpressionBuilder();
            }
            return _builder;
        }

        protected override IRuleExpression _createRuleExpression(string expression)
        {
            return new _OverlayItemConditionalFormattingRuleExpression(expression, _defaultBuilder());
        }
    }
}
