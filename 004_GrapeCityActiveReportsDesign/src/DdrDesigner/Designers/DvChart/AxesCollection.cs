/*
 * Wraps a chart's axis list so each Axis is edited through its own AxisDesigner, which gets the
 * chart designer's verbs. New axes are bound to the chart's first plot. When an axis is destroyed,
 * the localized axis titles stored in the report are renumbered first, while the axis is still in
 * the list. The editor labels entries by their one-based position.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class AxesCollection : DesignCollection<Axis, AxisDesigner>
	{
		private readonly ReportItem _parent;
		private readonly DvChartDesigner _chart;
		public AxesCollection(Collection<Axis> axes, ReportItem parent, DvChartDesigner chartdesigner)
		{
			_chart = chartdesigner;
			_parent = parent;
			this.Initialize(axes);
			
		}
		public override AxisDesigner CreateDesigner(Axis item)
		{
			return new AxisDesigner(item, _parent, _chart.Verbs);
		}
		/// <summary>
		/// Outside a Chart parent the base creation is used. Inside one, the new axis joins the
		/// first plot by name, or no plot if the chart has none or that name is empty.
		/// </summary>
		protected override Axis CreateItem(Type type)
		{
			if (!(_parent is GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart))
				return base.CreateItem(type);
			var axis = new Axis();
			var plotName = chart.Plots.FirstOrDefault()?.Name;
			if (!string.IsNullOrEmpty(plotName))
				axis.Plots.Add(plotName);
			return axis;
		}
		public override void DestroyInstance(object instance)
		{
			// Localized titles can only be updated when the design surface's root is a page
			// report. Otherwise only the base destroy runs.
			var report = (_chart.Component?.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as GrapeCity.ActiveReports.PageReport;
			if (report != null)
			{
				if (_parent is GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart)
				{
					// The index is taken before the base destroy, so the axis is still counted.
					// For example, removing axis 1 of 3 drops Axis1.Title and moves Axis2's Title
					// to Axis1, so the keys stay contiguous.
					int gr = CollectionHelper.IndexOf<object>(chart.PlotArea.Axes, instance);
					DesignerUtilities.RemoveLocalizedValues(report.Report, ((GrapeCity.ActiveReports.PageReportModel.ReportItem)chart).Name, new[] { "Axis" + gr.ToString() + ".Title" });
					for (int i = gr + 1; i < chart.PlotArea.Axes.Count; ++i)
						DesignerUtilities.MoveLocalizedValues(report.Report, ((GrapeCity.ActiveReports.PageReportModel.ReportItem)chart).Name + ".Axis" + i.ToString(), ((GrapeCity.ActiveReports.PageReportModel.ReportItem)chart).Name + ".Axis" + (i - 1).ToString(), new[] { "Title" });
				}
			}
			base.DestroyInstance(instance);
		}
	}

	internal sealed class AxesCollectionEditor : CollectionEditorBase
	{
		public AxesCollectionEditor(Type type) : base(type)
		{
		}

		protected override string GetDisplayText(object value)
		{
			AxesCollection myax = ((PlotAreaDesigner)Context.Instance).Axes;
			// Positions are shown one-based, so the axis stored under the localization key Axis0
			// is shown as Axis1.
			return $"Axis{CollectionHelper.IndexOf<object>(myax, value)+1}";
		}

		protected override object CreateInstance(Type itemType)
		{
			return base.CreateInstance(itemType) as AxisDesigner;
		}
	}
}
