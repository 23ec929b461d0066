/*
 * Builds the Sorting page of the chart grouping smart panel. Its sorting editor writes changes
 * back through the owner's SetSorting callback. When the owner's selected grouping changes, the
 * editor is rebuilt with that grouping's sort collection, or with an empty collection and disabled
 * if nothing is selected. The page's controls are then replaced.
 */
using GrapeCity.ActiveReports.Chart.Chart;
using GrapeCity.ActiveReports.Chart.Interfaces;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartGroupsSortingPage : ChartPageBase
	{
		public ChartGroupsSortingPage(DvChartDesigner designer, ChartGroupingPageBase owner)
			: base(designer, "Sorting_Panel")
		{
			_listOwner = owner;

			InitializeComponent();
		}

		/// <summary>
		/// The first editor starts with an empty SortByCollection. The selected grouping's sort
		/// list is only loaded by UpdateUi after a selection change.
		/// </summary>
		void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_sortingEditor = new ChartSortingEditor(
				ServiceProvider,
				new SortingPropertyProvider(_listOwner.SetSorting)
				{
					Owner = this.Chart,
					PropertyDescriptor = TypeDescriptor.GetProperties(this.Chart.GetType())["Plots"],
					Sorting = new SortByCollection()
				});

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.Sorting;
				this.Controls.Add(_sortingEditor);
				this.Controls.Add(_headingLabel);
				_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaching from the owner stops selection changes from rebuilding the editor on a
				// disposed page.
				_listOwner.SelectedGroupingChanged -= OnSelectedGroupingChanged;
			}
			base.Dispose(disposing);
		}

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUi();
		}

		void UpdateUi()
		{
			GroupingWrapper wrapper = _listOwner.GetGroupingWrapper();
			bool enable = wrapper != null;
			// A new editor is created on each selection change rather than rebinding the existing
			// one, so the provider always carries the current collection.
			_sortingEditor = new ChartSortingEditor(
				ServiceProvider,
				new SortingPropertyProvider(_listOwner.SetSorting)
				{
					Owner = this.Chart,
					PropertyDescriptor = TypeDescriptor.GetProperties(this.Chart.GetType())["Plots"],
					Sorting = enable ? _listOwner.GetSortByCollection() : new SortByCollection()
				});
			_sortingEditor.Enabled = enable;

			// Controls are cleared and re-added with the editor before the heading, the same order
			// InitializeComponent uses.
			this.Controls.Clear();
			this.Controls.Add(_sortingEditor);
			this.Controls.Add(_headingLabel);
		}

		public override Guid UserContext
		{
			get
			{
				if (_listOwner is ChartCategoryGroupingListPage)
				{
					return Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPSortingContext;
				}

				return Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPSortingContext;
			}
		}
	}
}
