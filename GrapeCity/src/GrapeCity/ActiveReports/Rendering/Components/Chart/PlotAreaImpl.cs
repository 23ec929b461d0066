/*
 * Exposes a report model plot area through the IPlotArea rendering interface. It builds two style
 * evaluators, one for the area itself and one for series lines. Each is created on first request
 * and cached, using the model, expression evaluator and factory kept from the constructor.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Chart {
	using System;
	using System.ComponentModel;
	using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
	using CoreRendering = GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class PlotAreaImpl : IPlotArea {
		readonly PageReportModel.PlotArea _plotArea;
		readonly CoreRendering.IExpressionEvaluatorService _expressionEvaluator;
		readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
		/// <summary>
		/// Both cached evaluators stay null until their property is first read.
		/// </summary>
		IStyle _style;
		IStyle _seriesLineStyle;

		public PlotAreaImpl(PageReportModel.PlotArea plotArea, CoreRendering.IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory) {
			if(plotArea == null) {
				throw new ArgumentNullException("plotArea");
			}
			if(expressionEvaluator == null) {
				throw new ArgumentNullException("expressionEvaluator");
			}
			_plotArea = plotArea;
			_expressionEvaluator = expressionEvaluator;
			_styleEvaluatorFactory = styleEvaluatorFactory;
		}

		public IStyle Style {
			get {
				return _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_plotArea.Style, _expressionEvaluator));
			}
		}
		public IStyle SeriesLineStyle {
			get {
				// Built from the plot area's separate series line style, independent of Style;
				// each property caches its own evaluator.
				return _seriesLineStyle ?? (_seriesLineStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_plotArea.SeriesLineStyle, _expressionEvaluator));
			}
		}
	}
}
