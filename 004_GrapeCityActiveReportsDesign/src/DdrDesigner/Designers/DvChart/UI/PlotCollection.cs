/*
 * Builds the plot collection by wrapping each Plot in a PlotComponent that shares one evaluator
 * and the optional chart. ToList creates all wrappers once, in source order, when the collection
 * is constructed.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class PlotCollection : ItemCollection<IPlot>
    {
        public PlotCollection(System.Collections.ObjectModel.Collection<Plot> plots, IExpressionEvaluatorService evaluator, Core.ReportItems.Chart.Definition.Chart chart = null)
            : base(plots.Select(x => new PlotComponent(x, evaluator, chart) as IPlot).ToList())
        {
        }
    }
}
