/*
 * Shows a sorting editor for the grouping selected in a category or series grouping list. Each
 * editor's property provider calls the owner's SynchronizeSorting, which wraps the collection and
 * sets it as the Sorting of the selected dynamic categories or series. On every
 * SelectedGroupingChanged the page builds a new editor. The editor uses the grouping's sort
 * collection, or a new empty collection and is disabled when nothing is selected, and the page
 * then re-adds its controls.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartGroupsSortingPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private ChartSortingEditor _sortingEditor;
		private SortByCollection _sorting;
		private readonly ChartGroupingPageBase _listOwner;

		public ChartGroupsSortingPage(ChartDesigner designer, ChartGroupingPageBase listOwner) : base(designer, "Sorting_Panel")
		{
			_listOwner = listOwner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_sortingEditor = new ChartSortingEditor(ServiceProvider,
				new SortingPropertyProvider(_listOwner.SynchronizeSorting) { Owner = Chart, Sorting = new SortByCollection() });
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.Sorting;
				Controls.Add(_sortingEditor);
				Controls.Add(_headingLabel);
				_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUi();
		}

		private void UpdateUi()
		{
			bool isValidGrouping = _listOwner.HasActiveGrouping();
			if (isValidGrouping)
			{
				_sorting = _listOwner.GetSortByCollection();
				_sortingEditor = new ChartSortingEditor(ServiceProvider,
					new SortingPropertyProvider(_listOwner.SynchronizeSorting) { Owner = Chart, Sorting = _sorting });
			}
			else
			{
				_sortingEditor = new ChartSortingEditor(ServiceProvider,
					new SortingPropertyProvider(_listOwner.SynchronizeSorting) { Owner = Chart, Sorting = new SortByCollection() });
			}
			_sortingEditor.Enabled = isValidGrouping;
			// Rebuilds the child controls in the same order as InitializeComponent, so the newly
			// created editor replaces the previous one next to the heading.
			Controls.Clear();
			Controls.Add(_sortingEditor);
			Controls.Add(_headingLabel);
		}

		public override Guid UserContext
		{
			get
			{
				if (_listOwner is ChartCategoryGroupingListPage)
				{
					return SmartPanelContexts.ChartDataCategoryGroupsSPSortingContext;
				}
				return SmartPanelContexts.ChartDataSeriesGroupsSPSortingContext;
			}
		}
	}
}
