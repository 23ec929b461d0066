/*
 * Base for the visualizer editor panels: a table layout that keeps the designer services and
 * expression evaluator passed to it. It declares GetExpression and SetExpression so each subclass
 * can turn its editors into expression text and back. Two helpers serve the subclasses, one
 * turning an editor string into an argument for that text and one evaluating a color expression
 * with a fallback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal abstract class DataVisualizerBasePanel : TableLayoutPanel
    {
        protected readonly IExpressionEvaluatorService _expressionEvaluator;
        protected readonly IServiceProvider _serviceProvider;

        public abstract string GetExpression();

        public abstract void SetExpression(ExpressionInfo[] exps, string binding = null);

        protected DataVisualizerBasePanel(IServiceProvider serviceProviderDesigner, IExpressionEvaluatorService expressionEvaluator)
        {
            _serviceProvider = serviceProviderDesigner;
            _expressionEvaluator = expressionEvaluator;
        }

        public virtual void SetDefaultValue()
        { }

        /// <summary>
        /// Text starting with "=" is returned without the sign, as a raw expression. Other text is
        /// checked as "=" plus the text: if it doesn't validate, has a variant result type or is a
        /// constant string, it is wrapped in double quotes. Otherwise it comes back unchanged, so
        /// 50 stays 50 if "=50" validates as a non-string constant.
        /// </summary>
        protected string ConvertToExpression(string value)
        {
            if (value.Length > 0 && value.Substring(0, 1) == "=")
            {
                return value.Substring(1);
            }
            else
            {
                var expression = ExpressionInfo.FromString("=" + value);

                if (!_expressionEvaluator.IsValid(expression) || expression.ResultType == ExpressionResultType.Variant || (expression.IsConstant && expression.ResultType == ExpressionResultType.String))
                {
                    return string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"{0}\"", value);
                }
            }

            return value;
        }

        /// <summary>
        /// Falls back to defaultColor when there is no evaluator, the expression is empty, the
        /// result text is empty, or evaluation or parsing throws, which includes a null result
        /// failing on ToString. Otherwise ColorTranslator.FromHtml reads the text, accepting names
        /// such as Red as well as #RRGGBB.
        /// </summary>
        protected Color ExpressionToColor(ExpressionInfo colorInfo, Color defaultColor)
        {
            if (_expressionEvaluator == null || DesignerHelpers.IsEmptyExpression(colorInfo))
            {
                return defaultColor;
            }

            try
            {
                string colorValue = _expressionEvaluator.Evaluate(colorInfo).ToString();

                if (string.IsNullOrEmpty(colorValue))
                {
                    return defaultColor;
                }

                return ColorTranslator.FromHtml(colorValue);
            }
            catch (Exception)
            {
                return defaultColor;
            }
        }
    }
}
