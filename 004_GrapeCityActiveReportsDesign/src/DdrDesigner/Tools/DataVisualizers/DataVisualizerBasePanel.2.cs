/*
 * Base table-layout panel that holds an expression evaluator for turning user input into
 * expression text and for turning color expressions into colors. ConvertToExpression either strips
 * a leading equals sign or wraps the text in quotes when it would not stand as a usable non-string
 * expression. ExpressionToColor evaluates an expression and reads the result as an HTML color,
 * returning the given default whenever it can't.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal abstract partial class DataVisualizerBasePanel : TableLayoutPanel
    {
        protected DataVisualizerBasePanel(IServiceProvider serviceProvider, IExpressionEvaluatorService expressionEvaluator)
        {
            _serviceProvider = serviceProvider;
            _expressionEvaluator = expressionEvaluator;
        }

        public virtual void SetDefaultValue()
        {
        }

        protected string ConvertToExpression(string expression)
        {
            // The input must not be null. Text that already starts with an equals sign is returned
            // without it.
            if (expression.Length > 0 && expression.Substring(0, 1) == "=")
            {
                return expression.Substring(1);
            }

            var expressionInfo = ExpressionInfo.FromString("=" + expression);
            // Text is wrapped in double quotes if it fails validation, has an unsupported result
            // type, or is a constant string.
            if (!_expressionEvaluator.IsValid(expressionInfo) ||
                expressionInfo.ResultType == ExpressionResultType.Unsupported ||
                expressionInfo.IsConstant && expressionInfo.ResultType == ExpressionResultType.String)
            {
                return string.Format(CultureInfo.InvariantCulture, "\"{0}\"", expression);
            }

            return expression;
        }

        protected Color ExpressionToColor(ExpressionInfo expressionInfo, Color defaultColor)
        {
            if (_expressionEvaluator == null || DesignerHelper.IsEmptyExpression(expressionInfo))
                return defaultColor;
            try
            {
                // If Evaluate returns null, ToString throws. That exception, like an unparsable
                // color string, is caught and gives defaultColor.
                var value = _expressionEvaluator.Evaluate(expressionInfo).ToString();
                if (string.IsNullOrEmpty(value))
                    return defaultColor;
                return ColorTranslator.FromHtml(value);
            }
            catch (Exception)
            {
                return defaultColor;
            }
        }
    }
}
