/*
 * Wraps a report-model data label and evaluates its style and value expressions with a supplied
 * expression evaluator. Style and Value are computed on first access and kept in fields, so later
 * reads return the cached results. Visible, Position and Rotation are read from the definition on
 * each access.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using Position = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Position;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ChartDataLabel : IDataLabel
	{
		private readonly PageReportModel.DataLabel definition;

		private readonly IExpressionEvaluatorService evaluator;

		private readonly IStyleEvaluatorFactory styleFactory;

		private IStyle style;

		private string value;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.LayoutRules", "SA1500:CurlyBracketsForMultiLineStatementsMustNotShareLine", Justification = "Reviewed. Suppression is OK here.")]
		public ChartDataLabel(GrapeCity.ActiveReports.PageReportModel.DataLabel dataLabel, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
		{
			if (dataLabel == null) { throw new ArgumentNullException(nameof(dataLabel)); }
			if (expressionEvaluator == null) { throw new ArgumentNullException(nameof(expressionEvaluator)); }
			definition = dataLabel;
			evaluator = expressionEvaluator;
			styleFactory = styleEvaluatorFactory;
		}

		public bool Visible
		{
			get
			{
				return definition.Visible;
			}
		}

		public IStyle Style
		{
			get
			{
				// The style evaluator is built once, from the definition's style and this label's
				// evaluator, and is reused after that.
				return style ?? (style = styleFactory.CreateStyleEvaluator(definition.Style, evaluator));
			}
		}

		public string Value
		{
			get
			{
				// A null evaluation result becomes an empty string, which is non-null, so the
				// value expression is evaluated at most once.
				return value ?? (value = EvaluateToString(definition.Value));
			}
		}

		public Position Position
		{
			get
			{
				// The cast maps the model's position to the rendering Position enum by its
				// underlying numeric value.
				return (Position)definition.Position;
			}
		}

		public int? Rotation
		{
			get
			{
				return definition.Rotation;
			}
		}

		private string EvaluateToString(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
		{
			// The evaluator's result is converted with ToString; for example, a numeric result of
			// 12.5 gives its default string form.
			object obj = evaluator.Evaluate(expression);
			if (obj == null)
			{
				return string.Empty;
			}
			return obj.ToString();
		}
	}
}
