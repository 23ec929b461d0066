#region Using directives
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using TitlePosition = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.TitlePosition;
#endregion

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
	/// <summary>Represents the title object that is used to display chart, axis and legend titles.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TitleImpl : ITitle
	{
		/// <summary>
		/// May be null only when the chart constructor is used; the first constructor rejects null.
		/// </summary>
		private readonly Title _title;
		private readonly IExpressionEvaluatorService _expressionEvaluator;
		/// <summary>
		/// Not null-checked in either constructor; Style throws if it is null and no style was
		/// taken from the chart.
		/// </summary>
		private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
		/// <summary>
		/// Null means not yet resolved; Caption computes and caches it on first read.
		/// </summary>
		private string _caption;
		private IStyle _style;

		/// <summary>Initializes the new instance of <see cref="T:GrapeCity.ActiveReports.Rendering.Components.Chart.TitleImpl" /> class.</summary>
		/// <remarks>Access to an object which represents title is provided by specific properties of chart elements.</remarks>
		/// <param name="title">Object that holds properties of title.</param>
		/// <param name="expressionEvaluator">Object that evaluates expressions.</param>
		/// <param name="styleEvaluatorFactory">Object that creates style evaluators.</param>
		/// <exception cref="T:System.ArgumentNullException">One of the passed in parameters is null reference.</exception>
		public TitleImpl(Title title, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
		{
			if (title == null)
			{
				throw new System.ArgumentNullException("title");
			}
			if (expressionEvaluator == null)
			{
				throw new System.ArgumentNullException("expressionEvaluator");
			}

			this._title = title;
			this._expressionEvaluator = expressionEvaluator;
			this._styleEvaluatorFactory = styleEvaluatorFactory;
		}

		/// <summary>Initializes the new instance of <see cref="T:GrapeCity.ActiveReports.Rendering.Components.Chart.TitleImpl" /> class.</summary>
		/// <param name="chart">The chart instance.</param>
		/// <param name="title">The object that holds properties of title.</param>
		/// <param name="expressionEvaluator">The object that evaluates expressions.</param>
		/// <param name="renderingContext">The object that holds properties related to the rendering mechanism.</param>
		public TitleImpl(IChart chart, Title title, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory renderingContext)
		{
			if (chart == null)
			{
				throw new System.ArgumentNullException("chart");
			}
			if (expressionEvaluator == null)
			{
				throw new System.ArgumentNullException("expressionEvaluator");
			}

			// The title may be null here; the chart then supplies the style, and Caption falls
			// back to an empty string.
			this._title = title;
			this._expressionEvaluator = expressionEvaluator;
			this._styleEvaluatorFactory = renderingContext;

			// With no rows, the chart's no-rows message replaces the title caption and Caption
			// never evaluates the title expression.
			if (chart.NoRows)
			{
				this._caption = chart.NoRowsMessage;
				// An empty message is turned back into null so Caption falls through to the normal
				// title caption instead of showing nothing.
				if (string.IsNullOrEmpty(this._caption))
				{
					this._caption = null;
				}
			}

			// Without a title there is no title style to evaluate, so the chart style is used and
			// Style never touches the null title.
			if (this._title == null)
			{
				this._style = chart.Style;
			}
		}

		#region Implementation of IChartAxisTitle
		/// <summary>Gets the caption that is associated with the title object.</summary>
		/// <value>The caption string.</value>
		public string Caption
		{
			get
			{
				if (this._caption == null)
				{
					// The literal two-character sequence backslash-n becomes a real line break;
					// for example "Sales\nQ1" renders on two lines. The result is cached, so later
					// changes to the expression are not seen.
					this._caption = this._title != null && this._title.Caption != null
						? this.EvaluateExpressionAsString(this._title.Caption).Replace("\\n", "\n")
						: string.Empty;
				}
				return (this._caption);
			}
		}
		#endregion

		#region Implementation of ITitle
		/// <summary>Gets the style properties that controls the appearance of the title displayed in the chart.</summary>
		/// <value>
		/// Value which contains a collection of style properties and their assigned values. They can be specified by
		/// <see cref="T:GrapeCity.ActiveReports.PageReportModel.ChartAxisTitle" /> and <see cref="T:GrapeCity.ActiveReports.PageReportModel.ChartTitle" />.
		/// Style properties might hold <see cref="T:System.Drawing.Color" />, <see cref="T:System.Drawing.Font" />, <see cref="T:System.Single" /> (line width) or string type
		/// value (line style).
		/// </value>
		public IStyle Style
		{
			// Evaluated once and cached; it dereferences the title, so with a null title it relies
			// on the chart constructor having set the style.
			get { return this._style ?? (this._style = this._styleEvaluatorFactory.CreateStyleEvaluator(this._title.Style, this._expressionEvaluator)); }
		}

		/// <summary>Gets the position of the title relative to the chart.</summary>
		/// <value>
		/// Value that specifies a title position in relation to a chart bounds. It can be one of <see cref="P:GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ITitle.Position" /> enumeration values.
		/// </value>
		public TitlePosition Position
		{
			get
			{
				if (this._title != null)
				{
					return (TitlePosition)this._title.Position;
				}
				// A null title reports Center instead of failing.
				return (TitlePosition.Center); // default value
			}
		}

		/// <summary>Gets the value that determines whether the axis title is drawn from bottom to top or from top to bottom.</summary>
		/// <value><c>true</c> if the axis title is drawn from bottom to top, otherwise, <c>false</c>.</value>
		public bool Vertical
		{
			get
			{
				// Like Position, a null title reports the default value instead of failing.
				return this._title != null && this._title.Vertical;
			}
		}
		#endregion

		private string EvaluateExpressionAsString(ExpressionInfo expression)
		{
			object value = this._expressionEvaluator.Evaluate(expression);
			if (value == null)
			{
				// A null evaluation result becomes empty so the caller's Replace never runs on
				// null.
				return string.Empty;
			}

			return value.ToString();
		}
	}
}
