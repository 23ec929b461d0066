/*
 * Wraps a report-model Axis for chart rendering and exposes its settings through IAxis. Flags,
 * enums and grid-line switches are read straight from the model on every access. Min, Max,
 * intervals, CrossAt and EndCap are re-evaluated through the expression evaluator on each read.
 * Style evaluators, the title and the reference line wrappers are built on first access and then
 * cached.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using AxisLocation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLocation;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using ExpressionResultType = GrapeCity.Enterprise.Data.Expressions.ExpressionResultType;
using AxisLabelOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
	/// <summary>
	/// Provide an implementation of <see cref="Axis"/> to be used in chart.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class AxisImpl : IAxis
	{
		/// <summary>
		/// The model axis is the single source for every property, so changes to it show up in all
		/// uncached reads.
		/// </summary>
		private readonly Axis _axis;
		private readonly IExpressionEvaluatorService _expressionEvaluator;
		private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;

		/// <summary>
		/// Lazily created wrappers, filled on first use; each is built once from the evaluator and
		/// style factory passed to the constructor.
		/// </summary>
		private IStyle _style;
		private IAxisTitle _title;
		private IStyle _majorGridStyle;
		private IStyle _minorGridStyle;
		private IReferenceLine _referenceLine;

		/// <summary>
		/// Initialize a new instance of <see cref="AxisImpl"/>.
		/// </summary>
		/// <param name="axis">The axis.</param>
		/// <param name="expressionEvaluator">The expression evaluator.</param>
		/// <param name="styleEvaluatorFactory">The style evaluator factory.</param>
		public AxisImpl(Axis axis, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
		{
			// The axis and the expression evaluator are both required, so a null for either throws
			// here rather than on a later property read.
			if (axis == null) {
				throw new ArgumentNullException(nameof(axis));
			}

			if (expressionEvaluator == null) {
				throw new ArgumentNullException(nameof(expressionEvaluator));
			}

			_axis = axis;
			_expressionEvaluator = expressionEvaluator;
			_styleEvaluatorFactory = styleEvaluatorFactory;
		}

		/// <inheritdoc />
		public IStyle Style
		{
			get
			{
				if (_style == null) {
					var axisStyle = _axis.Style;
					// This sets a 0.36pt default border width on the model's own style object
					// before the evaluator is created, so the default sits on the shared Axis
					// style too.
					axisStyle.BorderWidth.Default = ExpressionInfo.Parse("0.36pt");
					_style = _styleEvaluatorFactory.CreateStyleEvaluator(axisStyle, _expressionEvaluator);
				}

				return _style;
			}
		}

		/// <inheritdoc />
		public string Name
		{
			get { return _axis.Name; }
		}

		/// <inheritdoc />
		public AxisLocation Location
		{
			get { return (AxisLocation)_axis.Location; }
		}

		/// <inheritdoc />
		public PageReportModel.Length Offset
		{
			get { return _axis.Offset; }
		}

		/// <inheritdoc />
		public IReferenceLine ReferenceLine =>
			_axis.ReferenceLine == null ? null : _referenceLine ?? (_referenceLine = new ReferenceLineImpl(_axis.ReferenceLine, _expressionEvaluator, _styleEvaluatorFactory));

		/// <inheritdoc />
		public IAxisTitle Title
		{
			get
			{
				// When the model has no title, null is returned on each call and nothing is
				// cached, so a title added to the model later is still picked up.
				if (_axis.Title == null) {
					return null;
				}

				return _title ?? (_title = new AxisTitleImpl(_axis.Title, _expressionEvaluator, _styleEvaluatorFactory));
			}
		}

		/// <inheritdoc />
		public bool Interlaced
		{
			get { return _axis.Interlaced; }
		}

		/// <inheritdoc />
		public bool Reverse
		{
			get { return _axis.Reverse; }
		}

		/// <inheritdoc />
		public bool Visible
		{
			get { return _axis.Visible; }
		}

		/// <inheritdoc />
		public bool Scalar
		{
			get { return _axis.Scalar; }
		}

		/// <inheritdoc />
		public bool LogScale
		{
			get { return _axis.LogScale; }
		}

		/// <inheritdoc />
		public AxisLabelOrientation LabelsTextOrientation => (AxisLabelOrientation)_axis.LabelsTextOrientation;

		/// <inheritdoc />
		public bool Margin
		{
			get { return _axis.Margin; }
		}

		/// <inheritdoc />
		public string EndCap
		{
			// A null evaluation result becomes an empty string, so EndCap is never null.
			get { return EvaluateExpressionAsString(_axis.EndCap); }
		}

		/// <inheritdoc />
		public IStyle MajorGridStyle
		{
			// Each grid style evaluator is built from the matching grid-lines style on first read
			// and reused after that.
			get { return _majorGridStyle ?? (_majorGridStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_axis.MajorGridLines.Style, _expressionEvaluator)); }
		}

		/// <inheritdoc />
		public IStyle MinorGridStyle
		{
			get { return _minorGridStyle ?? (_minorGridStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_axis.MinorGridLines.Style, _expressionEvaluator)); }
		}

		/// <inheritdoc />
		public bool ShowMajorGridLines
		{
			get { return _axis.MajorGridLines.ShowGridLines; }
		}

		/// <inheritdoc />
		public bool ShowMinorGridLines
		{
			get { return _axis.MinorGridLines.ShowGridLines; }
		}

		/// <inheritdoc />
		public TickMark MajorTickMarks
		{
			get { return (TickMark)_axis.MajorTickMarks; }
		}

		/// <inheritdoc />
		public TickMark MinorTickMarks
		{
			get { return (TickMark)_axis.MinorTickMarks; }
		}

		/// <inheritdoc />
		public double? Min { get { return EvalDouble(_axis.Min); } }

		/// <inheritdoc />
		public double? Max { get { return EvalDouble(_axis.Max); } }

		/// <inheritdoc />
		public double? MajorInterval { get { return EvalDouble(_axis.MajorInterval); } }

		/// <inheritdoc />
		public double? MinorInterval { get { return EvalDouble(_axis.MinorInterval); } }

		/// <inheritdoc />
		public double? CrossAt { get { return EvalDouble(_axis.CrossAt); } }

		/// <summary>
		/// Evaluates an expression and turns the result into text, mapping null to an empty string.
		/// </summary>
		private string EvaluateExpressionAsString(ExpressionInfo expression)
		{
			var value = _expressionEvaluator.Evaluate(expression);
			return value == null? string.Empty : value.ToString();
		}

		/// <summary>
		/// Uses null as the fallback, so any text that cannot be parsed yields null (no value set).
		/// </summary>
		private double? EvalDouble(ExpressionInfo expression)
		{
			return EvalDouble(expression, null);
		}

		private double? EvalDouble(ExpressionInfo expression, double? def)
		{
			// An empty expression means no value was given, so it returns null without evaluating
			// anything.
			if (expression.IsEmptyString) return null;
			var d = _expressionEvaluator.Evaluate(expression);
			// Numeric expressions are converted directly; for example, an Integer expression
			// yielding 5 returns 5.0.
			if (expression.ResultType == ExpressionResultType.Float || expression.ResultType == ExpressionResultType.Integer ) {
				return Convert.ToDouble(d);
			}
			// Dates are turned into OLE Automation numbers so that date axes can be scaled as
			// doubles.
			if (d is DateTime dt)
				return dt.ToOADate();

			// Any other result is parsed as text. With the invariant culture and
			// NumberStyles.Float, "2.5" gives 2.5, while "2,5" fails because thousands separators
			// are not allowed, so the fallback is returned.
			var s = Convert.ToString(d);

			if (string.IsNullOrEmpty(s)) return null;
			// parse string with invariant culture as axis expects dot decimal symbol
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var res) ? res : def;
		}
	}
}
