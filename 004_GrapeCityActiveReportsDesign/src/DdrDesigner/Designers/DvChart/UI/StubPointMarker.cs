/*
 * Exposes a data series definition's marker settings as an IMarker for stub preview points. Each
 * value property reads the definition's Marker on every access, so later edits to the marker show
 * through. Style wraps the marker style in a DesignStyle, created once in the constructor with the
 * evaluator service.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubPointMarker : IMarker
    {
        private DataSeries _definition;
        private IExpressionEvaluatorService _expressionEvaluatorService;
        public StubPointMarker(DataSeries series, IExpressionEvaluatorService evaluatorService)
        {
            _expressionEvaluatorService = evaluatorService;
            _definition = series;
            Style = new DesignStyle(_definition.Marker.Style, evaluatorService);
        }

        public double Opacity => _definition.Marker.Opacity;
        public double BorderOpacity => _definition.Marker.BorderOpacity;
        public MarkerShape Shape => _definition.Marker.Shape;
        public int Size => _definition.Marker.Size;
        public bool Visible => _definition.Marker.Visible;
        public IStyle Style { get; }
    }
}
