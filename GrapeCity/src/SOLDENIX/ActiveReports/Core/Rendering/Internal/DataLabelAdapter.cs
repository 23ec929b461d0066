/*
 * Exposes a report data label definition as an IDataLabel, and evaluates its expressions through
 * the supplied evaluator, which is the owning data point's cell scope. Style and Value are
 * computed on first read and cached. Visible, Position and Rotation are read straight from the
 * definition.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;
using Position = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Position;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class DataLabelAdapter : IDataLabel
	{
		private readonly DataLabel dataLabel;

		private readonly IExpressionEvaluatorService expressionEvaluator;

		private readonly IStyleEvaluatorFactory styleFactory;

		private IStyle style;

		private string value;

		public bool Visible
		{
			get
			{
				return dataLabel.Visible;
			}
		}

		public IStyle Style
		{
			get
			{
				return style ?? (style = styleFactory.CreateStyleEvaluator(dataLabel.Style, expressionEvaluator));
			}
		}

		public string Value
		{
			get
			{
				// The text is evaluated only once: EvaluateToString never returns null, so after
				// the first read the cached string is always used, even when it is empty.
				return value ?? (value = EvaluateToString(dataLabel.Value));
			}
		}

		public Position Position
		{
			get
			{
				// Converts the model's position to the rendering Position enum by numeric value,
				// so both enums must keep matching members.
				return (Position)dataLabel.Position;
			}
		}

		public int? Rotation
		{
			get
			{
				return dataLabel.Rotation;
			}
		}

		public DataLabelAdapter(DataLabel dataLabel, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleFactory)
		{
			if (dataLabel == null)
			{
				throw new ArgumentNullException("dataLabel");
			}
			if (expressionEvaluator == null)
			{
				throw new ArgumentNullException("expressionEvaluator");
			}
			this.dataLabel = dataLabel;
			this.expressionEvaluator = expressionEvaluator;
			this.styleFactory = styleFactory;
		}

		/// <summary>
		/// A null evaluation result becomes an empty string; any other result uses its ToString.
		/// </summary>
		private string EvaluateToString(ExpressionInfo expression)
		{
			object result = expressionEvaluator.Evaluate(expression);
			if (result == null)
			{
				return string.Empty;
			}
			return result.ToString();
		}
	}
}
