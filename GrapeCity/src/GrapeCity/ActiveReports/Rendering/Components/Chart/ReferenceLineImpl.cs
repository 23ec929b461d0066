/*
 * Exposes a report model reference line through IReferenceLine. Its value comes from evaluating
 * the model's value expression to a double. The result is NaN when the expression is empty or
 * cannot be read as a number. The line counts as visible only when that expression is set and is
 * not an empty string, and the style evaluator is created on first request and cached.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Chart {
	using System;
	using System.ComponentModel;
	using System.Linq;
	using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
	using CoreRendering = GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReferenceLineImpl : IReferenceLine {
		readonly PageReportModel.ReferenceLine _referenceLine;
		readonly CoreRendering.IExpressionEvaluatorService _expressionEvaluator;
		readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
		IStyle _style;

		public ReferenceLineImpl(PageReportModel.ReferenceLine referenceLine, CoreRendering.IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory) {
			if(referenceLine == null) {
				throw new ArgumentNullException("referenceLine");
			}
			if(expressionEvaluator == null) {
				throw new ArgumentNullException("expressionEvaluator");
			}
			_referenceLine = referenceLine;
			_expressionEvaluator = expressionEvaluator;
			_styleEvaluatorFactory = styleEvaluatorFactory;
		}

		public IStyle Style {
			get {
				return _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_referenceLine.Style, _expressionEvaluator));
			}
		}

		public double Value {
			get {
				// NaN is the fallback, so a missing or non-numeric value yields NaN rather than
				// zero.
				return GetDoubleFromExpression(_referenceLine.Value, double.NaN);
			}
		}

		public string LegendLabel {
			get {
				return _referenceLine.LegendLabel;
			}
		}

		public bool Visible {
			get {
				// Both checks are needed, because either a default expression or an empty-string
				// expression hides the line.
				return _referenceLine.Value != default(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo) && !_referenceLine.Value.IsEmptyString;
			}
		}

		/// <summary>
		/// Converts ReportExpression to Double
		/// </summary>
		private double GetDoubleFromExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expri, double defval) {
			// An empty expression skips evaluation entirely and returns the default.
			double result = defval;
			if(expri.IsEmptyString) {
				return result;
			}
			object val = _expressionEvaluator.Evaluate(expri);
			// A numeric result is converted directly; anything else is tried as text.
			if(val.IsNumber()) {
				return Convert.ToDouble(val);
			}
			// Parsing uses the invariant culture with NumberStyles.Any, so "1,234.5" gives 1234.5
			// whatever the current culture is. A null result becomes an empty string and fails to
			// parse.
			if(double.TryParse(Convert.ToString(val), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result)) {
				return result;
			}
			// TryParse sets result to 0 on failure, which is why defval is returned here instead
			// of result.
			return defval;
		}
	}
}
