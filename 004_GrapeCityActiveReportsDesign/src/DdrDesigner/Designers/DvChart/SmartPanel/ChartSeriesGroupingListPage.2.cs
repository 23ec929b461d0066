/*
 * Smart-panel page for the selected plot's series groupings. A
 * ChartSeriesGroupingsCollectionEditor fills the page. The grouping-page overrides (sorting,
 * filters, group designer, unique-name check) act on SelectedGrouping, which the editor sets
 * through SetSelectedGrouping whenever its selection changes. Those overrides cast
 * SelectedGrouping to SeriesGroupingDesigner, so they need a grouping to be selected.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls.Dialogs;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartSeriesGroupingListPage : ChartGroupingPageBase
	{
		public ChartSeriesGroupingListPage(DvChartDesigner designer)
			: base(designer, "SeriesGroups_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// Read from ChartDesigner.SelectedPlot on every access, so it always reflects the plot
		/// selected at that moment.
		/// </summary>
		private SeriesGroupingDesignersCollection SeriesGroupings
		{
			get { return ChartDesigner.SelectedPlot.SeriesGroupings; }
		}

		private void InitializeComponent()
		{
			_editor = new ChartSeriesGroupingsCollectionEditor(ServiceProvider, SeriesGroupings, this, ChartDesigner);
			_editor.Dock = DockStyle.Fill;
			_editor.Initialize();

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_editor);
			}

		}

		/// <summary>
		/// The grouping being named is already in the collection, so one match is allowed. For
		/// example, with names A, B, A, checking "A" reaches a count of 2 and returns false, while
		/// checking "B" returns true.
		/// </summary>
		public override bool IsUniqueName(string value)
		{
			int names = 0;
			foreach (SeriesGroupingDesigner seriesGrouping in SeriesGroupings)
			{
				if (seriesGrouping.Name == value)
				{
					names++;
				}
				if (names > 1)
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
		/// Replaces the sorting with a new collection built from the given items. A null
		/// SelectedGrouping makes the property access throw.
		/// </summary>
		public override void SetSorting(SortByCollection sorting)
		{
			((SeriesGroupingDesigner)SelectedGrouping).Sorting = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SortingCollection(sorting);
		}

		protected override GroupDesigner GetGroupDesigner()
		{
			return ((SeriesGroupingDesigner)SelectedGrouping).Grouping;

		}

		public override void SetFilters(IList<Filter> filters)
		{
			((SeriesGroupingDesigner)SelectedGrouping).Grouping.Filters = new FilterCollection(filters);
		}

		/// <summary>
		/// Delegates to the editor, which reports the context of its child panel's current wizard
		/// step.
		/// </summary>
		public override Guid UserContext => _editor.UserContext;

		public override SortByCollection GetSortByCollection()
		{
			return ((SeriesGroupingDesigner)SelectedGrouping).Component.Sorting;
		}

		public void SetSelectedGrouping(SeriesGroupingDesigner selectedItem)
		{
			OnSelectedGroupingChanged(selectedItem);
		}
	}
}
