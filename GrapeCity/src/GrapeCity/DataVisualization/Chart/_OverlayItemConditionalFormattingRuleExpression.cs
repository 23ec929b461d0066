/*
 * Rule expression for overlay items that resolves every binding path as an
 * _ExcelExpressionBinding; nested parts are built by the builder given to the constructor.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemConditionalFormattingRuleExpression : _RuleExpression
    {
        public _OverlayItemConditionalFormattingRuleExpression(string expression, IRuleExpressionBuilder subRuleExpressionBuilder) : base(expression, subRuleExpressionBuilder)
        {

        }

        protected override IBinding<dynamic> _getBinding(string path)
        {
            return new _ExcelExpressionBinding(path);
        }
    }
}
