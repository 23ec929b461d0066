/*
 * Adapts a report-model plot text configuration to ITextConfig. Two DesignStyle wrappers, one for
 * the connecting line and one for the label text, are built once in the constructor from the
 * shared evaluator; line position, offset, overlap handling, text position and the template read
 * through to the model on each access.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using LinePosition = GrapeCity.DataVisualization.Options.LinePosition;
using OverlappingLabels = GrapeCity.DataVisualization.Options.OverlappingLabels;
using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
	internal class TextConfig : ITextConfig
	{
		private readonly PageReportModel.DV.TextConfig _plotConfigText;

		public TextConfig(PageReportModel.DV.TextConfig plotConfigText, IExpressionEvaluatorService expressionEvaluator)
		{
			_plotConfigText = plotConfigText;
			ConnectingLine = new DesignStyle(plotConfigText.ConnectingLine, expressionEvaluator);
			Style = new DesignStyle(plotConfigText.Style, expressionEvaluator);
		}

		public IStyle ConnectingLine { get; }
		public LinePosition LinePosition => _plotConfigText.LinePosition;
		public double Offset => _plotConfigText.Offset;
		public OverlappingLabels OverlappingLabels => _plotConfigText.OverlappingLabels;
		public TextPosition TextPosition => _plotConfigText.TextPosition;
		/// <summary>
		/// The template is passed through as stored, without evaluation.
		/// </summary>
		public string Template => _plotConfigText.Template;
		public IStyle Style { get; }
	}
}
