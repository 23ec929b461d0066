/*
 * Adapts a report-model custom label to ICustomLabel: the label and evaluator are required, Style
 * is a DesignStyle built once, and the offsets read through to the model.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
	internal class PlotLabel : ICustomLabel
	{
		private readonly IExpressionEvaluatorService _expressionEvaluator;
		private readonly PageReportModel.DV.CustomLabel _label;

		public PlotLabel(PageReportModel.DV.CustomLabel label, IExpressionEvaluatorService expressionEvaluator)
		{
			_label = label ?? throw new ArgumentNullException(nameof(label));
			_expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
			Style = new DesignStyle(label.Style, _expressionEvaluator);
		}

		public IStyle Style { get; }

		public Length OffsetX => _label.OffsetX;

		public Length OffsetY => _label.OffsetY;

		/// <summary>
		/// Returns the display name that GetDisplayName gives for the label's Text; the evaluator
		/// is not used for it.
		/// </summary>
		public string Text => _label.Text.GetDisplayName();
	}
}
