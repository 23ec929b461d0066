/*
 * Creates category grouping models and their designers for one plot of a chart. Each new grouping
 * gets a name built from the plot name that no grouping in this collection already uses.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.PageReportModel;
using CategoryGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CategoryGrouping;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class CategoryGroupingDesignersCollection : DesignCollection<CategoryGrouping, CategoryGroupingDesigner>
	{
		private readonly ReportItem _parent;
		private readonly Plot _plot;
		private readonly DvChartDesigner _chart;

		public CategoryGroupingDesignersCollection(Collection<CategoryGrouping> categoryGroupings, ReportItem parent,
			Plot plot, DvChartDesigner chart)
		{
			_chart = chart;
			_parent = parent;
			_plot = plot;
			Initialize(categoryGroupings);
		}

		protected override CategoryGrouping CreateItem(System.Type a)
		{
			// The new grouping is named with no item part, so it takes the "_CategoryGroup" form.
			return new CategoryGrouping() {Grouping = {Name = GetNewGroupingName()}};
		}

		public override CategoryGroupingDesigner CreateDesigner(CategoryGrouping a)
		{
			// The stored parent must be a Chart; the cast throws for any other report item.
			return new CategoryGroupingDesigner(a, (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart)_parent, _plot, _chart.Verbs);
		}

		/// <summary>
		/// Counts i up from 0 until a candidate name matches no grouping already in this
		/// collection. Example: with valid plot name P and P_CategoryGroup0 and P_CategoryGroup1
		/// already present, the third pass returns P_CategoryGroup2. When itemName is given, the
		/// form is P_itemName_Group{i}.
		/// </summary>
		internal string GetNewGroupingName(string itemName = "")
		{
			int i = 0;
			string name;
			do
			{
				name = string.IsNullOrEmpty(itemName)
					? $"{DvUtils.GetValidName(_plot.Name)}_CategoryGroup{i++}"
					: $"{DvUtils.GetValidName(_plot.Name)}_{itemName}_Group{i++}";
			} while (Enumerable.Any(this, b => b.Grouping.Name == name));

			return name;
		}
	}
}
