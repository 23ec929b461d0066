/*
 * Exposes a report model legend through the ILegend rendering interface. Visibility and placement
 * flags are read straight from the model on each access. Layout and position are cast from the
 * model's enums to the interface's enums. The style evaluator is built on first request and reused
 * afterwards.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Chart {
	using System;
	using System.ComponentModel;
	using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
	using CoreRendering = GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class LegendImpl : ILegend {
		readonly PageReportModel.Legend _legend;
		readonly CoreRendering.IExpressionEvaluatorService _expressionEvaluator;
		readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
		IStyle _style;


		/// <summary>
		/// The legend and the expression evaluator are both checked for null here before being
		/// stored.
		/// </summary>
		public LegendImpl(PageReportModel.Legend legend, CoreRendering.IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory) {
			if(legend == null) {
				throw new ArgumentNullException("legend");
			}
			if(expressionEvaluator == null) {
				throw new ArgumentNullException("expressionEvaluator");
			}
			_legend = legend;
			_expressionEvaluator = expressionEvaluator;
			_styleEvaluatorFactory = styleEvaluatorFactory;
		}

		public bool Visible {
			get {
				return _legend.Visible;
			}
		}

		public bool UseSmartSettings {
			get {
				return _legend.UseSmartSettings;
			}
		}

		public bool InsidePlotArea {
			get {
				return _legend.InsidePlotArea;
			}
		}

		public IStyle Style {
			get {
				// Created on first read from the legend's style and the expression evaluator, then
				// cached, so later reads return the same evaluator.
				return _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_legend.Style, _expressionEvaluator));
			}
		}
		public LegendLayout Layout {
			get {
				// The cast maps by underlying numeric value, so the model enum and the interface
				// enum must keep the same value for each member.
				return (LegendLayout)_legend.Layout;
			}
		}

		/// <summary>
		/// Gets Position property.
		/// </summary>
		public LegendPosition Position {
			get {
				return (LegendPosition)_legend.Position;
			}
		}
	}
}
