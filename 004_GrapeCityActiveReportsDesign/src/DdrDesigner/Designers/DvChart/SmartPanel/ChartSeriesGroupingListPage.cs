/*
 * A grouping page that lists the selected plot's series groupings through a collection editor. It
 * routes the base page's sorting, filter and group requests to the grouping that is currently
 * selected. The constructor builds the editor over the groupings and initializes it, then swaps it
 * in as the page's only control with layout suspended. The overrides cast SelectedGrouping to
 * SeriesGroupingDesigner, so they assume the current selection is a series grouping.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ObjectLinkUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ObjectLinkUI.Editors;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartSeriesGroupingListPage : ChartGroupingPageBase
	{
		private ChartSeriesGroupingsCollectionEditor _editor;

		public ChartSeriesGroupingListPage(DvChartDesigner chartDesigner) : base(chartDesigner, "SeriesGroups_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// Read on every access, so it follows whichever plot is selected at the time of the call.
		/// </summary>
		private SeriesGroupingDesignersCollection SeriesGroupings => ChartDesigner.SelectedPlot.SeriesGroupings;

		private void InitializeComponent()
		{
			this._editor = new ChartSeriesGroupingsCollectionEditor(ServiceProvider, SeriesGroupings, this, this.ChartDesigner);
			this._editor.Dock = DockStyle.Fill;
			_editor.Initialize();
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(this._editor);
			}
		}
		/// <summary>
		/// Counts matches and stops as soon as a name occurs twice. For the names A, B, A and name
		/// A, the count reaches 2 at the third item and the method returns false. A single match
		/// still returns true, so a name already present once in the collection counts as unique.
		/// </summary>
		public override bool IsUniqueName(String name)
		{
			int cnt = 0;

			foreach (SeriesGroupingDesigner seriesGrouping in SeriesGroupings)
			{
				if ((seriesGrouping).Name == name)
					cnt++;
				if (cnt > 1)
					return false;
			}

			return true;
		}

		public override void ValidatePage(CancelEventArgs e)
		{
			_editor.Validate(e);
		}

		/// <summary>
		/// Sorting is written to the designer as a new SortingCollection, while GetSortByCollection
		/// reads it back from Component.Sorting.
		/// </summary>
		public override void SetSorting(SortByCollection sorting)
		{
			((SeriesGroupingDesigner)SelectedGrouping).Sorting = new SortingCollection(sorting);
		}

		protected override GroupDesigner GetGroupDesigner()
		{
			return ((SeriesGroupingDesigner)SelectedGrouping).Grouping;
		}

		public override void SetFilters(IList<Filter> filters)
		{
			((SeriesGroupingDesigner)SelectedGrouping).Grouping.Filters = new FilterCollection(filters);
		}
		
		public override Guid UserContext
		{
			get { return this._editor.UserContext; }
		}

		public override SortByCollection GetSortByCollection()
		{
			return ((SeriesGroupingDesigner)SelectedGrouping).Component.Sorting;
		}

		/// <summary>
		/// Lets the collection editor push its current item into the base class's selection-change
		/// handling.
		/// </summary>
		public void SetSelectedGrouping(SeriesGroupingDesigner selectedItem)
		{
			OnSelectedGroupingChanged(selectedItem);
		}
	}
}
