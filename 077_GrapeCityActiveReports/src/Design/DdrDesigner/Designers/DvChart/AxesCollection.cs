/*
 * Keeps axis designers in step with a chart's axis list. New axes are tied to the chart's first
 * plot. Removing an axis also deletes its localized title and renumbers the title entries of the
 * axes after it, so each key still matches its axis position.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class AxesCollection : DesignCollection<Axis, AxisDesigner>
	{
		private readonly GrapeCity.ActiveReports.PageReportModel.ReportItem _parent;
		private readonly DvChartDesigner _chart;

		public AxesCollection(Collection<Axis> a, GrapeCity.ActiveReports.PageReportModel.ReportItem b, DvChartDesigner c)
		{
			this._chart = c;
			this._parent = b;
			this.Initialize((IList<Axis>)a);
		}

		public override AxisDesigner CreateDesigner(Axis a)
		{
			return new AxisDesigner(a, this._parent, this._chart.Verbs);
		}

		protected override Axis CreateItem(System.Type a)
		{
			// Only a Chart parent gets the plot link; any other parent falls back to the base
			// factory.
			GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart b = this._parent as GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
			if (b == null)
				return base.CreateItem(a);
			Axis c = new Axis();
			// With no plots, or a plot with an empty name, the new axis starts with no plot
			// reference.
			string d = b.Plots.FirstOrDefault<Plot>()?.Name;
			if (!string.IsNullOrEmpty(d))
				c.Plots.Add(d);
			return c;
		}

		public override void DestroyInstance(object a)
		{
			PageReport component = (this._chart.Component?.Site?.GetService(typeof (System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost)?.RootComponent as PageReport;
			if (component != null)
			{
				GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart b = this._parent as GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
				if (b != null)
				{
					// Localized titles are keyed by zero-based position, so every later key shifts
					// down by one. With three axes and index 0 removed, Axis0.Title is deleted,
					// then Axis1 moves to Axis0 and Axis2 to Axis1. The index and count are read
					// before the base call runs.
					int num1 = CollectionHelper.IndexOf<object>(b.PlotArea.Axes, a);
					DesignerHelpers.RemoveLocalizedValues(component.Report, b.Name, "Axis" + (object) num1 + ".Title");
					int num2 = num1 + 1;
					for (; num2 < b.PlotArea.Axes.Count; ++num2)
						DesignerHelpers.MoveLocalizedValues(component.Report, b.Name + ".Axis" + (object) num2, b.Name + ".Axis" + (object) (num2 - 1), "Title");
				}
			}
			base.DestroyInstance(a);
		}
	}
}
