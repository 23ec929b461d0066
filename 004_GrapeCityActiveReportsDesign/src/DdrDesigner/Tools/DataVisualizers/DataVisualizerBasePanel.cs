/*
 * Abstract table-layout panel that derived editors build on to turn user input into expression
 * text and back. Subclasses implement GetExpression and SetExpression. The base keeps the service
 * provider and expression evaluator given to its constructor and offers helpers that quote plain
 * text and evaluate expressions into colors.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	internal abstract partial class DataVisualizerBasePanel : TableLayoutPanel
	{
		#region Field
		protected readonly IExpressionEvaluatorService _expressionEvaluator;
		protected readonly IServiceProvider _serviceProvider;
		#endregion

		#region Constructor
		protected DataVisualizerBasePanel(IServiceProvider provider, IExpressionEvaluatorService expressionEvaluator)
		{
			this._serviceProvider = provider;
			this._expressionEvaluator = expressionEvaluator;
		}
		#endregion

		#region Public Methods
		public abstract string GetExpression();

		public abstract void SetExpression(ExpressionInfo[] arguments, string functionName = null);

		public virtual void SetDefaultValue()
		{
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Text starting with "=" comes back without that sign, so "=Sum(1)" gives "Sum(1)". Any
		/// other text is tested as "=" plus the text. If it is invalid, evaluates to an error or is
		/// a constant, it is wrapped in double quotes; otherwise it is returned as is.
		/// </summary>
		protected string ConvertToExpression(string text)
		{
			if (text.Length > 0 && text.Substring(0, 1) == "=")
			{
				return text.Substring(1);
			}

			var exp = ExpressionInfo.FromString("=" + text);
			if (!_expressionEvaluator.IsValid(exp) || (exp.ResultType == ExpressionResultType.Error))
			{
				return string.Format(CultureInfo.InvariantCulture, "\"{0}\"", text);
			}

			if (exp.IsConstant && exp.ResultType == ExpressionResultType.Constant)
			{
				return string.Format(CultureInfo.InvariantCulture, "\"{0}\"", text);
			}

			return text;
		}

		/// <summary>
		/// Evaluates e and parses the result's string form as an HTML color name or hex value. It
		/// returns def when there is no evaluator, the expression is empty, the result is empty, or
		/// evaluation or parsing throws.
		/// </summary>
		protected Color ExpressionToColor(ExpressionInfo e, Color def)
		{
			if (_expressionEvaluator == null || ReportHelper.IsEmptyExpression(e))
				return def;

			try
			{
				var res = _expressionEvaluator.Evaluate(e).ToString();
				if (string.IsNullOrEmpty(res))
					return def;
				return ColorTranslator.FromHtml(res);
			}
			catch (Exception)
			{
				return def;
			}
		}
		#endregion
	}
}
