/*
 * Adapts a Pointer definition to IPointer for designer rendering. The style is wrapped once at
 * construction, End is evaluated again on every read, and the needle widths are read straight from
 * the definition.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal class PointerComponent : IPointer
	{
		private readonly IExpressionEvaluatorService _expressionEvaluator;
		private readonly Pointer _pointer;

		public PointerComponent(Pointer pointer, IExpressionEvaluatorService expressionEvaluator)
		{
			// Both arguments are required, and a null one throws ArgumentNullException.
			_pointer = pointer ?? throw new ArgumentNullException("pointer");
			_expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException("expressionEvaluator");
			Style = new DesignStyle(_pointer.Style, _expressionEvaluator);
		}

		public IStyle Style { get; }

		public object End
		{
			get
			{
				// Any exception from evaluating End is swallowed and a boxed integer 0 is returned
				// instead.
				try
				{
					return _expressionEvaluator.Evaluate(_pointer.End);
				}
				catch
				{
					return 0;
				}
			}
		}

		public Length NeedleWidth => _pointer.NeedleWidth;

		public Length NeedlePinWidth => _pointer.NeedlePinWidth;
	}
}
