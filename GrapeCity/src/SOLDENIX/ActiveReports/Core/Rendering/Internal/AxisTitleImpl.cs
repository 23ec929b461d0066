/*
 * Adds the axis text orientation to the chart title, keeping its own typed reference to the axis
 * title model next to the base class's copy. Both constructors hand everything to TitleImpl, so
 * caption evaluation, style lookup and the null-title defaults come from there. The chart
 * constructor accepts a null title, and in that case TextOrientation reports Auto.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using AxisTextOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation;
	internal sealed class AxisTitleImpl : TitleImpl, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IAxisTitle, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ITitle
	{
		private ChartAxisTitle _axisTitle;

		public AxisTitleImpl(ChartAxisTitle title, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
			: base(title, expressionEvaluator, styleEvaluatorFactory)
		{
			this._axisTitle = title;
		}

		public AxisTitleImpl(IChart chart, ChartAxisTitle title, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory renderingContext)
			: base(chart, title, expressionEvaluator, renderingContext)
		{
			this._axisTitle = title;
		}
	

		public AxisTextOrientation TextOrientation
		{
			get
			{
				// A null axis title can only come through the chart constructor. It yields Auto,
				// the same way the base class gives defaults for Position and Vertical.
				if (this._axisTitle != null)
				{
					return (AxisTextOrientation)this._axisTitle.TextOrientation;
				}
				return AxisTextOrientation.Auto;
			}//default value
		}
	}
}
