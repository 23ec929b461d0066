/*
 * Exposes a plot's custom labels to the designer as ICustomLabel items, and the base
 * ItemCollection wraps each CustomLabel definition in a CustomLabelComponent.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal class PlotLabelsCollection : ItemCollection<ICustomLabel>
	{
		/// <summary>
		/// Each component built gets a fresh call to the evaluator provider.
		/// </summary>
		public PlotLabelsCollection(Func<IExpressionEvaluatorService> evaluator,
			IList<CustomLabel> definition) : base(evaluator, definition, d => new CustomLabelComponent(d, evaluator()))
		{
		}
	}
}
