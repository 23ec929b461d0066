/*
 * Maintains the designer-side list of chart plots, making a PlotDesigner for each plot bound to
 * the chart and its designer. New plots get the first free name of the form PlotN and the Bar
 * type.
 */
using System.Collections.ObjectModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.ChartTypes;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class PlotCollection : DesignCollection<Plot, PlotDesigner>
	{
		private const string PlotName = "Plot";
		private readonly Core.ReportItems.Chart.Definition.Chart _parent;
		private readonly DvChartDesigner _chart;

		public PlotCollection(Collection<Plot> plots, Core.ReportItems.Chart.Definition.Chart parent, DvChartDesigner chartdesigner)
		{
			_chart = chartdesigner;
			_parent = parent;
			Initialize(plots);
		}

		protected override Plot CreateItem(System.Type type)
		{
			// The loop below always runs at least once, so a bare "Plot" name is never returned.
			var name = PlotName;

			// Tries Plot1 to Plot(Count+1); Count plots hold at most Count names, so one candidate
			// is free. For example, with Plot1 and Plot3 present, Plot2 is chosen.
			for (var i = 1; i <= Count + 1; ++i)
			{
				name = PlotName + i;

				if (this.All(x => x.Component.Name != name))
					break;
			}

			return new Plot { Name = name, Type = PlotType.Bar };
		}

		public override PlotDesigner CreateDesigner(Plot item)
		{
			return new PlotDesigner(item, _parent, _chart);
		}
	}
}
