/*
 * Supplies one shared expression builder and makes it create overlay-item rule expressions.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemConditionalFormattingRuleExpressionBuilder : GrapeCity.DataVisualization.Chart._RuleExpressionBuilder
    {
        private static _OverlayItemConditionalFormattingRuleExpressionBuilder _defaultInstance;

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls still
        /// create only one instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _OverlayItemConditionalFormattingRuleExpressionBuilder _defaultBuilder()
        {
            if (_defaultInstance == null)
            {
                _defaultInstance = new _OverlayItemConditionalFormattingRuleExpressionBuilder();
            }
            return _defaultInstance;
        }

        protected override GrapeCity.DataVisualization.Chart.IRuleExpression _createRuleExpression(System.String expression)
        {
            // Passing the shared builder as the sub-expression builder makes nested expressions
            // parse the same way as the outer one.
            return new GrapeCity.DataVisualization.Chart._OverlayItemConditionalFormattingRuleExpression(expression, _defaultBuilder());
        }
    }
}
