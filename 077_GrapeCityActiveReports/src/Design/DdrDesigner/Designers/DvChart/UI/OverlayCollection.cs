/*
 * Holds a chart's overlays for the designer: the base ItemCollection wraps each Overlay definition
 * in an OverlayComponent through the factory given here.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal class OverlayCollection : ItemCollection<IOverlay>
	{
		/// <summary>
		/// The evaluator provider is called again each time the factory builds a component.
		/// </summary>
		public OverlayCollection(Func<IExpressionEvaluatorService> expressionEvaluatorService,
			IList<Overlay> definition) : base(expressionEvaluatorService, definition, a => new OverlayComponent(a, expressionEvaluatorService()))
		{
		}
	}
}
