/*
 * Adds an axis title's text orientation to the chart title wrapper. It keeps its own typed
 * reference to the ChartAxisTitle so that TextOrientation can read it without casting the base
 * class's title.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class AxisTitleImpl : TitleImpl, IAxisTitle, ITitle
	{
		public AxisTitleImpl(ChartAxisTitle title, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory) : base(title, expressionEvaluator, styleEvaluatorFactory)
		{
			this._axisTitle = title;
		}

		/// <summary>
		/// The chart is passed to the base so that a chart with no rows can show its no-rows
		/// message as the caption. The title is not checked for null on this path.
		/// </summary>
		public AxisTitleImpl(IChart chart, ChartAxisTitle title, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory renderingContext) : base(chart, title, expressionEvaluator, renderingContext)
		{
			this._axisTitle = title;
		}

		public AxisTextOrientation TextOrientation
		{
			get
			{
				// The title can be null when the chart constructor was used, and Auto is then
				// returned.
				if (this._axisTitle != null)
				{
					return this._axisTitle.TextOrientation;
				}
				return AxisTextOrientation.Auto;
			}
		}

		private ChartAxisTitle _axisTitle;
	}
}
