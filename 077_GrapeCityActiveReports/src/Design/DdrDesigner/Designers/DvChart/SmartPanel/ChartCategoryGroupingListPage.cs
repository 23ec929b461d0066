/*
 * A chart smart-panel page that lists the selected plot's category groupings and hands their
 * editing to a ChartCategoryGroupingsCollectionEditor docked to fill the page. When the editor's
 * selection changes, it calls SetSelectedGrouping, which passes the grouping to the base class as
 * the selected grouping. The sorting, filter and group-designer overrides then cast that selection
 * to CategoryGroupingDesigner and act on it. Validation and the user context are taken from the
 * editor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartCategoryGroupingListPage : ChartGroupingPageBase
	{
		private ChartCategoryGroupingsCollectionEditor _editor;

		/// <summary>
		/// Chart Category Grouping List Page constructor.
		/// </summary>
		public ChartCategoryGroupingListPage(DvChartDesigner designer)
			: base(designer, "CategoryGroups_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// Read from the chart designer's selected plot on every access, so it follows whichever
		/// plot is selected at the time.
		/// </summary>
		public CategoryGroupingDesignersCollection CategoryGroupings => ChartDesigner.SelectedPlot.CategoryGroupings;

		private void InitializeComponent()
		{
			//Editor
			_editor = new ChartCategoryGroupingsCollectionEditor(ServiceProvider, CategoryGroupings, this, ChartDesigner);
			_editor.Dock = DockStyle.Fill;
			_editor.Initialize();

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_editor);
			}
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			_editor?.Dispose();
			base.Dispose(disposing);
		}

		/// <inheritdoc/>
		public override bool IsUniqueName(string name)
		{
			var count = 0;
			// The grouping being named is itself in the collection, so one match is allowed and
			// only a second match makes the name non-unique. For example, names A, B, A checked
			// against A reach a count of 2 at the third item and return false. An empty collection
			// returns true.
			foreach (CategoryGroupingDesigner item in CategoryGroupings)
			{
				if (item.Grouping.Name == name)
					count++;
				if (count > 1)
					return false;
			}

			return true;
		}

		/// <inheritdoc/>
		public override void ValidatePage(CancelEventArgs e)
		{
			_editor.Validate(e);
		}

		/// <inheritdoc/>
		public override void SetSorting(SortByCollection sorting)
		{
			var grouping = (CategoryGroupingDesigner)SelectedGrouping;
			grouping.Sorting = new SortingCollection(sorting);
		}

		/// <inheritdoc/>
		protected override GroupDesigner GetGroupDesigner()
		{
			var grouping = (CategoryGroupingDesigner)SelectedGrouping;
			return grouping.Grouping;
		}

		/// <inheritdoc/>
		public override void SetFilters(System.Collections.Generic.IList<Filter> filtersCollection)
		{
			var grouping = (CategoryGroupingDesigner)SelectedGrouping;
			grouping.Grouping.Filters = new ActiveReports.Design.DdrDesigner.Designers.Tablix.FilterCollection(filtersCollection);
		}

		public override SortByCollection GetSortByCollection()
		{
			var grouping = (CategoryGroupingDesigner)SelectedGrouping;
			return grouping.Component.Sorting;
		}

		public void SetSelectedGrouping(CategoryGroupingDesigner grouping)
		{
			OnSelectedGroupingChanged(grouping);
		}

		/// <inheritdoc/>
		public override Guid UserContext => _editor.UserContext;
	}
}
