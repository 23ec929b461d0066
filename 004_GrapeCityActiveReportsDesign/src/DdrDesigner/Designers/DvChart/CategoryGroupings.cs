/*
 * Puts a chart plot's category groupings in the property grid. Each CategoryGrouping gets a
 * designer that exposes its Grouping and Sorting child designers and its Label. The collection
 * class builds those designers and gives each new grouping a name unique within the list. When a
 * designer is disposed, its child designers are destroyed through the designer host.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Ddr;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	[TypeConverter(typeof(PlotVisibilityConverter))]
	internal class CategoryGroupingDesigner : DvChartPartDesigner<CategoryGrouping>, IPlotItem
	{
		public Plot ParentPlot { get; private set; }

		/// <summary>
		/// The base Initialize runs first so that Parent and the verbs are set before the child
		/// designers and grid properties are added. Grouping and Sorting are grid properties on
		/// this designer, while Label is taken straight from the model.
		/// </summary>
		public CategoryGroupingDesigner(CategoryGrouping component, Core.ReportItems.Chart.Definition.Chart parent, Plot plot, DesignerVerbCollection verbs)
		{
			base.Initialize(component, parent, verbs);
			this.ParentPlot = plot;
			Component = component;
			Grouping = new GroupDesigner(component.Grouping, plot);
			this.AddProperty<CategoryGroupingDesigner>(this, (Expression<Func<CategoryGroupingDesigner, object>>)(x => x.Grouping), new Attribute[]
			{
				Categories.Data,
				new DisplayNameAttribute(Resources.Ddr.Resources.CategoryGroupingDesigner_Grouping_DisplayName),
				new DescriptionAttribute(Resources.Ddr.Resources.CategoryGroupingDesigner_Grouping_Description)
			});
			Sorting = new SortingCollection(component.Sorting);
			this.AddProperty<CategoryGroupingDesigner>(this, (Expression<Func<CategoryGroupingDesigner, object>>)(x => x.Sorting), new Attribute[]
			{
				Categories.Data,
				new EditorAttribute(typeof(SortExpressionsCollectionEditor), typeof(UITypeEditor)),
			});
			ComponentProperty((Expression<Func<CategoryGrouping, object>>)(m => m.Label), new Attribute[]
			{
				Categories.Data,
				new DisplayNameAttribute(Resources.Ddr.Resources.CategoryGroupingDesigner_Label_DisplayName),
				new DescriptionAttribute(Resources.Ddr.Resources.CategoryGroupingDesigner_Label_Description)
			});
		}

		public GroupDesigner Grouping { get; private set; }

		public SortingCollection Sorting { get; set; }

		/// <summary>
		/// The child designers are destroyed only when the parent's site supplies an IDesignerHost.
		/// The Sorting entries go before the Grouping, and both go before the base dispose.
		/// </summary>
		public override void Dispose() 
		{
			var serv = Parent?.Site?.GetService(typeof(IDesignerHost));
			if (serv is IDesignerHost hos)
			{
				CollectionHelper.ForEach<SortByDesigner>(Sorting, x => hos.DestroyComponent(x));
				hos.DestroyComponent(Grouping);
			}
			base.Dispose();
		}

		public override string ToString()
		{
			// Used as the list caption, so a grouping shows under its group name.
			return Grouping.Name;
		}
	}

	internal sealed class CategoryGroupingDesignersCollection : DesignCollection<CategoryGrouping, CategoryGroupingDesigner>
	{
		private readonly ReportItem _parent;
		private readonly Plot _plot;
		private readonly DvChartDesigner _chart;
		public CategoryGroupingDesignersCollection(Collection<CategoryGrouping> series, ReportItem parent, Plot plot, DvChartDesigner chart)
		{
			this._chart = chart;
			this._parent = parent;
			this._plot = plot;
			this.Initialize(series);
		}

		protected override CategoryGrouping CreateItem(Type type)
		{
			return new CategoryGrouping { Grouping = { Name = GetNewGroupingName("") } };
		}

		public override CategoryGroupingDesigner CreateDesigner(CategoryGrouping item)
		{
			// The parent must be a Chart. The cast fails for any other report item.
			return new CategoryGroupingDesigner(item, (Core.ReportItems.Chart.Definition.Chart)_parent, _plot, _chart.Verbs);
		}
		/// <summary>
		/// Tries suffixes 0, 1, 2 and so on until no existing grouping has the name. For example,
		/// if GetValidName returns P and P_CategoryGroup0 exists, the result is P_CategoryGroup1.
		/// With a field name, the pattern becomes P_field_Group0.
		/// </summary>
		internal string GetNewGroupingName(string fieldName = "")
		{
			string name;
			var i = 0;
			do
			{
				name = String.IsNullOrEmpty(fieldName) ?
					$"{DvUtils.GetValidName(_plot.Name)}_CategoryGroup{i++}" :
					$"{DvUtils.GetValidName(_plot.Name)}_{fieldName}_Group{i++}";
			}
			while (this.Any(g => g.Grouping.Name == name));
			return name;
		}
	}

	internal sealed class CategoryGroupingCollectionEditor : CollectionEditorBase
	{
		public CategoryGroupingCollectionEditor(Type type) : base(type)
		{
		}

		protected override string GetDisplayText(object value)
		{
			// Reads the model grouping's name directly. For any value that is not a
			// CategoryGroupingDesigner the text is null.
			return (value as CategoryGroupingDesigner)?.Component.Grouping.Name;
		}
	}
}
