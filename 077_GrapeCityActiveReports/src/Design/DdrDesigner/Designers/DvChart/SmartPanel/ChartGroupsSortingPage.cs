/*
 * Edits the sort order of the grouping selected in a chart grouping list page. The sorting
 * editor's provider sends changes to the owner's SetSorting, and its property descriptor is the
 * chart's "Plots" property. At first the editor holds an empty SortByCollection. On each selection
 * change, UpdateUi builds a new editor with the grouping's collection, or with an empty one that
 * is disabled when nothing is selected.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartGroupsSortingPage : ChartPageBase
    {

        private ChildPanelHeadingLabel _headingLabel;
        private ChartSortingEditor _sortingEditor;
        private readonly ChartGroupingPageBase _listOwner;

        #region ctors
        public ChartGroupsSortingPage(DvChartDesigner chart, ChartGroupingPageBase listOwner) :
            base(chart, "Sorting_Panel")
        {
            _listOwner = listOwner;
            InitializeComponent();
        }

        #endregion

        #region Impl.

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            _sortingEditor = new ChartSortingEditor(ServiceProvider, new SortingPropertyProvider(_listOwner.SetSorting)
            {
                Owner = Chart,
                PropertyDescriptor = TypeDescriptor.GetProperties(Chart.GetType())["Plots"],
                Sorting = new SortByCollection()
            });

            using (new Controls.SuspendLayoutTransaction(this))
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
                _listOwner.SelectedGroupingChanged -= OnSelectedGroupingChanged;
            }

            base.Dispose(disposing);
        }

        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUi();
        }

        private void UpdateUi()
        {
            var isGroupAvailable = _listOwner.GetGroupingWrapper() != null;

            // A fresh editor and provider are created rather than rebinding the existing ones.
            _sortingEditor = new ChartSortingEditor(ServiceProvider, new SortingPropertyProvider(_listOwner.SetSorting)
            {
                Owner = Chart,
                PropertyDescriptor = TypeDescriptor.GetProperties(Chart.GetType())["Plots"],
                Sorting = isGroupAvailable ? _listOwner.GetSortByCollection() : new SortByCollection()
            });
            _sortingEditor.Enabled = isGroupAvailable;
            // The controls are cleared and re-added in the same order as InitializeComponent, so
            // the layout stays the same.
            this.Controls.Clear();
            this.Controls.Add(_sortingEditor);
            this.Controls.Add(_headingLabel);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The owner's type picks the category or series sorting context.
        /// </summary>
        public override Guid UserContext
        {
            get { return (_listOwner is ChartCategoryGroupingListPage) ? ChartUserContexts.ChartDataCategoryGroupsSPSortingContext : ChartUserContexts.ChartDataSeriesGroupsSPSortingContext; }
        }
        #endregion
    }
}
