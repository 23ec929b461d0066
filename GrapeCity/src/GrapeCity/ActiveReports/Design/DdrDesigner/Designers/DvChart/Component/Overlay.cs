/*
 * Adapts a report-model overlay to the IOverlay interface used by the chart designer. Every
 * property except Style reads straight through to the wrapped model on each access, so later model
 * edits show up at once. Style is built once in the constructor as a DesignStyle bound to the
 * shared expression evaluator.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
	using DetailLevel = GrapeCity.DataVisualization.Options.DetailLevel;
	using AxisType = GrapeCity.DataVisualization.Options.AxisType;
	internal class Overlay : IOverlay
	{
		private readonly IExpressionEvaluatorService _expressionEvaluator;
		private readonly PageReportModel.DV.Overlay _overlay;

		public Overlay(PageReportModel.DV.Overlay overlay, IExpressionEvaluatorService expressionEvaluator)
		{
			// Both the overlay and the evaluator are required; a null for either throws
			// ArgumentNullException before the model is touched.
			_overlay = overlay ?? throw new ArgumentNullException(nameof(overlay));
			_expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));

			// This writes into the caller's model: an overlay whose default border style counts as
			// inherited gets "Solid" stored on it, so the change stays on the model object and is
			// not limited to this wrapper.
			if (PageReportModel.StyleExpressionExtensions.IsInheritedValue(overlay.Style.BorderStyle.Default))
			{
				overlay.Style.BorderStyle.Default = "Solid";
			}

			Style = new DesignStyle(overlay.Style, _expressionEvaluator);
		}

		public string Name => _overlay.Name;
		public OverlayType Type => _overlay.Type;
		public DisplayType Display => _overlay.Display;
		public IStyle Style { get; }
		public string Field => _overlay.Field;
		public DetailLevel DetailLevel => _overlay.DetailLevel;
		public object Value => _overlay.Value;
		public string LegendLabel => _overlay.LegendLabel;
		public AxisType Axis => _overlay.Axis;
		public ReferenceLineAggregateType AggregateType => _overlay.AggregateType;
		public double Start => _overlay.Start;
		public double End => _overlay.End;
		public int Order => _overlay.Order;
		public int Period => _overlay.Period;
		public int ForwardForecastPeriod => _overlay.ForwardForecastPeriod;
		public int BackwardForecastPeriod => _overlay.BackwardForecastPeriod;
		public double? Intercept => _overlay.Intercept;
	}
}
