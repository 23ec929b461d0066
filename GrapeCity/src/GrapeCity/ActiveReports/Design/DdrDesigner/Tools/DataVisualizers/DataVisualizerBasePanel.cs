/*
 * Common base for the visualizer argument panels, laid out as a table. It holds the service
 * provider and expression evaluator passed in by subclasses. It declares the GetExpression and
 * SetExpression pair each panel must implement. It also offers helpers that turn editor text into
 * expression arguments and expressions into colors.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    public abstract class DataVisualizerBasePanel : TableLayoutPanel
    {
        protected readonly IExpressionEvaluatorService _expressionEvaluator;
        protected readonly IServiceProvider _serviceProvider;

        public abstract string GetExpression();

        public abstract void SetExpression(ExpressionInfo[] arguments, string functionName = null);

        protected DataVisualizerBasePanel(IServiceProvider provider, IExpressionEvaluatorService expressionEvaluator)
        {
            _serviceProvider = provider;
            _expressionEvaluator = expressionEvaluator;
        }

        /// <summary>
        /// Text starting with "=" is returned without it. Other text is parsed with "=" prepended.
        /// It is wrapped in quotes as a string literal when invalid, Variant-typed, or a constant
        /// with an Error result; otherwise it is returned unchanged. The text must not be null,
        /// since its Length is read first.
        /// </summary>
        protected string ConvertToExpression(string text)
        {
            if (text.Length > 0 && text.Substring(0, 1) == "=")
            {
                return text.Substring(1);
            }

            var expression = ExpressionInfo.FromString("=" + text);
            if (!_expressionEvaluator.IsValid(expression) || expression.ResultType == ExpressionResultType.Variant || (expression.IsConstant && expression.ResultType == ExpressionResultType.Error))
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "\"{0}\"",
                    text);

            return text;
        }

        protected Color ExpressionToColor(ExpressionInfo e, Color def)
        {
            // Every failure path returns the default: no evaluator, an empty expression, an empty
            // evaluated string, or any exception from evaluation or from ColorTranslator.FromHtml
            // parsing.
            if (_expressionEvaluator == null || ReportDesignHelpers.IsEmptyExpression(e))
            {
                return def;
            }

            try
            {
                var str = _expressionEvaluator.Evaluate(e).ToString();
                if (string.IsNullOrEmpty(str))
                {
                    return def;
                }

                return ColorTranslator.FromHtml(str);
            }
            catch (Exception)
            {
                return def;
            }
        }
    }
}
