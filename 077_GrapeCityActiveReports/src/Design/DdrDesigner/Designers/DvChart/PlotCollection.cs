/*
 * Keeps one PlotDesigner per chart Plot and creates new column plots with unique names.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class PlotCollection : DesignCollection<Plot, PlotDesigner>
    {
        private const string PlotName = "Plot";

        private readonly Core.ReportItems.Chart.Definition.Chart _parent;
        private readonly DvChartDesigner _chart;

        public PlotCollection(Collection<Plot> collection, Core.ReportItems.Chart.Definition.Chart parent, DvChartDesigner chart)
        {
            _chart = chart;
            _parent = parent;
            Initialize(collection);
        }

        protected override Plot CreateItem(System.Type type)
        {
            var name = PlotName;
            // With Count plots, at most Count candidate names are taken, so some index from 1 to
            // Count + 1 is free: plots "Plot1" and "Plot3" give "Plot2". The bare "Plot" name is
            // always replaced because the loop runs at least once.
            for (int index = 1; index <= Count + 1; index++)
            {
                name = PlotName + index.ToString();
                if (this.All(b => b.Component.Name != name))
                    break;
            }

            return new Plot { Name = name, Type = PlotType.Column };
        }

        public override PlotDesigner CreateDesigner(Plot item)
        {
            return new PlotDesigner(item, _parent, _chart);
        }
    }
}
