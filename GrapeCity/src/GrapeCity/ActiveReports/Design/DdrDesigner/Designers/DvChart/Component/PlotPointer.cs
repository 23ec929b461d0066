/*
 * Adapts a report-model gauge pointer to IPointer, building its DesignStyle once and passing the
 * needle widths through unchanged.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
	internal class PlotPointer : GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IPointer
	{
		private readonly IExpressionEvaluatorService _expressionEvaluator;
		private readonly PageReportModel.DV.Pointer _pointer;

		public PlotPointer(PageReportModel.DV.Pointer pointer, IExpressionEvaluatorService expressionEvaluator)
		{
			_pointer = pointer ?? throw new ArgumentNullException(nameof(pointer));
			_expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
			Style = new DesignStyle(_pointer.Style, _expressionEvaluator);
		}

		public IStyle Style { get; }

		/// <summary>
		/// Evaluates the End expression as a double on every read. Any exception during evaluation
		/// or conversion returns 0, so a failed expression and a real End of 0 look the same; for
		/// example the default gauge pointer's "0" and an unconvertible text both give 0.
		/// </summary>
		public double End
		{
			get
			{
				try
				{
					return ReportDesignHelpers.Evaluate<double>(_expressionEvaluator, _pointer.End);
				}
				catch (Exception)
				{
					// evaluation/conversion error, use fallback value
					return default;
				}
			}
		}

		public Length NeedleWidth => _pointer.NeedleWidth;

		public Length NeedlePinWidth => _pointer.NeedlePinWidth;
	}
}
