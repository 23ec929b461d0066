/*
 * Rule expression for overlay items that turns every binding path into an _ExcelExpressionBinding,
 * so paths are read as Excel-style expressions.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemConditionalFormattingRuleExpression : _RuleExpression
    {
        public _OverlayItemConditionalFormattingRuleExpression(System.String expression, GrapeCity.DataVisualization.Chart.IRuleExpressionBuilder subRuleExpressionBuilder) : base(expression, subRuleExpressionBuilder)
        {
        }

        protected override GrapeCity.DataVisualization.Chart.IBinding<System.Object> _getBinding(System.String path)
        {
            return new GrapeCity.DataVisualization.Chart._ExcelExpressionBinding(path);
        }
    }
}
