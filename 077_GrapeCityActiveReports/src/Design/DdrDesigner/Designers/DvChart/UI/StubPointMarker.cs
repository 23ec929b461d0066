/*
 * Exposes a data series' marker settings as an IMarker for stub points. Opacity, shape, size and
 * visibility are read from the series definition on each access, while the style is wrapped once
 * at construction with the given evaluator.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal class StubPointMarker : IMarker
	{
		private DataSeries _definition;
		private IExpressionEvaluatorService _expressionEvaluatorService;

		public StubPointMarker(DataSeries dataSeries, IExpressionEvaluatorService expressionEvaluatorService)
		{
			_expressionEvaluatorService = expressionEvaluatorService;
			_definition = dataSeries;
			// Reads _definition.Marker here, so the series passed in needs a marker definition.
			Style = new DesignStyle(_definition.Marker.Style, expressionEvaluatorService);
		}

		public double Opacity => _definition.Marker.Opacity;
		public double BorderOpacity => _definition.Marker.BorderOpacity;
		public MarkerShape Shape => _definition.Marker.Shape;

		public int Size => _definition.Marker.Size;
		public bool Visible => _definition.Marker.Visible;
		public IStyle Style { get; }
	}
}
