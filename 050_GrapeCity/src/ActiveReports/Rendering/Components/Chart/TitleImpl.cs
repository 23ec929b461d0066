/*
 * Wraps a chart title from the report definition and evaluates it for rendering. On first access
 * the caption is computed from an expression and cached, and the style evaluator is also created
 * once and cached. The second constructor takes the chart itself, so that a chart without data
 * rows can show its no-rows message in place of the caption. On that path a missing title falls
 * back to the chart's own style. Position and Vertical return Center and false when there is no
 * title.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
	/// <summary>
	/// Base implementation of <see cref="ITitle"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TitleImpl : ITitle
	{
		/// <summary>
		/// A title and an evaluator are required. The style factory is stored without a check and
		/// is used only by Style.
		/// </summary>
		public TitleImpl(Title title, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
		{
			if (title == null)
			{
				throw new ArgumentNullException("title");
			}
			if (expressionEvaluator == null)
			{
				throw new ArgumentNullException("expressionEvaluator");
			}
			this._title = title;
			this._expressionEvaluator = expressionEvaluator;
			this._styleEvaluatorFactory = styleEvaluatorFactory;
		}

		public TitleImpl(IChart chart, Title title, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory renderingContext)
		{
			if (chart == null)
			{
				throw new ArgumentNullException("chart");
			}
			if (expressionEvaluator == null)
			{
				throw new ArgumentNullException("expressionEvaluator");
			}
			this._title = title;
			this._expressionEvaluator = expressionEvaluator;
			this._styleEvaluatorFactory = renderingContext;
			if (chart.NoRows)
			{
				// Setting the caption now makes the Caption getter return it without evaluating
				// the title. An empty message is reset to null so that the getter falls back to
				// the title instead.
				this._caption = chart.NoRowsMessage;
				if (string.IsNullOrEmpty(this._caption))
				{
					this._caption = null;
				}
			}
			if (this._title == null)
			{
				// Caching the chart's style here means Style never has to reach the missing title.
				this._style = chart.Style;
			}
		}

		public string Caption
		{
			get
			{
				// Null means not yet computed. When there is no caption, string.Empty is cached so
				// this branch runs only once.
				if (this._caption == null)
				{
					if (this._title != null && this._title.Caption != null)
					{
						// A literal backslash followed by n in the evaluated text becomes a real
						// line break, so Total\nSales renders on two lines.
						this._caption = this.EvaluateExpressionAsString(this._title.Caption).Replace("\\n", "\n");
					}
					else
					{
						this._caption = string.Empty;
					}
				}
				return this._caption;
			}
		}

		public IStyle Style
		{
			get
			{
				return this._style = (this._style ?? this._styleEvaluatorFactory.CreateStyleEvaluator(this._title.Style, this._expressionEvaluator));
			}
		}

		public TitlePosition Position
		{
			get
			{
				if (this._title != null)
				{
					return this._title.Position;
				}
				return TitlePosition.Center;
			}
		}

		public bool Vertical
		{
			get
			{
				return this._title != null && this._title.Vertical;
			}
		}

		private string EvaluateExpressionAsString(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
		{
			// A null result gives an empty caption rather than null.
			object obj = this._expressionEvaluator.Evaluate(expression);
			if (obj != null)
			{
				return obj.ToString();
			}
			return string.Empty;
		}

		private readonly Title _title;

		private readonly IExpressionEvaluatorService _expressionEvaluator;

		private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;

		private string _caption;

		private IStyle _style;
	}
}
