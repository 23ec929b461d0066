using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// A panel for configuring setting in chart data category groups only or chart series groups only smart panel.
	/// Sorting smart panel page.
	/// </summary>
	internal class ChartGroupsSortingPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private ChartSortingEditor _sortingEditor;
		private SortByCollection _sorting;
		private readonly ChartGroupingPageBase _listOwner;

		/// <summary>
		/// Initializes a new instance of the page.
		/// </summary>
		public ChartGroupsSortingPage(ChartDesigner chartDesigner, ChartGroupingPageBase listOwner)
			: base(chartDesigner, "Sorting_Panel")
		{
			_listOwner = listOwner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_sortingEditor = new ChartSortingEditor(ServiceProvider, new SortingPropertyProvider(_listOwner.SynchronizeSorting){Owner = Chart, Sorting = new SortByCollection()});

			using (new Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				// headingLabel
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = Resources.SmartPanels.Common.Sorting;

				// panel
				Controls.Add(_sortingEditor);
				Controls.Add(_headingLabel);
				_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUi();
		}

		/// <summary>
		/// Builds a new sorting editor on every selection change instead of rebinding the old one.
		/// The previous editor is dropped from Controls and disposed here.
		/// </summary>
		private void UpdateUi()
		{
			var oldEditor = _sortingEditor;
			var hasGrouping = _listOwner.HasActiveGrouping();
			if (hasGrouping)
			{
				_sorting = _listOwner.GetSortByCollection();
				// The provider holds the group's own SortBy collection, and edits are reported
				// through SynchronizeSorting.
				_sortingEditor = new ChartSortingEditor(ServiceProvider, new SortingPropertyProvider(_listOwner.SynchronizeSorting){Owner = Chart, Sorting = _sorting});
			}
			else
			{
				_sortingEditor = new ChartSortingEditor(ServiceProvider, new SortingPropertyProvider(_listOwner.SynchronizeSorting) { Owner = Chart, Sorting = new SortByCollection() });
			}
			_sortingEditor.Enabled = hasGrouping;
			// Clearing and re-adding both controls keeps the same order as InitializeComponent, so
			// the docked heading stays on top.
			Controls.Clear();
			Controls.Add(_sortingEditor);
			Controls.Add(_headingLabel);
			oldEditor?.Dispose();
		}

		/// <inheritdoc />
		public override Guid UserContext => _listOwner is ChartCategoryGroupingListPage
			? Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPSortingContext
			: Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPSortingContext;
	}
}
