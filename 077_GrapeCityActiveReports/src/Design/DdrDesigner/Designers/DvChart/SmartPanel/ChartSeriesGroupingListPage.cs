/*
 * A grouping page for the selected plot's series groupings that hosts a
 * ChartSeriesGroupingsCollectionEditor filling the page. The base-class sorting, filter and
 * group-designer overrides all act on SelectedGrouping cast to SeriesGroupingDesigner, and the
 * editor reports selection changes back through SetSelectedGrouping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartSeriesGroupingListPage :
		ChartGroupingPageBase
	{
		public ChartSeriesGroupingListPage(DvChartDesigner designer)
			: base(designer, "SeriesGroups_Panel")
		{
			InitializeComponent();
		}

		private SeriesGroupingDesignersCollection SeriesGroupings
		{
			// Read on every access from the chart designer's currently selected plot.
			get { return ChartDesigner.SelectedPlot.SeriesGroupings; }
		}

		void InitializeComponent()
		{
			_editor = new ChartSeriesGroupingsCollectionEditor(
				ServiceProvider,
				this.SeriesGroupings, this, this.ChartDesigner);

			_editor.Dock = DockStyle.Fill;
			_editor.Initialize();

			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(_editor);
			}
		}

		/// <summary>
		/// One match is allowed, and only a second one returns false; e.g. names A, B, A checked
		/// against "A" reach 2 and fail, while "B" passes.
		/// </summary>
		public override bool IsUniqueName(string newGroupingName)
		{
			int num = 0;
			foreach (SeriesGroupingDesigner groupingDesigner in this.SeriesGroupings)
			{
				if (groupingDesigner.Name == newGroupingName)
				{
					num++;
				}
				if (num > 1)
				{
					return false;
				}
			}
			return true;
		}

		public override void ValidatePage(CancelEventArgs e)
		{
			_editor.Validate(e);
		}

		/// <summary>
		/// The model collection is wrapped in a new SortingCollection before being assigned to the
		/// selected grouping.
		/// </summary>
		public override void SetSorting(PageReportModel.SortByCollection sortingCollection)
		{
			((SeriesGroupingDesigner)this.SelectedGrouping).Sorting = new SortingCollection(sortingCollection);
		}

		protected override GroupDesigner GetGroupDesigner()
		{
			return ((SeriesGroupingDesigner)this.SelectedGrouping).Grouping;
		}

		public override void SetFilters(IList<PageReportModel.Filter> filterCollection)
		{
			((SeriesGroupingDesigner)this.SelectedGrouping).Grouping.Filters =
				new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.FilterCollection(filterCollection);
		}

		public override Guid UserContext
		{
			get {
				// The value comes from whatever step the editor's child panel is currently
				// showing.
				return this._editor.UserContext;
			}
		}

		public override PageReportModel.SortByCollection GetSortByCollection()
		{
			return ((SeriesGroupingDesigner)this.SelectedGrouping).Component.Sorting;
		}

		public void SetSelectedGrouping(SeriesGroupingDesigner item)
		{
			this.OnSelectedGroupingChanged(item);
		}
		private ChartSeriesGroupingsCollectionEditor _editor;
	}
}
