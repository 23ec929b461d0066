/*
 * Exposes a plot's pointers to the designer as IPointer items, and the base ItemCollection turns
 * each Pointer definition into a PointerComponent that evaluates its expressions.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal class PlotPointersCollection : ItemCollection<IPointer>
	{
		/// <summary>
		/// Each component gets a fresh call to the provider.
		/// </summary>
		public PlotPointersCollection(Func<IExpressionEvaluatorService> expressionEvaluatorService,
			IList<Pointer> definition) : base(expressionEvaluatorService, definition, d => new PointerComponent(d, expressionEvaluatorService()))
		{
		}
	}
}
