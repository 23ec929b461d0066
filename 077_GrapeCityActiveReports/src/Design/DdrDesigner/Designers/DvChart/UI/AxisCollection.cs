/*
 * Wraps each Axis of a chart definition, in list order, in an AxisComponent so the designer can
 * read the axes through IItemCollection<IAxis>; every component gets the same chart and expression
 * evaluator.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    internal class AxisCollection : ItemCollection<IAxis>
	{
        public AxisCollection(Chart chart, Collection<Axis> axes, IExpressionEvaluatorService evaluator)
            : base(axes.Select(a => (IAxis)new AxisComponent(chart, a, evaluator)).ToList())
        {
        }
	}
}
