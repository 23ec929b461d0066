/*
 * Wraps one chart category grouping for the property grid. It exposes the grouping, its sort
 * expressions and its label under the Data category. Disposing it tears down the nested grouping
 * and sort designers through the designer host when one can be reached. Its text is the grouping
 * name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using CategoryGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CategoryGrouping;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	[TypeConverter(typeof (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters.PlotVisibilityConverter))]
	internal class CategoryGroupingDesigner : DvChartPartDesigner<CategoryGrouping>, IPlotItem
	{
		public Plot ParentPlot { get; private set; }

		/// <summary>
		/// Initialize runs first, then the component and parent plot are set. GroupDesigner
		/// receives the plot, and the nested designers wrap the model's own Grouping and Sorting
		/// objects.
		/// </summary>
		public CategoryGroupingDesigner(CategoryGrouping component, GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, Plot parentPlot, DesignerVerbCollection b)
		{
			base.Initialize(component, chart, b);
			this.ParentPlot = parentPlot;
			this.Component = component;
			this.Grouping = new GroupDesigner(component.Grouping, parentPlot);
			AddProperty(this, (System.Linq.Expressions.Expression<Func<CategoryGroupingDesigner, object>>) (x => x.Grouping), Categories.Data, new DisplayNameAttribute(Resources.Ddr.Resources.CategoryGroupingDesigner_Grouping_DisplayName), new DescriptionAttribute(Resources.Ddr.Resources.CategoryGroupingDesigner_Grouping_Description));
			this.Sorting = new SortingCollection(component.Sorting);
			AddProperty(this, (System.Linq.Expressions.Expression<Func<CategoryGroupingDesigner, object>>) (x => x.Sorting), Categories.Data, new EditorAttribute(typeof (SortExpressionsCollectionEditor), typeof (UITypeEditor)));
			this.ComponentProperty((System.Linq.Expressions.Expression<Func<CategoryGrouping, object>>) (m => (object) m.Label), Categories.Data, new DisplayNameAttribute(Resources.Ddr.Resources.CategoryGroupingDesigner_Label_DisplayName), new DescriptionAttribute(Resources.Ddr.Resources.CategoryGroupingDesigner_Label_Description));
		}

		public GroupDesigner Grouping { get; private set; }

		public SortingCollection Sorting { get; set; }

		public override void Dispose()
		{
			// The designer host is reached through the parent's site. Without a site or host, only
			// the base disposal runs and the nested designers are left alone.
			if (!(this.Parent?.Site?.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
			{
				base.Dispose();
			}
			else
			{
				// Each sort designer is destroyed first, then the grouping designer, and only then
				// is the base disposal run.
				CollectionHelper.ForEach<SortByDesigner>(this.Sorting, (Action<SortByDesigner>) (x => designerHost.DestroyComponent((IComponent) x)));
				designerHost.DestroyComponent((IComponent) this.Grouping);
				base.Dispose();
			}
		}

		public override string ToString()
		{
			return this.Grouping.Name;
		}
	}
}
